/*
 * Lists the player's friends newest first, shows their count against the friend limit of the
 * current level, and lets the player remove a friend after confirming. On render it fetches the
 * friend list unless it is already up to date, then rebuilds the header and one cell per friend,
 * one cell per frame. When no redraw is due it only refreshes the monster sub-controllers kept
 * from the last build. A successful removal shows a dialog, marks the panel and renders it again.
 */
namespace Selririx.Moefan.Controllers.Friend.Panels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Selririx.Framework;
    using Selririx.Moefan.Controllers;
    using Selririx.Moefan.Controllers.Common.MonsterCell;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Services;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views.UI.PopupWindow;
    using UnityEngine;
    using UnityEngine.UI;

    public class FriendListPanelController : AbstractPanelController
    {
        public Text headerText;
        public GameObject cellContent;
        public GameObject cellPrefab;

        /// <summary>
        /// Sub-controllers of the built cells, in display order; cleared together with the cells
        /// and walked by UpdateInfoCoroutine.
        /// </summary>
        private List<UserMonsterCellController> userMonsterCellControllers = new List<UserMonsterCellController>();

        protected override void ProcessRender()
        {
            // Fetches only when the friend list is stale; the callback marks and draws once data
            // arrives.
            if (!this.friendService.IsUpdated(FriendService.FriendDataListKind.Friend))
            {
                this.friendService.UpdateFriend(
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
            var friends = this.userFriendDao.SelectAll();
            // Sorts newest first by FormedTime: if b formed 90 seconds after a, the comparison
            // yields 90 and b comes before a. Gaps under one second truncate to zero and count as
            // equal.
            friends.Sort((a, b) => (int) b.FormedTime.Subtract(a.FormedTime).TotalSeconds);

            // The limit is read from the current user's level data each time the panel draws.
            var max = UserDataManager.Instance.CurrentUser.currentLevel.maxFriendCount;
            this.RenderHeader(friends.Count, max);
            this.ResetCells();
            this.RenderCells(friends);
        }

        protected override void ProcessNoDraw()
        {
            this.StartCoroutine(this.UpdateInfoCoroutine());
        }

        protected override string GetMarkKey()
        {
            return "FriendService.DrawFriend";
        }

        private void RenderHeader(int count, int max)
        {
            // Pads both numbers to width three, so 5 friends of 50 shows as "  5 /  50".
            this.headerText.text = string.Format("{0,3} / {1,3}", count, max);
        }

        private void RenderCells(List<UserFriend> friends)
        {
            this.StartCoroutine(this.RenderCellsCoroutine(friends));
        }

        private IEnumerator RenderCellsCoroutine(List<UserFriend> friends)
        {
            foreach (var friend in friends)
            {
                var cell = Instantiate(this.cellPrefab, this.cellContent.transform) as GameObject;

                var cellController = cell.GetComponentInSelfOrChildren<FriendCellController>();
                // Each cell calls SendRemove back with its own friend.
                cellController.Initialize(friend, this.SendRemove);
                cellController.Render();

                var userMonsterCellController = cellController.userMonsterCellController;
                this.userMonsterCellControllers.Add(userMonsterCellController);

                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator UpdateInfoCoroutine()
        {
            foreach (var controller in this.userMonsterCellControllers)
            {
                controller.UpdateInfo();
                yield return new WaitForEndOfFrame();
            }
        }

        private void SendRemove(UserFriend friend)
        {
            if (this.componentInitialized == false)
            {
                return;
            }

            // Removal is sent only from this popup's confirm callback.
            GlobalMenuManager.Instance.OpenConfirmPopupWindow(
                PopupWindowStyle.Normal,
                "確認",
                friend.user.GetNickname() + "さんのフレンド登録を解除しますか？",
                () =>
                {
                    Action<UserFriend> response = p =>
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "解除しました");

                        // 画面の再描画
                        this.MarkDraw();
                        // Marks the panel first so that Render draws the list again after the
                        // removal.
                        this.Render();
                    };

                    this.friendService.SendRemove(friend, response);
                }
            );
        }

        private void ResetCells()
        {
            foreach (Transform cell in this.cellContent.transform)
            {
                Destroy(cell.gameObject);
            }

            // Cleared with the cells so UpdateInfoCoroutine never refreshes controllers of
            // destroyed cells.
            this.userMonsterCellControllers.Clear();
        }
    }
}
