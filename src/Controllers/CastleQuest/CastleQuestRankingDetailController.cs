/*
 * Fills one ranking row with a player's rank, nickname, level and leader monster. When the row is
 * clicked, it fetches that player's completed members from the server and shows them in an overlay
 * window. Initialize must run first: it stores the ranking user and quest info that the click
 * request later uses, and it sets the flag that makes earlier clicks do nothing. The fetch runs as
 * a coroutine that sends an API request and waits frame by frame for the completion callback. It
 * then hands the list to OnClick's callback, which opens a not-found dialog for an empty list and
 * the completed-member overlay otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UniRx;
using Selririx.Moefan.Controllers.Common.MonsterCell;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    public class CastleQuestRankingDetailController : SelririxMonoBehaviour
    {
        public GameObject userMonsterCellPrefab;
        public Image monsterEmptyCellImage;
        public GameObject completedMemberWindowPrefab;

        public Text rankText;
        public Text userNameText;
        public Text userLevelText;

        private CastleQuestRankingUser castleRankingUser;
        private CastleQuestInfo castleQuestInfo;

        /// <summary>
        /// False from Awake until Initialize finishes. OnClick returns immediately while it is
        /// false.
        /// </summary>
        private bool initialized;

        private void Awake()
        {
            initialized = false;
        }

        public void Initialize(CastleQuestRankingUser castleRankingUser, int rank, CastleQuestInfo castleQuestInfo)
        {
            this.castleRankingUser = castleRankingUser;
            this.castleQuestInfo = castleQuestInfo;

            // rankText is optional in the prefab and is skipped when unassigned. The name and
            // level texts below have no such check.
            if (rankText != null)
            {
                rankText.text = "{0}".Formats(rank);
            }
            userNameText.text = "{0}".Formats(castleRankingUser.GetNickname());

            userLevelText.text = "Lv.{0}".Formats(castleRankingUser.level);

            var configurationDao = new ConfigurationDao();
            var monsterParameterDao = new MonsterParameterDao(configurationDao);
            var monsterParameter = monsterParameterDao.FindBy(castleRankingUser.leaderUserMonster);
            // When no parameter is found for the leader monster, no cell is created and the
            // empty-cell image stays visible.
            if (monsterParameter.IsDefined())
            {
                var detailView = Instantiate(userMonsterCellPrefab);
                var cell = detailView.GetComponent<UserMonsterCellController>();
                var member = new WrappedUserMonster(castleRankingUser.leaderUserMonster, monsterParameter.Get());
                cell.DetailEnable = true;
                cell.DetailOperableEnable = false;
                cell.MarkableFavorite = false;
                cell.MarkableProtect = false;
                cell.AnSyncImageLoad = true;
                // Automatic loading is off, so the image is loaded explicitly by the LoadImage
                // call once the cell has been parented.
                cell.AutoImageLoad = false;
                cell.SetMonster(member);
                // Passing false keeps the prefab's local position and scale inside the empty-cell
                // slot. The slot's own image is then hidden so only the monster shows.
                detailView.transform.SetParent(monsterEmptyCellImage.gameObject.transform, false);
                monsterEmptyCellImage.enabled = false;

                cell.LoadImage();
            }

            initialized = true;
        }

        public void OnClick()
        {
            if (!initialized)
            {
                return;
            }

            LoadMembers(members =>
            {
                // An empty but non-null list means the server returned no members, so a dialog is
                // shown instead of the overlay.
                if (members.Count == 0)
                {
                    var menuMgr = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance;
                    menuMgr.OpenDialogPopupWindow("確認", "情報が見つかりませんでした。", null);
                    return;
                }
                var completedMember = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<CastleQuestCompletedMemberWindowController>(completedMemberWindowPrefab);
                completedMember.Initialize(castleRankingUser, members);
            });
        }

        private void LoadMembers(Action<List<UserMonster>> onLoaded)
        {
            // The coroutine runs on this MonoBehaviour, so it stops if its GameObject is
            // deactivated or destroyed before the response arrives.
            StartCoroutine(LoadMembersCoroutine(onLoaded));
        }

        /// <summary>
        /// Polls each frame until the completion callback clears the wait flag, then hands a
        /// loaded result to the caller.
        /// </summary>
        private IEnumerator LoadMembersCoroutine(Action<List<UserMonster>> onLoaded)
        {
            List<UserMonster> result = null;
            var wait = true;
            // The request is keyed by the ranking user's id and the castle id taken from the
            // stored quest info.
            var request = new UserCastleCompletedMemberListApiRequest(castleRankingUser.id, castleQuestInfo.castle.id);
            var handler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<UserMonster>>(
                (res) =>
                {
                    var response = res.GetApiResponse();
                    // Only this success delegate writes result. The second handler slot is null.
                    result = response.Data.entry;
                },
                null,
                () =>
                {
                    // The third delegate ends the wait loop below. result may still be null at
                    // that point if the success delegate did not run.
                    wait = false;
                });
            request.ApiRequestHandler = handler;
            request.Send();
            while (wait)
            {
                yield return new WaitForEndOfFrame();
            }
            // With no result, onLoaded is never called, so the click produces neither the dialog
            // nor the overlay.
            if (result == null)
            {
                yield break;
            }
            onLoaded(result);
        }
    }
}
