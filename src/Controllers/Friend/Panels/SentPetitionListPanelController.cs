/*
 * Shows the friend requests the player has sent and lets each one be withdrawn. ProcessRender
 * fetches the list from FriendService with a loading indicator when it is not up to date, and
 * draws in the fetch callback. ProcessDraw rebuilds every cell from the DAO, newest first, one per
 * frame, while ProcessNoDraw only refreshes the cells already built. A cancellation is confirmed,
 * sent through the service, reported in a dialog, and then this panel is marked and rendered
 * again.
 */
namespace Selririx.Moefan.Controllers.Friend.Panels
{
    using System.Collections;
    using System.Collections.Generic;
    using Selririx.Moefan.Controllers.Common.MonsterCell;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Services;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views.UI.PopupWindow;
    using UnityEngine;

    /// <summary>
    /// Sent-petition panel: lists the requests the player sent, newest first, each with a cancel button.
    /// </summary>
    public class SentPetitionListPanelController : AbstractPanelController
    {
        public GameObject cellContent;
        public GameObject cellPrefab;

        private List<UserMonsterCellController> userMonsterCellControllers = new List<UserMonsterCellController>();

        protected override void ProcessRender()
        {
            if (!this.friendService.IsUpdated(FriendService.FriendDataListKind.SentPetition))
            {
                // The panel draws only after the fetch completes, and it is marked first.
                this.friendService.UpdateSentPetition(() => { this.MarkDraw(); this.Draw(); }, needIndicator: true);
            }
            else
            {
                this.Draw();
            }
        }

        protected override void ProcessDraw()
        {
            var petitions = this.userFriendSentPetitionDao.SelectAll();
            // Descending by PetitionedTime, so the newest request comes first; for example, 20
            // sorts before 10.
            petitions.Sort((a, b) => b.PetitionedTime.CompareTo(a.PetitionedTime));
            // Old cells are cleared before the new cells are built.
            this.ResetCells();
            this.StartCoroutine(this.RenderCellsCoroutine(petitions));
        }

        protected override void ProcessNoDraw()
        {
            this.StartCoroutine(this.UpdateInfoCoroutine());
        }

        protected override string GetMarkKey()
        {
            return "FriendService.DrawSentPetition";
        }

        private IEnumerator RenderCellsCoroutine(List<UserFriendSentPetition> petitions)
        {
            foreach (var petition in petitions)
            {
                var cell = Instantiate(this.cellPrefab, this.cellContent.transform) as GameObject;
                var cellController = cell.GetComponentInSelfOrChildren<SentPetitionCellController>();
                cellController.Initialize(petition, this.SendCancel);
                cellController.Render();
                // The cell's UserMonsterCellController is kept for the lighter refresh in
                // UpdateInfoCoroutine.
                this.userMonsterCellControllers.Add(cellController.userMonsterCellController);
                // One cell is added per frame.
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator UpdateInfoCoroutine()
        {
            foreach (var controller in this.userMonsterCellControllers)
            {
                controller.UpdateInfo();
                // One cell is updated per frame.
                yield return new WaitForEndOfFrame();
            }
        }

        private void SendCancel(UserFriendSentPetition petition)
        {
            // Presses are ignored while componentInitialized is false.
            if (this.componentInitialized == false)
            {
                return;
            }

            // Cancel is sent only after the player confirms the popup.
            GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.Normal, "確認", petition.user.GetNickname() + "さんへのフレンド申請を取り消しますか？", () =>
                this.friendService.Cancel(petition, p =>
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "取り消しました");
                    // Only this panel is marked, because a withdrawn request changes no other
                    // list.
                    this.MarkDraw();
                    this.Render();
                }));
        }

        private void ResetCells()
        {
            foreach (Transform cell in this.cellContent.transform)
            {
                // Destroy is deferred to the end of the frame by Unity.
                Destroy(cell.gameObject);
            }

            // Clearing the list keeps UpdateInfoCoroutine away from destroyed cells.
            this.userMonsterCellControllers.Clear();
        }
    }
}
