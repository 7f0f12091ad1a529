/*
 * Fetches the helper list from the server and keeps it in UserQuestHelperDao. IsUpdated reports
 * whether a saved list exists, and DeleteData clears it so that the next check finds none and a
 * fresh fetch is needed.
 */
using System;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Services
{
    /// <summary>
    /// 助っ人リストのサービス. 取得したリストはクエスト開始時に DeleteData で消し、次の編成で取り直す.
    /// </summary>
    public class UserQuestHelperService
    {
        private UserQuestHelperDao userQuestHelperDao;

        public UserQuestHelperService(UserQuestHelperDao userQuestHelperDao)
        {
            this.userQuestHelperDao = userQuestHelperDao;
        }

        /// <summary>
        /// apiを叩いて助っ人リストを更新する.
        /// </summary>
        public void UpdateData(System.Action onSuccess, bool needIndicator = true)
        {
            if (needIndicator)
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();
            }
            var apiRequest = new UserQuestHelperListApiRequest();
            // The first callback saves the received entries before calling onSuccess, so onSuccess
            // already finds them in the DAO. The last callback hides the load indicator, but only
            // when needIndicator made UpdateData show it.
            apiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserQuestHelper>>((res) =>
            {
                userQuestHelperDao.Save(res.GetApiResponse().Data.entry);
                onSuccess();
            }, null, null, () =>
            {
                if (needIndicator)
                {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                }
            });
            apiRequest.Send();
        }

        /// <summary>
        /// 助っ人リストを取得済みか？
        /// </summary>
        public bool IsUpdated()
        {
            return userQuestHelperDao.Exists();
        }

        /// <summary>
        /// 取得済みの助っ人リストを消す.
        /// </summary>
        public void DeleteData()
        {
            userQuestHelperDao.Delete();
        }
    }
}
