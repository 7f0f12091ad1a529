/*
 * Keeps the local quest, area and area-key stores in step with the server. UpdateData fetches
 * quest info, overwrites the area, quest, continue-lock, cleared-quest, area-key, category-message
 * and unlock-area stores, adds played-quest pairs and records the refresh time. OpenArea spends an
 * area key on the server, then updates the key and unlock stores locally. IsUpdated reports
 * freshness from the recorded time, and the static ReserveUpdate, which PresentReceiveService
 * calls after an area key is received, acts on the same storage key.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using Selririx.Moefan.Utils;


namespace Selririx.Moefan.Services
{
    /// <summary>
    /// エリアのサービス.
    /// すべてのエリアを外からとってくる.
    /// </summary>
    public class QuestService
    {
        private AreaDao areaDao;

        private QuestDao questDao;

        private ClearedQuestDao clearedQuestDao;

        private PlayedQuestDao playedQuestDao;

        private UserAreaKeyDao userAreaKeyDao;

        private UserUnlockAreaDao userUnlockAreaDao;

        private AreaCategoryMessageDao areaCategoryMessageDao;

        private QuestContinueLockDao questContinueLockDao;

        public QuestService(AreaDao areaDao		                             
	                        , QuestDao questDao
	                        , ClearedQuestDao clearedQuestDao
	                        , PlayedQuestDao playedQuestDao
                            , UserAreaKeyDao userAreaKeyDao
                            , UserUnlockAreaDao userUnlockAreaDao
                            , AreaCategoryMessageDao areaCategoryMessageDao
                            , QuestContinueLockDao questContinueLockDao
                            )
        {
            this.areaDao = areaDao;
            this.questDao = questDao;
            this.clearedQuestDao = clearedQuestDao;
            this.playedQuestDao = playedQuestDao;
            this.userAreaKeyDao = userAreaKeyDao;
            this.userUnlockAreaDao = userUnlockAreaDao;
            this.areaCategoryMessageDao = areaCategoryMessageDao;
            this.questContinueLockDao = questContinueLockDao;
        }

        /// <summary>
        /// キーを消費してエリアを開放する、特殊なAPIなのでここで処理する.
        /// </summary>
        /// <param name="onSuccess">開放が成功した時の commit 処理</param>
        /// <param name="areaId">キーを使うエリアID</param>
        /// <param name="userAreaKey">開放に使用する所持キー IDとキー枚数を判別する</param>
        public void OpenArea(System.Action onSuccess, long areaId, UserAreaKey userAreaKey)
        {
            // The count sent is the count held before one key is spent.
            var req = new AreaUnlockApiRequest(areaId, userAreaKey.count);
            // Only a success delegate is given, so on failure nothing here runs and onSuccess is
            // not called.
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserUnlockArea>>((res) =>
            {
                var data = res.GetApiResponse().Data;

                // 所持数とエリアの開放をDBに記録
                userAreaKey.count--;

                var userAreaKeys = userAreaKeyDao.SelectAll();
                // Drops stored keys with the same area key id and appends the updated one; stored
                // keys 4 and 7, spending key 7 with count 2, save as 4 and 7 with count 1.
                var ret = userAreaKeys.FilterNot(k => k.areaKey.id == userAreaKey.areaKey.id);
                ret.Add(userAreaKey);

                userAreaKeyDao.Save(ret);

                var userUnlockArea = new UserUnlockArea();
                // The unlock pairs the server's remaining seconds with the local DateTime.Now as
                // its base time.
                userUnlockArea.SetUserUnlockArea(data.entry.areaId, data.entry.unlockRemainingSeconds, data.entry.permanentUnlock, System.DateTime.Now);
                userUnlockAreaDao.Add(userUnlockArea);
                onSuccess();
            });
            req.Send();
        }

        /// <summary>
        /// apiを叩いてデータをアップデートする.
        /// </summary>
        /// <returns>The data.</returns>
        /// <param name="onSuccess">On success.</param>
        public void UpdateData(System.Action onSuccess, System.Action onFailure = null, bool needIndicator = true)
        {
            // When needIndicator is false the indicator is neither shown nor hidden, so the caller
            // manages it.
            if (needIndicator)
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();
            }
            var apiRequest = new QuestInfoApiRequest();
            apiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<QuestResult>>((res) =>
            {
                UpdateData(res.GetApiResponse());
                onSuccess();
            }, (res) =>
            {
                if (onFailure != null)
                {
                    onFailure();
                }

                // Returns true after calling onFailure, if one was given; the indicator is hidden
                // by the final delegate, not here.
                return true;
            },
            null,
            () => {
                if(needIndicator)
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                }
            });

            apiRequest.Send();
        }

        /// <summary>
        /// QuestResult の Responcse を受けて Question朋享の　Daoを更新して commit を発行する。
        /// </summary>
        public void UpdateData(ApiResponse<ApiDataSimple<QuestResult>> response)
        {
            // Each DAO is overwritten with the response's lists in turn, then played quests are
            // derived and the refresh time is recorded.
            var result = response.Data;

            Debug.Log("#StorageをQuest情報でupdate");
            areaDao.Save(result.entry.areas);
            questDao.Save(result.entry.quests);
            questContinueLockDao.Save(result.entry.questContinueLocks);
            clearedQuestDao.Save(result.entry.clearedQuests);
            userAreaKeyDao.Save(result.entry.userAreaKeys);
            areaCategoryMessageDao.Save(result.entry.categoryMessages);

            var uul = new List<UserUnlockArea>();
            // Server unlock entries are rebuilt with the current local time as their base, as
            // OpenArea does.
            foreach (var a in result.entry.userUnlockAreas)
            {
                var x = new UserUnlockArea();
                x.SetUserUnlockArea(a.areaId, a.unlockRemainingSeconds, a.permanentUnlock, System.DateTime.Now);
                uul.Add(x);
            }

            userUnlockAreaDao.Save(uul);

            var playedQuests = new List<Tuple<long, long>>();

            // A quest counts as played when its id is among the cleared quests; quests 1 and 2 in
            // area 10 with cleared quest 2 add only (10, 2).
            result.entry.quests.ForEach(l =>
                                        {
                                            var played = result.entry.clearedQuests.Exists(ll => l.id == ll.id);

                                            if (played)
                                            {
                                                playedQuests.Add(new Tuple<long, long>(l.areaId, l.id));
                                            }
                                        });

            // AddAll is skipped for an empty list.
            if (playedQuests.NonEmpty())
            {
                playedQuestDao.AddAll(playedQuests);
            }

            MarkUpdate();
        }
        #region update
        /// <summary>
        /// 更新を記録しておく.
        /// </summary>
        void MarkUpdate()
        {
            // This timestamp is what IsUpdated compares with the current date and hour.
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestUpdated, DateTime.Now);

        }

        /// <summary>
        /// 予約更新をおこなう.
        /// </summary>
        public static void ReserveUpdate()
        {
            // The loaded value is discarded, so the only effect is whatever PopLoad does to the
            // stored refresh time.
            MemoryStorageManager.Instance.PopLoad<DateTime>(MemoryStorageManager.StorageKey.QuestUpdated);
        }

        /// <summary>
        /// 更新されているか？.
        /// </summary>
        public bool IsUpdated()
        {
            // Load is used here, unlike the PopLoad in ReserveUpdate.
            var updatedTime = MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.QuestUpdated);
            if (updatedTime.IsDefined())
            {
                var pre = updatedTime.Get();
                // The date and hour fields are compared. For example, 10:59 and 11:00 count as stale,
                // as do 10:05 on one day and 10:50 on a later day.
                var now = DateTime.Now;
                if (pre.Date != now.Date || pre.Hour != now.Hour)
                {
                    return false;
                }
                return true;
            }
            // With no recorded time, for example before the first UpdateData, the data counts as
            // not updated.
            return false;
        }
        #endregion
    }
}
