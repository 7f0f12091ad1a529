/*
 * Keeps the local kitchen and food data in step with the game server, and answers cooking
 * questions from that stored copy. Each server action sends one API request and, on success,
 * writes the returned user, kitchen spaces or foods through the DAOs before it calls onSuccess.
 * UpdateData chains a kitchen fetch into a food fetch and skips either one whose in-memory mark
 * was set within the current clock hour; ReserveUpdate pops both marks. Kitchen saves mostly go
 * through SaveUserKitchen, which stamps every space with the current local time as its base time.
 * Status checks such as GetCookingRecipeStatus read stored data only and send no request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Food = Selririx.Moefan.Models.Entities.Food;

namespace Selririx.Moefan.Services
{
    /// <summary>
    /// 厨房システムサービスクラス
    /// </summary>
    public class KitchenService
    {
        /// <summary>
        /// DisableByGold is given DisableByMaterial's value, so both names are the same number (1)
        /// and DisableByLevel continues from it as 2; callers can't tell a gold shortfall from a
        /// material shortfall by comparing values.
        /// </summary>
        public enum CookingRecipeStatus
        {
            /// <summary>
            /// 選択可能
            /// </summary>
            Enable,

            /// <summary>
            /// 素材不足
            /// </summary>
            DisableByMaterial,

            /// <summary>
            /// ゴールド不足
            /// </summary>
            DisableByGold = DisableByMaterial,

            /// <summary>
            /// レベル不足
            /// </summary>
            DisableByLevel,
        }

        // ***********************************************
        // フィールド&プロパティ
        // ***********************************************

        /// <summary>
        /// 料理レシピDAO
        /// </summary>
        private CookingRecipeDao cookingRecipeDao;

        /// <summary>
        /// 食材DAO
        /// </summary>
        private FoodDao foodDao;

        /// <summary>
        /// ユーザー厨房DAO
        /// </summary>
        private UserKitchenDao userKitchenDao;

        /// <summary>
        /// ユーザー食材DAO
        /// </summary>
        private UserFoodDao userFoodDao;

        /// <summary>
        /// ミッション消化API状態更新サービス
        /// </summary>
        private MissionReadService missionReadService;

        // ***********************************************
        // コンストラクタ
        // ***********************************************

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cookingRecipeDao">料理レシピDAO</param>
        /// <param name="foodDao">食材DAO</param>
        /// <param name="userKitchenDao">ユーザー厨房DAO</param>
        /// <param name="userFoodDao">ユーザー食材DAO</param>
        /// <param name="missionReadService">ミッション消化API状態更新サービス</param>
        public KitchenService(
            CookingRecipeDao cookingRecipeDao,
            FoodDao foodDao,
            UserKitchenDao userKitchenDao,
            UserFoodDao userFoodDao,
            MissionReadService missionReadService)
        {
            this.cookingRecipeDao = cookingRecipeDao;
            this.foodDao = foodDao;
            this.userKitchenDao = userKitchenDao;
            this.userFoodDao = userFoodDao;
            this.missionReadService = missionReadService;
        }

        /// <summary>
        /// 厨房システム関連データのみ更新します
        /// </summary>
        /// <param name="onSuccess">通信成功後の処理</param>
        /// <param name="onFailure">通信失敗後の処理</param>
        /// <param name="needIndicator">インジケータ表示要否</param>
        public void UpdateData(
            Action onSuccess,
            Func<string, bool> onFailure = null,
            bool needIndicator = true)
        {
            // Delegates to the kitchen step, which passes the same callbacks on to the food step,
            // so onSuccess runs once, after both parts are fresh or refetched.
            UpdateUserKitchen(onSuccess, onFailure, needIndicator);
        }

        /// <summary>
        /// ユーザーキッチンのデータをDBから読みサーバーから最新のものを取得
        /// 取得後はDBを更新し、通信終了後に与えられたコールバックを実行する
        /// </summary>
        /// <param name="onSuccess">通信成功後の処理</param>
        /// <param name="onFailure">通信失敗後の処理</param>
        /// <param name="needIndicator">インジケータ表示要否</param>
        private void UpdateUserKitchen(
            Action onSuccess,
            Func<string, bool> onFailure = null,
            bool needIndicator = true)
        {
            // The indicator is shown before the freshness check, so the fresh branch below must
            // hide it again before moving on.
            if (needIndicator)
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();
            }
            // A kitchen marked within the current hour is not refetched, and control goes straight
            // to the food step with the same callbacks.
            if (IsUserKitchenUpdated())
            {
                if (needIndicator)
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                }

                // This step decides on its own whether to show an indicator again, so the hide
                // above keeps show and hide calls paired.
                UpdateUserFoods(onSuccess, onFailure, needIndicator);
                return;
            }
            var api = new UserKitchenApiRequest();
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<UserKitchen>>(
                success =>
                {
                    var result = success.GetApiResponse().Data.entry;
                    // Saving and marking come before the food step, so a failure there still
                    // leaves the kitchen stored and marked fresh for the next UpdateData.
                    SaveUserKitchen(result);
                    MarkUpdateUserKitchenUpdated();
                    UpdateUserFoods(onSuccess, onFailure, needIndicator);
                },
                failed =>
                onFailure == null || onFailure(failed.GetApiResponse().Error),
                null,
                delegate
                {
                    // This last delegate is where the request hides the indicator it showed, and
                    // it only does so when needIndicator asked for one.
                    if (needIndicator)
                    {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                    }
                });
            api.Send();
        }

        /// <summary>
        /// レシピと空間を渡してゲームサーバーに料理の開始通知を送る
        /// </summary>
        /// <param name="userKitchenSpace">料理する場所</param>
        /// <param name="cookingRecipe">料理する料理レシピ</param>
        /// <param name="onSuccess">成功時の処理</param>
        /// <param name="onFailure">失敗時の処理</param>
        public void MakeRecipe(
            UserKitchenSpace userKitchenSpace,
            CookingRecipe cookingRecipe,
            Action onSuccess,
            Func<string, bool> onFailure = null)
        {
            GlobalMenuManager.Instance.ShowLoadIndicator();
            // Gold is read from the current user before sending, and the request carries it
            // together with the space and recipe.
            var userGold = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gold;
            var userKitchenSpaceId = userKitchenSpace.id;

            // とりあえず全食材を取得する
            var allUserFoods = userFoodDao.SelectAll();

            // 素材チェック
            // 料理に必要な素材とかかるコストの検証が面倒だったのでとりあえず料理に必要な食材を全て持っているかを検証する
            // 元々ここから料理が作れるかは判定されているはずだからこれで大丈夫なはず・・・
            var materialUserFoods = new List<UserFood>();
            // Each material entry is matched by food id to one stored UserFood; if the recipe
            // lists the same food twice, the same record is added twice, so the counts still line
            // up.
            cookingRecipe.materialFoods.ForEach(mf => {
                var userFood = allUserFoods.Find(f => f.foodId == mf.id);
                if (userFood != null)
                {
                    materialUserFoods.Add(userFood);
                }
            });
            // Counts differ only when some material food has no stored record at all; then nothing
            // is sent, and confirming the dialog loads the Title scene.
            if (cookingRecipe.materialFoods.Count != materialUserFoods.Count)
            {
                // ここに入るケースは本来有り得ないのでDBをサーバーから再取得して画面を遷移させることにする
                GlobalMenuManager.Instance.OpenDialogPopupWindow(
                    "確認",
                    "食材が足りません。",
                    () => {                                
                        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                    });
            }
            else
            {
                var api = new CookingStartApiRequest(userGold, userKitchenSpaceId, cookingRecipe, materialUserFoods);
                api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<CookingStartResult>>(
                    (success) =>
                    {
                        var result = success.GetApiResponse().Data.entry;

                        // ユーザー情報保存
                        ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(result.afterUser);

                        // ユーザー食材をDBから毎回最新を取得して使用して消費分を減算
                        var userFoods = userFoodDao.SelectAll();
                        // Counts are assigned, not subtracted, so the server's consumedUserFoods
                        // already hold the counts left after cooking; for example, a stored 10
                        // with a returned 7 becomes 7. Foods not in the result stay as they are,
                        // and returned foods with no local record are ignored.
                        result.consumedUserFoods.ForEach(cuf =>
                        {
                            userFoods.ForEach(uf =>
                            {
                                if (cuf.foodId == uf.foodId)
                                {
                                    uf.itemCount = cuf.itemCount;
                                }
                            });
                        });

                        // ユーザー食材保存
                        userFoodDao.Save(userFoods);

                        // ユーザー厨房を最新を取得して容量情報を更新して保存
                        var user = userKitchenDao.LoadOrException();
                        user.spaces = result.spaces;
                        // Going through SaveUserKitchen re-stamps every space's base time, not
                        // just the one where cooking started.
                        SaveUserKitchen(user);

                        // コールバック
                        onSuccess();
                    },
                    (failed) =>
                    onFailure == null || onFailure(failed.GetApiResponse().Error),
                    null,
                    () =>
                    {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                    });
                api.Send();
            }
        }

        /// <summary>
        /// 厨房を拡張する
        /// </summary>
        /// <param name="needCount">必要個数</param>
        /// <param name="maxSpaceNumber">拡張できる厨房の最大値</param>
        /// <param name="onSuccess">成功時の処理</param>
        /// <param name="onFailure">失敗時の処理</param>
        public void ExtendKitchenSpace(
            long needCount,
            int maxSpaceNumber,
            Action onSuccess,
            Func<string, bool> onFailure = null)
        {
            GlobalMenuManager.Instance.ShowLoadIndicator();
            // The wallet total is read from the current user and sent together with the needed
            // count and the space limit.
            var userWalletTotal = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
            var api = new KitchenSpaceExtendApiRequest(
                needCount,
                userWalletTotal,
                maxSpaceNumber);
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<CookingSpaceExtendResult>>(
                (success) =>
                {
                    var result = success.GetApiResponse().Data.entry;

                    // ユーザ情報保存
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(result.afterUser);

                    // ユーザ厨房保存
                    SaveUserKitchen(result.kitchen);

                    // コールバック
                    onSuccess();
                },
                (failed) =>
                onFailure == null || onFailure(failed.GetApiResponse().Error),
                null,
                () =>
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                });
            api.Send();
        }

        /// <summary>
        /// 料理終了までの残り時間を取得する
        /// </summary>
        /// <param name="userKitchenSpaceId">ユーザー厨房ID</param>
        /// <param name="onSuccess">成功時の処理</param>
        /// <param name="onFailure">失敗時の処理</param>
        public void GetCookingRemainingTime(
            long userKitchenSpaceId,
            Action<CookingRemainingTime> onSuccess,
            Func<string, bool> onFailure = null)
        {
            GlobalMenuManager.Instance.ShowLoadIndicator();
            var api = new CookingRemainingTimeApiRequest(userKitchenSpaceId);
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<CookingRemainingTime>>(
                (success) =>
                {
                    var result = success.GetApiResponse().Data.entry;
                    // Only the matching space is changed, and the kitchen is saved directly
                    // through the DAO rather than SaveUserKitchen, so the other spaces keep their
                    // earlier base times.
                    var userKitchen = userKitchenDao.LoadOrException();
                    userKitchen.spaces.ForEach(s => {
                        if (s.id == userKitchenSpaceId)
                        {
                            // The fresh remaining seconds and a new base time are set together, so
                            // both describe the same moment for this space.
                            s.cookingEndRemainingSeconds = result.cookingEndRemainingSeconds;
                            s.SetBaseTime(DateTime.Now);
                        }
                    });
                    // If no space has the given id, the kitchen is saved unchanged and onSuccess
                    // still receives the server result.
                    userKitchenDao.Save(userKitchen);

                    // コールバック
                    onSuccess(result);
                },
                (failed) =>
                onFailure == null || onFailure(failed.GetApiResponse().Error),
                null,
                () =>
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                });
            api.Send();
        }

        /// <summary>
        /// クレジット消費でスキップする
        /// </summary>
        /// <param name="userKitchenSpaceId">ユーザー厨房ID</param>
        /// <param name="onSuccess">成功時の処理</param>
        /// <param name="onFailure">失敗時の処理</param>
        public void SkipCooking(
            long userKitchenSpaceId,
            Action onSuccess,
            Func<string, bool> onFailure = null)
        {
            GlobalMenuManager.Instance.ShowLoadIndicator();
            // As with extending, the local wallet total goes with the request; the returned user
            // replaces the current one below.
            var userWalletTotal = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
            var api = new CookingSkipApiRequest(userWalletTotal, userKitchenSpaceId);
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<CookingSkipResult>>(
                (success) =>
                {
                    var result = success.GetApiResponse().Data.entry;

                    // ユーザ情報保存
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(result.afterUser);

                    // ユーザ厨房保存
                    var userKitchen = userKitchenDao.LoadOrException();
                    userKitchen.spaces = result.spaces;
                    SaveUserKitchen(userKitchen);

                    // コールバック
                    onSuccess();
                },
                (failed) =>
                onFailure == null || onFailure(failed.GetApiResponse().Error),
                null,
                () =>
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                });
            api.Send();
        }

        /// <summary>
        /// 料理が完了したので受け取る
        /// </summary>
        /// <param name="userKitchenSpaceId">ユーザー厨房スペースID</param>
        /// <param name="onSuccess">成功時の処理、旧ユーザー厨房 新ユーザー厨房 受取ユーザー食材の順</param>
        /// <param name="onFailure">失敗時の処理</param>
        public void Receive(
            long userKitchenSpaceId,
            Action<UserKitchen, UserKitchen, UserFood> onSuccess,
            Func<string, bool> onFailure = null)
        {
            GlobalMenuManager.Instance.ShowLoadIndicator();
            var api = new CookingReceiveApiRequest(userKitchenSpaceId);
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<CookingReceiveResult>>(
                (success) =>
                {
                    var result = success.GetApiResponse().Data.entry;

                    // ユーザ厨房保存
                    // ここでのユーザーキッチンはサーバーから返ってくるデータにnull値がある場合が稀にあるのでDBから再取得を行いDBから取得したユーザキッチンを元に新しいユーザーキッチンに変更が加わる処理を行う
                    var userKitchen = userKitchenDao.LoadOrException();
                    SaveUserKitchen(result.kitchen);

                    // ユーザ食材をDBから取得し料理の取得食材を足して再保存
                    var userFoods = userFoodDao.SelectAll();
                    // Every stored record for the received food id is dropped and the server's
                    // record is added in its place, so its itemCount becomes the new total rather
                    // than being added to the old one.
                    var ufs = userFoods.Filter(l => l.foodId != result.receivedUserFood.foodId);
                    ufs.Add(result.receivedUserFood);
                    userFoodDao.Save(ufs);

                    // ミッション消化API状態更新
                    missionReadService.ReserveUpdate();

                    // コールバック
                    onSuccess(userKitchen, result.kitchen, result.receivedUserFood);
                },
                (failed) =>
                onFailure == null || onFailure(failed.GetApiResponse().Error),
                null,
                () =>
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                });
            api.Send();
        }

        /// <summary>
        /// ユーザーキッチンに保存前処理を施して保存する
        /// </summary>
        /// <param name="userKitchen">ユーザー厨房</param>
        private void SaveUserKitchen(UserKitchen userKitchen)
        {
            // 取得設定
            var serverTime = DateTime.Now;
            // Every space gets the same base time, so timings derived from each space's stored
            // remaining seconds are measured from this save.
            userKitchen.spaces.ForEach(l => l.SetBaseTime(serverTime));

            // 保存
            userKitchenDao.Save(userKitchen);
        }

        /// <summary>
        /// ユーザーフードのみ更新します
        /// ユーザーフードのデータをDBから読みサーバーから最新のものを取得
        /// 取得後はDBを更新し、通信終了後に与えられたコールバックを実行する
        /// </summary>
        /// <param name="onSuccess">通信成功後の処理</param>
        /// <param name="onFailure">通信失敗後の処理</param>
        /// <param name="needIndicator">インジケータ表示要否</param>
        private void UpdateUserFoods(
            Action onSuccess,
            Func<string, bool> onFailure = null,
            bool needIndicator = true)
        {
            // Same pattern as the kitchen step: show first, then hide at once if the stored foods
            // are still fresh.
            if (needIndicator)
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();
            }
            if (IsUserFoodsUpdated())
            {
                if (needIndicator)
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                }
                // This is where the whole UpdateData chain ends when no request is needed.
                onSuccess();
                return;
            }
            var api = new UserFoodApiRequest();
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserFood>>(
                success =>
                {
                    var userFoods = success.GetApiResponse().Data.entry;
                    // The server list is saved as returned, and the mark is set only after the
                    // save succeeds.
                    userFoodDao.Save(userFoods);
                    MarkUpdateUserFoodsUpdated();
                    onSuccess();
                },
                failed =>
                onFailure == null || onFailure(failed.GetApiResponse().Error),
                null,
                delegate
                {
                    if (needIndicator)
                    {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                    }
                });
            api.Send();
        }

        /// <summary>
        /// ユーザー厨房取得済のマークを付ける
        /// </summary>
        private void MarkUpdateUserKitchenUpdated()
        {
            // The local time stored here is what IsUpdated(Option) later compares, by date and
            // hour, to decide whether a refetch is needed.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(
                MemoryStorageManager.StorageKey.UserKitchenUpdated,
                DateTime.Now);
        }

        /// <summary>
        /// ユーザー食材取得済のマークを付ける
        /// </summary>
        private void MarkUpdateUserFoodsUpdated()
        {
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(
                MemoryStorageManager.StorageKey.UserFoodsUpdated,
                DateTime.Now);
        }

        /// <summary>
        /// 更新予約をします
        /// 厨房タブやホームへ移動した瞬間に最新の情報に更新されます
        /// </summary>
        public static void ReserveUpdate()
        {
            // Popping both marks leaves no stored time, so both freshness checks return false and
            // the next UpdateData requests the kitchen and the foods again.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.
                PopLoad<DateTime>(MemoryStorageManager.StorageKey.UserKitchenUpdated);
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.
                PopLoad<DateTime>(MemoryStorageManager.StorageKey.UserFoodsUpdated);
        }

        /// <summary>
        /// 厨房データ更新済みか
        /// </summary>
        /// <returns>trueなら更新済み</returns>
        public bool IsUpdated()
        {
            // True only when both marks fall within the current hour; one stale part is enough to
            // return false.
            return IsUserKitchenUpdated() && IsUserFoodsUpdated();
        }

        /// <summary>
        /// ユーザー厨房データ更新済みか
        /// </summary>
        /// <returns>trueなら更新済み</returns>
        private bool IsUserKitchenUpdated()
        {
            var updatedTime = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.
                Load<DateTime>(MemoryStorageManager.StorageKey.UserKitchenUpdated);
            // Load yields an Option, so a missing mark reaches IsUpdated(Option) as undefined and
            // counts as stale.
            return IsUpdated(updatedTime);
        }

        /// <summary>
        /// ユーザー食材データ更新済みか
        /// </summary>
        /// <returns>trueなら更新済み</returns>
        private bool IsUserFoodsUpdated()
        {
            var updatedTime = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.
                Load<DateTime>(MemoryStorageManager.StorageKey.UserFoodsUpdated);
            return IsUpdated(updatedTime);
        }

        /// <summary>
        /// 更新済みか判定
        /// </summary>
        /// <param name="updatedTime">更新された時間</param>
        /// <returns>true更新済み</returns>
        private bool IsUpdated(Option<DateTime> updatedTime)
        {
            if (updatedTime.IsDefined())
            {
                var time = updatedTime.Get();
                // Cached data counts as fresh only while the current date and hour match those it
                // was marked at. For example, a mark at 10:05 is fresh at 10:59 and stale at 11:00,
                // even though under an hour has passed, and stale at 10:30 on a later day.
                var now = DateTime.Now;
                if (time.Date != now.Date || time.Hour != now.Hour)
                {
                    return false;
                }
                return true;
            }
            // No mark at all counts as not updated.
            return false;
        }

        /// <summary>
        /// 料理レシピのできる食材を取得
        /// </summary>
        /// <param name="cookingRecipeId">料理レシピID</param>
        /// <returns>Food</returns>
        public Option<Food> GetCookingRecipeFood(long cookingRecipeId)
        {
            var cookingRecipeOption = GetCookingRecipe(cookingRecipeId);
            // Returns None when the recipe is unknown; when the recipe exists, the result is
            // whatever foodDao.Find gives for its foodId, which can still be empty.
            if (cookingRecipeOption.IsDefined())
            {
                var recipe = cookingRecipeOption.Get();
                return foodDao.Find(f => f.id == recipe.foodId);
            }
            return new None<Food>();
        }

        /// <summary>
        /// 料理レシピを取得
        /// </summary>
        /// <param name="cookingRecipeId">料理レシピID</param>
        /// <returns>CookingRecipe</returns>
        public Option<CookingRecipe> GetCookingRecipe(long cookingRecipeId)
        {
            return cookingRecipeDao.FindById(cookingRecipeId);
        }

        /// <summary>
        /// 現在開催(期間内)全料理レシピを取得
        /// </summary>
        /// <returns>List<CookingRecipe></returns>
        public List<CookingRecipe> FindAllCookingRecipe()
        {
            var now = DateTime.Now;
            // The device clock decides which recipes count as open.
            return cookingRecipeDao.SelectOpened(now);
        }

        /// <summary>
        /// 食材説明を取得する
        /// </summary>
        /// <param name="food">食材</param>
        /// <returns>食材説明</returns>
        public string GetFoodDescription(Food food)
        {
            return food.description;
        }

        /// <summary>
        /// この料理レシピが作成できるか
        /// </summary>
        /// <param name="user">ユーザー</param>
        /// <param name="cookingRecipe">料理レシピ</param>
        /// <returns>「trueならば作成できる」</returns>
        public bool CanCooking(User user, CookingRecipe cookingRecipe)
        {
            // Only Enable counts as cookable; any other status returns false.
            var status = GetCookingRecipeStatus(user, cookingRecipe);

            return status == CookingRecipeStatus.Enable;
        }

        /// <summary>
        /// この料理レシピのステータスを返します(トーストメッセージ出力に使用)
        /// </summary>
        /// <param name="user">ユーザー</param>
        /// <param name="cookingRecipe">料理レシピ</param>
        /// <returns>料理レシピのステータス</returns>
        public CookingRecipeStatus GetCookingRecipeStatus(User user, CookingRecipe cookingRecipe)
        {
            // LoadOrException is used, so this check needs a stored kitchen to exist before it is
            // called.
            var userKitchen = userKitchenDao.LoadOrException();
            var userKitchenLevel = userKitchen.level;
            // Checks run in order level, gold, materials, and the first failure decides the
            // status; for example, a recipe that needs level 5 and more gold than the user has
            // reports DisableByLevel at kitchen level 3.
            if (userKitchen.level < cookingRecipe.conditionKitchenLevel)
            {
                return CookingRecipeStatus.DisableByLevel;
            }

            if (user.gold < cookingRecipe.gold)
            {
                // A gold shortfall returns DisableByMaterial, which has the same value as
                // DisableByGold.
                return CookingRecipeStatus.DisableByMaterial;
            }

            var userFoods = userFoodDao.LoadOrException();
            // Material entries are grouped by food id and their counts summed, so entries of 2 and
            // 3 for one food need at least 5 owned; a food with no stored record makes the whole
            // check false, and a recipe with no materials passes.
            var isCookingByMaterial = cookingRecipe.materialFoods.GroupBy(m => m.id).ToList().TrueForAll(m => {
                return userFoods.FindOption(uf => uf.foodId == m.Key)
                                .Map(uf => uf.itemCount >= m.Select(r => r.count).Sum()).GetOrElse(false);
            });
            if (isCookingByMaterial)
            {
                return CookingRecipeStatus.Enable;
            }
            return CookingRecipeStatus.DisableByMaterial;
        }

        /// <summary>
        /// 食材ID指定で食材所持数を返す
        /// </summary>
        /// <param name="foodId">食材ID</param>
        /// <returns>食材所持数</returns>
        public long GetOwnedCountByFoodId(long foodId)
        {
            // A food with no stored record is reported as 0 owned.
            return userFoodDao.Find(uf => uf.foodId == foodId)
                              .Map(l => l.itemCount)
                              .GetOrElse(0);
        }

        /// <summary>
        /// 開放中の厨房個数を取得
        /// </summary>
        /// <returns>開放中の厨房数</returns>
        public int GetOpenedSpaceCount()
        {
            // Load is used instead of LoadOrException, so a missing kitchen gives 0 instead of
            // failing; otherwise the count is every stored space.
            var userKitchenOption = userKitchenDao.Load();
            if (userKitchenOption.IsDefined())
            {
                return userKitchenOption.Get().spaces.Count;
            }

            return 0;
        }
    }
}
