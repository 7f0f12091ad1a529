/*
 * Drives a quest's server-side transaction through its lifecycle: checking for one left
 * uncommitted, abandoning it, continuing it by spending stones, and finishing it. Each public
 * operation builds an API request, attaches a loading-indicator handler and sends it, so results
 * reach the caller only through the supplied callbacks. Success handlers first bring local storage
 * in line with the server's response, using the injected DAOs and the UserDataManager singleton,
 * and only then notify the caller. Finish does the most work: it merges returned monsters, album
 * flags, quests, areas, area keys, castle progress and foods into local tables.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services
{
    /// <summary>
    /// Holds no state of its own beyond the injected DAOs and services, which all public methods
    /// share.
    /// </summary>
    public class QuestTransactionService
    {
        //=============================
        //
        // 初期化
        //

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public QuestTransactionService(
            QuestTransactionDao questTransactionDao,
            QuestStartRequestDao questStartRequestDao,
            QuestDao questDao,
            AreaDao areaDao,
            UserMonsterDao userMonsterDao,
            UserAreaKeyDao userAreaKeyDao,
            ConfigurationDao configurationDao,
            AlbumMonsterDao albumMonsterDao,
            PresentReceiveService presentReceiveService,
            CastleQuestInfoDao castleQuestInfoDao,
            UserFoodDao userFoodDao,
            MissionReadService missionReadService)
        {
            // Dependencies are stored without null checks, so a missing one fails only when a
            // method first uses it.
            this.questTransactionDao = questTransactionDao;
            this.questStartRequestDao = questStartRequestDao;
            this.questDao = questDao;
            this.areaDao = areaDao;
            this.userMonsterDao = userMonsterDao;
            this.userAreaKeyDao = userAreaKeyDao;
            this.configurationDao = configurationDao;
            this.albumMonsterDao = albumMonsterDao;
            this.presentReceiveService = presentReceiveService;
            this.castleQuestInfoDao = castleQuestInfoDao;
            this.userFoodDao = userFoodDao;
            this.missionReadService = missionReadService;
        }

        //=============================
        //
        // 公開メソッド
        //

        /// <summary>
        /// クエストトランザクションの有無を確認
        /// </summary>
        public void CheckUncommitTransaction(Action<QuestTransaction> onExists, Action onNotExists)
        {
            // The server's current transaction is fetched first, and the local tables are read
            // inside the success callback, so they reflect their state at response time.
            var request = new QuestTransactionApiRequest();
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>(success =>
            {
                // クエスト情報API応答前にクエストが実行された場合（インターネット接続が切れぎみで実行済みかもしれない等）
                var existsTransactionTable = questTransactionDao.Exists();

                // API応答時にクエスト情報テーブルのみに残っているかチェック
                var onlyQuestTransaction = questTransactionDao.Load();

                // API応答時にクエスト開始情報テーブルのみに残っているかチェック
                var onlyQuestStartRequest = questStartRequestDao.Load();

                // API結果のトランザクション
                var transaction = success.GetApiResponse().Data.entry;

                //
                // クエスト状態のトランザクションが残っている場合はクエスト状態を終了に
                //

                // 開始情報が残っているかチェック
                bool isExistsQuestStart = onlyQuestStartRequest.IsDefined() && !onlyQuestTransaction.IsDefined();

                // トランザクションテーブルに情報が残っているかチェック
                bool isExistsQuestTransaction = onlyQuestTransaction.IsDefined() && !onlyQuestStartRequest.IsDefined();

                // クエスト情報が途中で処理がとまった
                bool stopTransaction = existsTransactionTable && !onlyQuestTransaction.IsDefined();

                // Resume only when the local tables disagree. Example: a start request is stored
                // but no transaction loads, so isExistsQuestStart is true and the quest resumes.
                // If both load, or neither loads and the table is absent, all three flags are
                // false and the server transaction is abandoned.
                if (isExistsQuestStart || isExistsQuestTransaction || stopTransaction)
                {
                    // The server copy replaces the local one before the user is renewed and
                    // onExists runs, so the resumed quest reads the returned data.
                    questTransactionDao.Save(transaction);

                    // API結果でユーザの情報を更新
                    UserDataManager.Instance.Renew(transaction.user);

                    // イベント通知
                    onExists(transaction);
                }
                else
                {
                    // onNotExists fires only after the server confirms the abandon and the local
                    // row is deleted; if the abandon fails, it never fires.
                    Abandon(transaction, () => onNotExists());
                }
            }, fail =>
            {
                // Not-found means the server has no open transaction, so the local one is cleared
                // to stop it triggering a resume later. Returning false ends error handling here,
                // while any other error returns true and is passed on.
                if (fail.GetApiResponse().Error == QuestTransactionApiRequest.ErrorCodeNotFound)
                {
                    questTransactionDao.Delete();
                    onNotExists();
                    return false;
                }

                return true;
            });
            // Nothing is returned; every outcome arrives through onExists or onNotExists.
            request.Send();
        }

        /// <summary>
        /// クエスト放棄
        /// </summary>
        public void Abandon(QuestTransaction questTransaction, Action onSuccess)
        {
            // The local transaction is deleted only after the server accepts the abandon. No
            // failure callback is given, so on error onSuccess is not called and the local row
            // remains.
            var request = new QuestTransactionAbandonApiRequest(questTransaction.id);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataEmpty>(abandonSuccess =>
            {
                questTransactionDao.Delete();
                onSuccess();
            });
            request.Send();
        }

        /// <summary>
        /// Continues a quest by paying the configured stone cost. The new transaction the server
        /// returns replaces the local one before onSuccess receives it.
        /// </summary>
        public void Continue(QuestTransaction questTransaction, int questWave, int continueCount, Action<QuestTransaction> onSuccess)
        {
            var continueUseStone = configurationDao.LoadOrException().continueUseStone;
            // The wallet total before spending is sent along with the cost, wave and continue
            // count.
            long beforewallet = UserDataManager.Instance.CurrentUser.wallet.GetTotal();
            var request = new QuestTransactionContinueApiRequest(questTransaction.id, continueUseStone, beforewallet, questWave, continueCount);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>(success =>
            {
                //旧バトルデータを削除して、新規のバトルデータを登録する
                questTransactionDao.Delete(false);
                // The old row is deleted first, so after Save the table holds only the transaction
                // returned for the continued quest.
                var newQuestTransaction = success.GetApiResponse().Data.entry;
                questTransactionDao.Save(newQuestTransaction);

                // API結果でユーザの情報を更新
                UserDataManager.Instance.Renew(newQuestTransaction.user);
                // イベント通知
                onSuccess(newQuestTransaction);
            }, fail =>
            {
                // Every failure shows a dialog, with a specific message for not-found and a
                // generic connection message otherwise. onSuccess is skipped and false is
                // returned, so no further error handling runs.
                string error = fail.GetApiResponse().Error;
                if (error == QuestTransactionContinueApiRequest.ErrorCodeNotFound)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認",
                                                                    QuestTransactionContinueApiRequest.ErrorWordNotFound,
                                                                    null);
                }
                else
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "通信エラーが発生しました。\n通信環境のよい場所で再度お試しください。",
                                                                    null);
                }

                return false;
            });
            request.Send();
        }


        /// <summary>
        /// Uses the same configured cost as Continue. Example: a wallet of 5 with a cost of 5
        /// returns true, and a wallet of 4 returns false.
        /// </summary>
        public bool CanContinue()
        {
            var walletStone = UserDataManager.Instance.CurrentUser.wallet.GetTotal();
            var continueUseStone = configurationDao.LoadOrException().continueUseStone;
            return walletStone >= continueUseStone;
        }

        /// <summary>
        /// クエスト終了
        /// </summary>
        public void Finish(QuestTransaction questTransaction, List<long> waveLifePoints, BattleStateReport report, Action<QuestFinishResult> onSuccess)
        {
            // Makes a new GUID in "N" form (32 hex digits, no hyphens), hashed to an MD5 hex
            // digest, so each call produces a different signature.
            string signature = System.Guid.NewGuid().ToString("N").ToMD5HexDigest();
            var request = new QuestTransactionFinishApiRequest(questTransaction.id, signature, waveLifePoints, report.SkillUsed, report.MaxSkillChained, report.PercentLifePointRemained, report.LifePointRecovered);

            var handler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestFinishResult>>(success =>
            {
                // クエストトランザクションを削除
                questTransactionDao.Delete();

                // 演出結果データをセット
                var finishResult = success.GetApiResponse().Data.entry;
                // The user is renewed before the monster merge, because that merge compares each
                // monster's userId with afterUser.id.
                UserDataManager.Instance.Renew(finishResult.afterUser);

                // 保管テーブルにセット
                var userMonsterCurrent = userMonsterDao.SelectAll();

                // 終了後の精霊情報で置き換える
                var userMonsters = userMonsterCurrent.Map(userMonsterCurrentLoop =>
                {
                    // A stored monster is replaced only when the response has the same id and it
                    // belongs to afterUser. Example: stored id 10 with a matching entry owned by
                    // afterUser is replaced, and stored id 11 with no entry keeps its local data.
                    var userMonster = finishResult.afterUserMonsters.FindOption(a => a.id == userMonsterCurrentLoop.id);
                    if (userMonster.IsDefined() && userMonster.Get().userId == finishResult.afterUser.id)
                    {
                        return userMonster.Get();
                    }
                    return userMonsterCurrentLoop;
                });

                // 通常の精霊を足す
                userMonsterDao.AppendUserMonsterTo(
                    finishResult.treasureUserMonsters
                    .Filter(a => !a.isInPresentBox)
                    .Map(a => a.monster),
                    userMonsters);

                // ミッション精霊を足す
                userMonsterDao.AppendUserMonsterTo(
                    finishResult.missionUserMonsters
                    .Filter(a => !a.isInPresentBox)
                    .Map(a => a.monster),
                    userMonsters);

                  // お城の宝箱精霊を足す
                userMonsterDao.AppendUserMonsterTo(
                    finishResult.castleTreasureUserMonsters
                    .Filter(a => !a.isInPresentBox)
                    .Map(a => a.monster),
                    userMonsters);

                // All three reward lists are appended before one save; monsters placed in the
                // present box are not added here.
                userMonsterDao.Save(userMonsters);

                // 精霊アルバムをセット
                var albumMonsters = albumMonsterDao.SelectAll();

                // The album is marked from every reward, including those sent to the present box,
                // by matching the master monster id. Rewards with no album entry are skipped.
                finishResult.treasureUserMonsters.ForEach(a =>
                {
                    var albumMonster = albumMonsters.FindOption(b => b.monster.id == a.monster.monster.id);
                    if (albumMonster.IsDefined())
                    {
                        albumMonster.Get().isOwned = true;
                    }
                });

                finishResult.missionUserMonsters.ForEach(a =>
                {
                    var albumMonster = albumMonsters.FindOption(b => b.monster.id == a.monster.monster.id);
                    if (albumMonster.IsDefined())
                    {
                        albumMonster.Get().isOwned = true;
                    }
                });

                finishResult.castleTreasureUserMonsters.ForEach(a =>
                {
                    var albumMonster = albumMonsters.FindOption(b => b.monster.id == a.monster.monster.id);
                    if (albumMonster.IsDefined())
                    {
                        albumMonster.Get().isOwned = true;
                    }
                });

                // Album changes from all three reward lists are written in one save.
                albumMonsterDao.Save(albumMonsters);

                // クエストを更新する
                questDao.Replace(finishResult.afterQuest);

                // エリアキーを更新する
                userAreaKeyDao.Save(finishResult.afterUserAreaKeys);

                // 新規オープンエリア
                finishResult.OpenedArea.Each(a =>
                {
                    // Each newly opened area is added one at a time.
                    areaDao.Add(a);
                });

                // 新規オープンクエスト
                questDao.Add(finishResult.openedQuests);

                // Castle progress is updated only when the result has castle data and local castle
                // info exists. afterQuest's id is appended once, and the info is saved only when
                // the id was missing.
                if (finishResult.castle != null)
                {
                    var castleInfo = castleQuestInfoDao.Load();
                    if (castleInfo.IsDefined())
                    {
                        var value = castleInfo.Get();
                        if (!value.completedCastleFloorQuests.Exists(l => l == finishResult.afterQuest.id))
                        {
                            value.completedCastleFloorQuests.Add(finishResult.afterQuest.id);
                            castleQuestInfoDao.Save(value);
                        }
                    }
                }

                // プレゼントBOXに入った場合はプレゼントBOXを更新しておく
                if (finishResult.treasureUserMonsters.Exists(l => l.isInPresentBox) ||
                    finishResult.missionUserMonsters.Exists(m => m.isInPresentBox))
                {
                    // The present box refresh is only reserved here when a treasure or mission
                    // monster went there.
                    presentReceiveService.ReserveUpdate();
                }

                // ミッションの進捗が更新されている可能性があるので更新
                missionReadService.ReserveUpdate();
                // Foods from treasure, food abilities and missions are gathered into one list and
                // added in a single call.
                var list = new List<UserFood>();
                list.AddRange(finishResult.treasureGotFoods);
                list.AddRange(finishResult.gotFoodsByFoodAbility);
                list.AddRange(finishResult.gotFoodsByMission);
                userFoodDao.AddItemCount(list);

                // イベント通知
                onSuccess(finishResult);
            }, fail =>
            {
                // エラー
                string Error = fail.GetApiResponse().Error;
                // Not-found shows a mismatch dialog that loads the title scene when closed.
                if (Error == QuestTransactionFinishApiRequest.ErrorCodeNotFound)
                {
                    // 不整合メッセージ
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認",
                                                                    QuestTransactionFinishApiRequest.ErrorWordNotFound,
                                                                    () => SceneManager.Instance.Load(SceneNames.Title));
                    return false;     // エラー処理を終了（表示を含めて上位ハンドラに処理させない）
                }
                // Any other error is passed on to the handler's default handling.
                return true;
            });
            // Retry is enabled on the handler before it is attached and the request is sent.
            handler.UseRetry = true;
            request.ApiRequestHandler = handler;

            request.Send();
        }

        //=============================
        //
        // フィールド
        //

        // ユーザモンスターDAO
        private UserMonsterDao userMonsterDao;

        // ユーザエリアキーDAO
        private UserAreaKeyDao userAreaKeyDao;

        // エリアDAO
        private AreaDao areaDao;

        // クエストDAO
        private QuestDao questDao;

        // クエストトランザクションDAO
        private QuestTransactionDao questTransactionDao;

        /// <summary>
        /// Read only by CheckUncommitTransaction, to find a start request left without a
        /// transaction.
        /// </summary>
        private QuestStartRequestDao questStartRequestDao;

        // 設定DAO
        private ConfigurationDao configurationDao;

        // 精霊アルバムDAO
        private AlbumMonsterDao albumMonsterDao;

        /// <summary>
        /// Only used to reserve a present box refresh after Finish.
        /// </summary>
        private PresentReceiveService presentReceiveService;

        // お城DAO
        private CastleQuestInfoDao castleQuestInfoDao;

        /// <summary>
        /// Receives the food counts earned in Finish.
        /// </summary>
        private UserFoodDao userFoodDao;

        /// <summary>
        /// Reserves a mission refresh after every successful Finish.
        /// </summary>
        private MissionReadService missionReadService;
    }
}
