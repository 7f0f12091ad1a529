/*
 * Spends stones to refill quest points. It sends the stone cost from the configuration together
 * with the user's current stone total. On success it replaces the current user in UserDataManager
 * with the returned after user, then passes before and after to onSuccess. Two error codes,
 * already recovered and not enough stones, each open their own confirmation dialog.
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
    /// 魔鉱石を使ってクエストポイントを回復するサービス
    /// </summary>
    public class UserQuestPointRecoverService
    {
        private ConfigurationDao configurationDao;

        public UserQuestPointRecoverService(ConfigurationDao configurationDao)
        {
            this.configurationDao = configurationDao;
        }

        /// <summary>
        /// 回復します。onSuccess の引数は回復前と回復後のユーザ情報
        /// </summary>
        public void Recover(System.Action<User, User> onSuccess)
        {
            int requiredStone = this.configurationDao.LoadOrException().recoverQuestPointStone;
            long currentStone = UserDataManager.Instance.CurrentUser.wallet.GetTotal();

            var request = new RecoverQuestPointApiRequest(requiredStone, currentStone);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<RecoverQuestPointResult>>((res) =>
            {
                RecoverQuestPointResult result = res.GetApiResponse().Data.entry;
                // Renew runs before onSuccess, so the callback already sees the recovered user
                // through UserDataManager.
                UserDataManager.Instance.Renew(result.afterUser);
                onSuccess(result.beforeUser, result.afterUser);
            },
            (res) =>
            {
                string errorCode = res.GetApiResponse().Error;
                if (errorCode == RecoverQuestPointApiRequest.ErrorCodeAlreadyRecovered)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", RecoverQuestPointApiRequest.ErrorWordAlreadyRecovered, (System.Action)null);
                    // Both known errors return false after showing their dialog; any other error
                    // code returns true, leaving what follows to
                    // ApiRequestHandlerWithLoadingIndicator.
                    return false;
                }
                else if (errorCode == RecoverQuestPointApiRequest.ErrorCodeShortageStone)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", RecoverQuestPointApiRequest.ErrorWordShortageStone, (System.Action)null);
                    return false;
                }
                return true;
            });
            request.Send();
        }
    }
}
