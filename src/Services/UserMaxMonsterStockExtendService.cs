/*
 * Asks the server to raise the current user's maximum monster stock, paid for with stones. The
 * request carries the stone cost from the stored configuration plus the user's wallet total and
 * current maximum, as read at call time. On success the global user is replaced by the server's
 * after-state, and then the caller gets both the before and after users. Two known error codes
 * instead open a confirmation dialog.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Services
{
    /// <summary>
    /// 所持モンスター最大数を拡張するサービス
    /// </summary>
    public class UserMaxMonsterStockExtendService
    {
        private ConfigurationDao configurationDao;

        /// <summary>
        /// constructor
        /// </summary>
        public UserMaxMonsterStockExtendService(ConfigurationDao configurationDao)
        {
            this.configurationDao = configurationDao;
        }

        /// <summary>
        /// 最大数を拡張します
        /// </summary>
        /// <param name="onSuccess">成功した時の処理
        ///     引数の最初は、拡張前のユーザ情報
        ///     引数の二番目は、拡張後のユーザ情報
        /// </param>
        public void Extend(System.Action<User, User> onSuccess)
        {
            User currentUser = UserDataManager.Instance.CurrentUser;
            int requiredStone = this.configurationDao.LoadOrException().extendMaxMonsterStockStone;
            long currentStock = currentUser.wallet.GetTotal();
            int currentMaxMonsterStockCount = currentUser.maxMonsterStockCount;

            var request = new ExtendMaxMonsterStockApiRequest(
                requiredStone,
                currentStock,
                currentMaxMonsterStockCount
            );
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<ExtendMaxMonsterStockResult>>((res) =>
            {
                var response = res.GetApiResponse();
                ApiDataSimple<ExtendMaxMonsterStockResult> data = response.Data;
                // Renewing first means anything the callback reads from UserDataManager already
                // shows the extended maximum.
                UserDataManager.Instance.Renew(data.entry.afterUser);
                onSuccess(data.entry.beforeUser, data.entry.afterUser);
            },
            (res) =>
            {
                var response = res.GetApiResponse();
                string errorCode = response.Error;
                // Stock-limit and stone-shortage errors each show their own message and return
                // false.
                if (errorCode == ExtendMaxMonsterStockApiRequest.ErrorCodeStockLimit)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow(
                        "確認",
                        ExtendMaxMonsterStockApiRequest.ErrorWordStockLimit,
                        (System.Action)null
                    );
                    return false;
                }
                else if (errorCode == ExtendMaxMonsterStockApiRequest.ErrorCodeShortageStone)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow(
                        "確認",
                        ExtendMaxMonsterStockApiRequest.ErrorWordShortageStone,
                        (System.Action)null
                    );
                    return false;
                }
                // Any other error code returns true; Extend takes no failure callback, so the
                // caller is not told when the request fails.
                return true;
            });
            request.Send();
        }
    }
}
