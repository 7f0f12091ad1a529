/*
 * Builds a scrolling ranking list for one level of a castle quest, with one cell per ranked user,
 * or shows a not-completed notice when that level has no users. Initialize stores the quest info,
 * level and close callback. If the ranking service reports its data as up to date, Initialize
 * reads the ranking store straight away; otherwise it asks the service to update first and reads
 * the store in the update's callback. Each row is created from a prefab chosen by rank and is
 * handed its user, rank and quest info. After the list is built, and on every scroll, the
 * scrollbar handle is kept from shrinking below a minimum size.
 */
using System;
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

namespace Selririx.Moefan.Controllers.CastleQuest
{
    public class CastleQuestRankingDetailWindowController : OverlayWindowContentController
    {
        public GameObject castleQuestRanker1CellPrefab;
        public GameObject castleQuestRanker2CellPrefab;
        public GameObject castleQuestRanker3CellPrefab;
        public GameObject castleQuestRankerNormalCellPrefab;

        public GameObject castleQuestRankerAreaObject;
        public GameObject castleQuestRankerCellAreaObject;

        public GameObject castleQuestRankingNotCompletedNoticeObject;
        public Scrollbar scrollbar;
        public ScrollRect scrollRect;
        
        private CastleQuestRankingInfoDao castleQuestRankingInfoDao;
        private CastleQuestRankingService castleQuestRankingService;
        
        /// <summary>
        /// Invoked by OnClose without a null check, so Initialize must receive a non-null callback.
        /// </summary>
        private Action onCloseListener;

        /// <summary>
        /// Selects which entry of the ranking store is displayed by matching it against each
        /// entry's level.
        /// </summary>
        private int level;

        private CastleQuestInfo castleQuestInfo;
        private CastleQuestRankingInfo castleQuestRankingInfo;

        public void Initialize(CastleQuestInfo castleQuestInfo, int level, Action onClose)
        {
            this.castleQuestInfo = castleQuestInfo;
            this.level = level;
            onCloseListener = onClose;

            castleQuestRankingInfoDao = new CastleQuestRankingInfoDao();
            // The service receives the same DAO instance that LoadAndInitialize later reads from.
            castleQuestRankingService = new CastleQuestRankingService(castleQuestInfo, castleQuestRankingInfoDao);

            if (castleQuestRankingService.IsUpdated())
            {
                LoadAndInitialize();
            }
            else
            {
                castleQuestRankingService.UpdateData(() =>
                {
                    LoadAndInitialize();
                }, null, true);
            }
        }

        private void LoadAndInitialize()
        {
            var infoList = castleQuestRankingInfoDao.SelectAll();

            // Picks the first entry whose level equals the stored level.
            castleQuestRankingInfo = infoList.Find(l => l.level == level);
            if (castleQuestRankingInfo.users.Count > 0)
            {
                Initialize();
            }
            else
            {
                // When there are no users at this level, both ranking areas are hidden and the
                // notice is shown instead.
                castleQuestRankerCellAreaObject.SetActive(false);
                castleQuestRankerAreaObject.SetActive(false);
                castleQuestRankingNotCompletedNoticeObject.gameObject.SetActive(true);
            }
        }

        private void Initialize()
        {
            castleQuestRankingInfo.users.ZipWithIndex().ForEach(l =>
            {
                GameObject rankerCellObject = null;
                // Item2 is a zero-based position, so the first user gets rank 1. For example, the
                // fourth user (Item2 = 3) gets rank 4 and the normal prefab.
                var index = l.Item2 + 1;
                // Ranks 1 to 3 each use their own prefab, and every later rank shares the normal
                // one.
                if (index == 1)
                {
                    rankerCellObject = Instantiate(castleQuestRanker1CellPrefab);
                }else if (index == 2)
                {
                    rankerCellObject = Instantiate(castleQuestRanker2CellPrefab);
                }else if (index == 3)
                {
                    rankerCellObject = Instantiate(castleQuestRanker3CellPrefab);
                }
                else
                {
                    rankerCellObject = Instantiate(castleQuestRankerNormalCellPrefab);
                }
                // Passing false keeps the prefab's local layout under the cell area.
                rankerCellObject.transform.SetParent(castleQuestRankerCellAreaObject.transform, false);
                var cellController = rankerCellObject.GetComponent<CastleQuestRankingDetailController>();
                cellController.Initialize(l.Item1, index, castleQuestInfo);
            });
            // A value of 1 scrolls the list to its top, so rank 1 is visible first.
            scrollRect.verticalNormalizedPosition = 1;
            FixedScrollBarSize();
        }

        public void OnClose()
        {
            // The listener runs before the window closes.
            onCloseListener();
            Close();
        }

        public void OnScroll(Vector2 position)
        {
            // The minimum is reapplied on each scroll event, so a handle resized while scrolling
            // is enlarged again.
            FixedScrollBarSize();
        }

        private void FixedScrollBarSize()
        {
            // A handle smaller than 0.1 is raised to 0.2: for example, 0.05 becomes 0.2 while
            // exactly 0.1 is left as is. An unassigned scrollbar is skipped.
            if (scrollbar != null && scrollbar.size < 0.1f)
            {
                scrollbar.size = 0.2f;
            }
        }
    }
}
