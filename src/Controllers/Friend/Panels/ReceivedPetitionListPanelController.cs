/*
 * Shows received friend requests and the player's answers to them. ProcessRender fetches the list
 * from FriendService when it is not up to date, with a loading indicator, and draws only once the
 * fetch completes. ProcessDraw rebuilds every cell from the DAO, newest first, one per frame,
 * while ProcessNoDraw only refreshes the cells it already has. Approve, refuse and refuse-all each
 * go through the service, show a dialog and then call Redraw, which marks this panel and the
 * friend list panel before rendering again.
 */
namespace Selririx.Moefan.Controllers.Friend.Panels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Selririx.Moefan.Controllers.Common.MonsterCell;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Services;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views.UI.PopupWindow;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Received-petition panel: lists the requests other players sent, newest first, each with approve and refuse, and
    /// refuses them all at once.
    /// </summary>
    public class ReceivedPetitionListPanelController : AbstractPanelController
    {
        public Button refuseAllButton;
        public GameObject cellContent;
        public GameObject cellPrefab;

        public FriendListPanelController friendListPanelController;

        private List<UserMonsterCellController> userMonsterCellControllers = new List<UserMonsterCellController>();

        private void Start()
        {
            // The button is wired only once, in Start, and it reads the DAO itself when pressed.
            this.refuseAllButton.onClick.AddListener(this.SendRefuseAll);
        }

        protected override void ProcessRender()
        {
            if (!this.friendService.IsUpdated(FriendService.FriendDataListKind.RecievedPetition))
            {
                this.friendService.UpdateRecievedPetition(() => { this.MarkDraw(); this.Draw(); }, needIndicator: true);
            }
            else
            {
                this.Draw();
            }
        }

        protected override void ProcessDraw()
        {
            var petitions = this.userFriendReceivedPetitionDao.SelectAll();
            // Sorts in descending order because b is compared to a. For example, times 10 and 20
            // sort as 20 first.
            petitions.Sort((a, b) => b.PetitionedTime.CompareTo(a.PetitionedTime));
            // Refuse-all is disabled while there is nothing to refuse.
            this.refuseAllButton.interactable = petitions.Count > 0;
            // Old cells are removed before the new cells are built.
            this.ResetCells();
            this.StartCoroutine(this.RenderCellsCoroutine(petitions));
        }

        protected override void ProcessNoDraw()
        {
            this.StartCoroutine(this.UpdateInfoCoroutine());
        }

        protected override string GetMarkKey()
        {
            return "FriendService.DrawRecievedPetition";
        }

        private IEnumerator RenderCellsCoroutine(List<UserFriendReceivedPetition> petitions)
        {
            foreach (var petition in petitions)
            {
                var cell = Instantiate(this.cellPrefab, this.cellContent.transform) as GameObject;
                var cellController = cell.GetComponentInSelfOrChildren<ReceivedPetitionCellController>();
                cellController.Initialize(petition, this.SendApplove, this.SendRefuse);
                cellController.Render();
                // The cell's UserMonsterCellController is kept so that ProcessNoDraw can refresh
                // it without a rebuild.
                this.userMonsterCellControllers.Add(cellController.userMonsterCellController);
                // One cell is built per frame, which spreads instantiation over several frames.
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator UpdateInfoCoroutine()
        {
            foreach (var controller in this.userMonsterCellControllers)
            {
                controller.UpdateInfo();
                // One cell is refreshed per frame.
                yield return new WaitForEndOfFrame();
            }
        }

        private void SendApplove(UserFriendReceivedPetition petition)
        {
            // Presses are ignored while componentInitialized is false.
            if (this.componentInitialized == false)
            {
                return;
            }

            this.friendService.SendApplove(petition, friend =>
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", friend.user.GetNickname() + "さんとフレンドになりました");
                this.Redraw();
            }, e =>
            {
                // Maps the four known error codes to their messages; any other code gives null.
                var word = e == UserFriendPetitionApploveApiRequest.ErrorCodeExceedLimitForOwn ? UserFriendPetitionApploveApiRequest.ErrorWordExceedLimitForOwn
                    : e == UserFriendPetitionApploveApiRequest.ErrorCodeExceedLimitForOther ? UserFriendPetitionApploveApiRequest.ErrorWordExceedLimitForOther
                    : e == UserFriendPetitionApploveApiRequest.ErrorCodeAlreadyFriend ? UserFriendPetitionApploveApiRequest.ErrorWordAlreadyFriend
                    : e == UserFriendPetitionApploveApiRequest.ErrorCodePetitionNotFound ? UserFriendPetitionApploveApiRequest.ErrorWordPetitionNotFound : null;
                // For an unknown code the handler returns true and shows nothing; for a known code
                // it shows the message, redraws and returns false.
                if (word == null)
                {
                    return true;
                }
                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", word);
                this.Redraw();
                return false;
            });
        }

        private void SendRefuse(UserFriendReceivedPetition petition)
        {
            if (this.componentInitialized == false)
            {
                return;
            }

            // The refusal is only sent once the player confirms the popup; success shows a dialog
            // and redraws.
            GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.Normal, "確認", petition.user.GetNickname() + "さんからのフレンド申請を拒否しますか？", () =>
                this.friendService.SendRefuse(petition, p =>
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "拒否しました");
                    this.Redraw();
                }));
        }

        private void SendRefuseAll()
        {
            // The petitions are read from the DAO at the moment of pressing, not taken from the
            // drawn cells. Before initialization the list is empty, so nothing happens.
            var petitions = this.componentInitialized ? this.userFriendReceivedPetitionDao.SelectAll() : new List<UserFriendReceivedPetition>();
            // With no petitions, no confirmation popup is shown.
            if (petitions.Count == 0)
            {
                return;
            }

            GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.Normal, "確認", "すべてのフレンド申請を拒否しますか？", () =>
                this.friendService.SendRefuses(petitions, result =>
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "拒否しました");
                    this.Redraw();
                }));
        }

        /// <summary>
        /// An approved petition becomes a friend, so the friend list is marked too.
        /// </summary>
        private void Redraw()
        {
            this.MarkDraw();
            this.friendListPanelController.MarkDraw();
            // Only this panel renders now; the friend list is just marked.
            this.Render();
        }

        private void ResetCells()
        {
            // Enumerating a Transform visits its direct children, meaning one per cell. Unity's
            // Destroy takes effect at the end of the frame.
            foreach (Transform cell in this.cellContent.transform)
            {
                Destroy(cell.gameObject);
            }

            // The list is cleared so that ProcessNoDraw never refreshes controllers of destroyed
            // cells.
            this.userMonsterCellControllers.Clear();
        }
    }
}
