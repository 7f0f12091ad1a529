/*
 * Fetches and receives user presents through API requests and mirrors the server's answers into
 * local DAOs. Update replaces the stored present list with the server's list. Receive sends the
 * chosen ids with the player's current gold, free stones and gacha points, then renews the user,
 * appends received monsters, marks them owned in the album, saves currency items and food counts,
 * and stores the returned present list. It also reserves a mission refresh, and a quest refresh
 * only when an area key was received, while ReserveUpdate and IsReserved track a present refresh
 * through MemoryStorageManager.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using Selririx.Framework;
using Debug = UnityEngine.Debug;

namespace Selririx.Moefan.Services
{
    public class PresentReceiveService
    {

        /// <summary>
        /// None of these dependencies is checked for null; a null one fails only when the step of
        /// Update, Receive or ExistsExpired that uses it runs.
        /// </summary>
        private UserPresentDao userPresentDao;

        private UserMonsterDao userMonsterDao;

        private AlbumMonsterDao albumMonsterDao;

        private UserFoodDao userFoodDao;

        private CurrencyItemService currencyItemService;

        private MissionReadService missionReadService;

        public PresentReceiveService(UserPresentDao userPresentDao, UserMonsterDao userMonsterDao, AlbumMonsterDao albumMonsterDao, UserFoodDao userFoodDao, CurrencyItemService currencyItemService, MissionReadService missionReadService)
        {
            this.userPresentDao = userPresentDao;
            this.userMonsterDao = userMonsterDao;
            this.albumMonsterDao = albumMonsterDao;
            this.userFoodDao = userFoodDao;
            this.currencyItemService = currencyItemService;
            this.missionReadService = missionReadService;
        }

       #region reserve
        /// <summary>
        /// 次回のプレゼント更新の予約を行う.
        /// </summary>
        public void ReserveUpdate()
        {
            // Stores true under the present-reserve key, but IsReserved tests only whether a value
            // is defined, so the stored bool itself is never read.
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.PresentReserve, true);
        }

        /// <summary>
        /// プレゼントの更新の予約を行われたか?.
        /// </summary>
        /// <returns>The reserved.</returns>
        public bool IsReserved()
        {
            // The result depends only on IsDefined, so a stored false would also count as
            // reserved; the read goes through PopLoad, unlike the Load in QuestService.IsUpdated.
            return MemoryStorageManager.Instance.PopLoad<bool>(MemoryStorageManager.StorageKey.PresentReserve).IsDefined();
        }

        /// <summary>
        /// 期限切れのプレゼントが存在するかどうか
        /// </summary>
        public Boolean ExistsExpired ()
        {
            // Checks the locally stored presents one by one and stops at the first expired one; an
            // empty store gives false.
            List<UserPresent> presents = this.userPresentDao.SelectAll ();
            foreach (UserPresent present in presents) {
                if (present.Expired ()) {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Update the specified onSuccess and onFinish.
        /// </summary>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onFinish">On finish.</param>
        public void Update(Action<List<UserPresent>> onSuccess, Action onFinish = null)
        {
            UserPresentListApiRequest apiRequest = new UserPresentListApiRequest();
            // The two null arguments leave the handler's middle slots empty, so only the success
            // delegate and the optional onFinish are wired.
            apiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserPresent>>(
                (res) => {
                    var data = res.GetApiResponse().Data;
                    // The list is saved before onSuccess runs, so the callback sees the same
                    // entries the DAO now holds.
                    userPresentDao.Save(data.entry);
                    onSuccess(data.entry);
                },
                null,
                null,
                onFinish);
            apiRequest.Send();
        }

        /// <summary>
        /// プレゼントの受け取りをおこなう.指定したidのプレゼントを受け取る.
        /// </summary>
        /// <param name="ids">Identifiers.</param>
        /// <param name="onReceiveSuccess">On receive success.</param>
        /// <param name="onAllSkip">On all skip.</param>
        /// <param name="onRequestFailure">処理に失敗したときにコールされる(戻り値がfalseになったらダイアログ等の表示をスキップするなど)</param>
        public void Receive(List<long> ids,
                            Action<UserPresentReceiveResult> onReceiveSuccess,
                            Action onAllSkip,
                            Func<bool,bool> onRequestFailure)
        {
            var currentUser = UserDataManager.Instance.CurrentUser;
            var apiRequest = new UserPresentReceiveApiRequest(currentUser.gold,
                                                              currentUser.wallet.freeStone,
                                                              currentUser.gachaPoint,
                                                              ids);
            
            var start = Time.realtimeSinceStartup;

            // The indicator is hidden both in the success continuation and in the failure handler;
            // each path must keep its call.
            GlobalMenuManager.Instance.ShowLoadIndicator();
            
            apiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<UserPresentReceiveResult>>(
                (res) => {

                    // The first delegate does all storage writes and returns the response data;
                    // the second gets that value as result and casts it back, so both must agree
                    // on ApiDataSimple<UserPresentReceiveResult>.
                    SimpleThreadManager.Instance.Request(() => {
                        var data = res.GetApiResponse().Data;
                        UserDataManager.Instance.Renew(data.entry.user);
                        userMonsterDao.AppendUserMonster(data.entry.receivedUserMonsters.Map(l => l.monster));

                        // Only a result with Receive status whose present kind is AreaKey reserves
                        // a quest refresh; an area key with any other status does not.
                        bool IsAreaKey = false;
                        foreach (var result in data.entry.results) {
                            if (result.GetStatus() == UserPresentReceiveResult.Result.Status.Receive &&
                                result.userPresent.GetItemKind () == Item.Kind.AreaKey) {
                                IsAreaKey = true;
                                break;
                            }
                        }
                        if (IsAreaKey) {
                            // エリアキーは更新を予約しておく
                            QuestService.ReserveUpdate();
                        }

                        // Album ownership comes from the same received monsters appended above,
                        // taken through um.monster.monster.
                        albumMonsterDao.MarkOwned(data.entry.receivedUserMonsters.Map(um => um.monster.monster));
                        // A mission refresh is reserved on every successful response, whether or
                        // not anything was received.
                        missionReadService.ReserveUpdate();
                        currencyItemService.SaveByUserPresentReceiveResult(data.entry.results);

                        //フード保存
                        var userFoods = data.entry.results
                            .Filter(r => r.GetStatus () == UserPresentReceiveResult.Result.Status.Receive &&
                                r.userPresent.GetItemKind () == Item.Kind.Food)
                            .Map(r => new UserFood (r.userPresent.itemId, r.userPresent.itemCount));
                        // Only received Food presents become UserFood entries with their item id
                        // and count; two received food presents of counts 3 and 5 give two
                        // entries.
                        userFoodDao.AddItemCount (userFoods);

                        // The server's present list is saved last, after the received items are
                        // recorded.
                        userPresentDao.Save(data.entry.userPresents);

                        return data;
                    }, (result) => {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                        var r = (ApiDataSimple<UserPresentReceiveResult>)result;
                        // Successが一つでもあるかどうかで判定
                        bool allSkipError = true;
                        // One Receive is enough: of three results with one Receive,
                        // onReceiveSuccess gets the whole entry; with none, or an empty list,
                        // onAllSkip runs.
                        foreach (var res2 in r.entry.results) {
                            if (res2.GetStatus() == UserPresentReceiveResult.Result.Status.Receive) {
                                allSkipError = false;
                                break;
                            }
                        }

                        if (allSkipError == false)
                        {
                            onReceiveSuccess(r.entry);
                        } else
                        {
                            onAllSkip();
                        }
                    });
                },
                (res) => {
                    GlobalMenuManager.Instance.HideLoadIndicator();

                    var error = res.GetApiResponse().Error;
                    // The error is compared with the request's present-not-found constant, and
                    // that boolean is passed to onRequestFailure.
                    var isNotExists = (error == UserPresentReceiveApiRequest.ErrorCodePresentNotFound);

                    var skipDialog = onRequestFailure(isNotExists);

                    // The caller's return value goes back to the request handler unchanged.
                    return skipDialog;
                });
            apiRequest.Send();
        }
    }
}
