/*
 * Drives the panel for adding friends: it shows the player's own alias ID with a copy button,
 * lists recommended users, and sends friend petitions either to a typed alias or to a recommended
 * user. On render it fetches the recommended list from the friend service unless that list is
 * already up to date, then builds one cell per user, one per frame, and keeps each cell's monster
 * sub-controller. When no redraw is due it only refreshes those kept sub-controllers. Every
 * petition path ends in the same confirmation popup before the service call, and a successful send
 * clears the input and re-renders this panel and the sent-petition panel.
 */
namespace Selririx.Moefan.Controllers.Friend.Panels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UniLinq;
    using Selririx.Framework;
    using Selririx.Moefan.Controllers;
    using Selririx.Moefan.Controllers.Common.MonsterCell;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Services;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views.UI.PopupWindow;
    using UnityEngine;
    using UnityEngine.UI;

    public class FriendAddPanelController : AbstractPanelController
    {
        /// <summary>
        /// Holds the alias typed by the user; it is read when the send button is pressed and
        /// cleared after each petition that gets a server response, success or error.
        /// </summary>
        public InputField aliasInputField;
        public Button sendPetitionButton;
        public Text aliasText;
        public Button copyButton;
        public GameObject cellContent;
        public GameObject cellPrefab;

        /// <summary>
        /// Marked for redraw after a successful petition, since a new petition changes what that
        /// panel lists.
        /// </summary>
        public SentPetitionListPanelController sentPetitionListPanelController;

        /// <summary>
        /// Monster sub-controllers of the cells currently built, in display order;
        /// RenderCellsCoroutine fills it, ResetCells clears it and UpdateInfoCoroutine walks it.
        /// </summary>
        private List<UserMonsterCellController> userMonsterCellControllers = new List<UserMonsterCellController>();

        private void Start()
        {
            this.InitializeEvent();
        }

        private void InitializeEvent()
        {
            // The field text is read when the button is clicked, not when the listener is
            // registered, so whatever is typed at that moment is sent.
            this.sendPetitionButton.onClick.AddListener(() => { this.SendPetition(this.aliasInputField.text); });
            this.copyButton.onClick.AddListener(() => { this.CopyAliasId(); });
        }

        protected override void ProcessRender()
        {
            this.aliasText.text = UserDataManager.Instance.CurrentUser.aliasId;

            // Fetches only when the recommended list is stale; the callback marks this panel and
            // draws once the data arrives, while a fresh list is drawn at once from stored data.
            if (!this.friendService.IsUpdated(FriendService.FriendDataListKind.RecommendFriend))
            {
                this.friendService.UpdateRecommendFriend(
                    () => { this.MarkDraw(); this.Draw(); },
                    needIndicator: true
                );
            }
            else
            {
                this.Draw();
            }
        }

        protected override void ProcessDraw()
        {
            // Sorts by level descending, then id ascending: users at level 30 with id 7, level 30
            // with id 2, and level 12 come out as id 2, id 7, then the level-12 user.
            var recommendFriends = this.userRecommendFriendDao
                .SelectAll()
                .OrderByDescending(v => v.level)
                .ThenBy(v => v.id)
                .ToList();

            // Old cells are removed before new ones are added, so a redraw does not duplicate
            // users.
            this.ResetCells();
            this.RenderCells(recommendFriends);
        }

        protected override void ProcessNoDraw()
        {
            // Builds no cells; only the info of the cells already built is refreshed.
            this.StartCoroutine(this.UpdateInfoCoroutine());
        }

        protected override string GetMarkKey()
        {
            return "FriendService.DrawRecommendFriend";
        }

        private void RenderCells(List<SimpleUser> recommendFriends)
        {
            this.StartCoroutine(this.RenderCellsCoroutine(recommendFriends));
        }

        private IEnumerator RenderCellsCoroutine(List<SimpleUser> recommendFriends)
        {
            foreach (var recommendFriend in recommendFriends)
            {
                var cell = Instantiate(this.cellPrefab, this.cellContent.transform) as GameObject;

                var cellController = cell.GetComponentInSelfOrChildren<RecommendFriendCellController>();
                // The method group resolves to the SimpleUser overload, so a tap on a cell skips
                // the alias search and goes straight to the confirmation.
                cellController.Initialize(recommendFriend, this.SendPetition);
                cellController.Render();

                var userMonsterCellController = cellController.userMonsterCellController;
                this.userMonsterCellControllers.Add(userMonsterCellController);

                // Yielding after each cell spreads the work over frames, one cell per frame,
                // instead of building the whole list in one frame.
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator UpdateInfoCoroutine()
        {
            foreach (var controller in this.userMonsterCellControllers)
            {
                // Refreshes cells in build order, one per frame.
                controller.UpdateInfo();
                yield return new WaitForEndOfFrame();
            }
        }

        private void CopyAliasId()
        {
            // Copies the same value that ProcessRender shows in aliasText.
            ClipboardManager.Instance.SetClipBoard(UserDataManager.Instance.CurrentUser.aliasId);
        }

        private void SendPetition(SimpleUser recommendFriend)
        {
            // Each petition overload does nothing until the base panel reports its components
            // initialized.
            if (this.componentInitialized == false)
            {
                return;
            }

            this.SendPetition(recommendFriend.id, recommendFriend.GetNickname());
        }

        private void SendPetition(string aliasId)
        {
            if (this.componentInitialized == false)
            {
                return;
            }

            // エイリアスIDが入力されているかチェック
            if (aliasId.IsNullOrEmpty())
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("入力確認", "IDが入力されていません");
                return;
            }

            // 自分のエイリアスIDには申請できないようにする
            var user = UserDataManager.Instance.CurrentUser;
            if (user.aliasId == aliasId)
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("入力確認", "他のユーザのIDを入力してください");
                return;
            }

            // The typed alias is first resolved to a user through the search API; only the found
            // user's id goes into the petition.
            var request = new UserSearchApiRequest(aliasId);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<SimpleUser>>(
                res =>
                {
                    var api = res.GetApiResponse();
                    var apiData = api.Data;
                    var userInformation = apiData.entry;
                    // Hands the found user to the confirmation overload, so a typed alias ends on
                    // the same path as a tap on a recommended cell.
                    this.SendPetition(userInformation.id, userInformation.GetNickname());
                },
                res =>
                {
                    var apiResponse = res.GetApiResponse();
                    var errorCode = apiResponse.Error;

                    // ユーザが見つからない
                    if (errorCode == UserSearchApiRequest.ErrorCodeUserNotFound)
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", UserSearchApiRequest.ErrorWordUserNotFound);

                        // Returns false after showing its own dialog for an unknown user, and true
                        // for any other error code.
                        return false;
                    }

                    return true;
                },
                null
                );

            request.Send();
        }

        private void SendPetition(long id, string name)
        {
            if (this.componentInitialized == false)
            {
                return;
            }

            // The petition is sent only from this popup's confirm callback.
            GlobalMenuManager.Instance.OpenConfirmPopupWindow(
                PopupWindowStyle.Normal,
                "確認",
                name + "さんにフレンド申請しますか？",
                () =>
                {
                    Action<UserFriendSentPetition> response = p =>
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "申請を送りました");

                        // 画面の再描画
                        this.ResetInput();
                        // Marks this panel and the sent-petition panel before Render, so the
                        // recommended list is rebuilt here and the sent list is redrawn as well.
                        this.MarkDraw();
                        this.sentPetitionListPanelController.MarkDraw();
                        this.Render();
                    };

                    Func<string, bool> errorResponse = e =>
                    {
                        // Clears the input for every error, before any code is checked.
                        this.ResetInput();

                        // 自分がフレンド申請の上限に達している
                        if (e == UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOwn)
                        {
                            GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOwn);
                            return false;
                        }

                        // 相手がフレンド申請の上限に達している
                        if (e == UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOther)
                        {
                            GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOther);
                            return false;
                        }

                        // 自分がフレンド申請を送信できる上限に達している
                        if (e == UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOwn)
                        {
                            GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOwn);
                            return false;
                        }

                        // 相手がフレンド申請を送信できる上限に達している
                        if (e == UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOther)
                        {
                            GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOther);
                            return false;
                        }

                        // すでにフレンド申請していた
                        if (e == UserFriendPetitionSendApiRequest.ErrorCodeAlreadyPetitioned)
                        {
                            GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordAlreadyPetitioned);
                            return false;
                        }

                        // すでにフレンドになっている
                        if (e == UserFriendPetitionSendApiRequest.ErrorCodeAlreadyFriend)
                        {
                            GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordAlreadyFriend);
                            return false;
                        }

                        // Each listed code shows its own dialog and returns false; any other code
                        // returns true.
                        return true;
                    };

                    // Sends the petition to the user id and hands the service both handlers above.
                    this.friendService.SendPetition(id, response, errorResponse);
                }
            );
        }

        private void ResetInput()
        {
            this.aliasInputField.text = string.Empty;
        }

        private void ResetCells()
        {
            foreach (Transform cell in this.cellContent.transform)
            {
                // Destroys every child cell; the controller list is cleared afterwards, so later
                // refreshes reach no cell from the old build.
                Destroy(cell.gameObject);
            }

            this.userMonsterCellControllers.Clear();
        }
    }
}
