/*
 * Claims the login bonus through an API request shown with a loading indicator, and remembers the
 * claim time in memory storage. On success, Receive stamps the current local time, renews the user
 * data with the returned user, then hands the result entry to the caller. IsReceived reads that
 * stamp back to tell whether the claim happened in the current hour.
 */
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System;

namespace Selririx.Moefan.Services
{
    public class LoginBonusReceiveService
    {
        public LoginBonusReceiveService()
        {
        }

        public void Receive(Action<LoginBonusReceiveResult> onSuccess)
        {
            var api = new LoginBonusReceiveApiRequest();
            api.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<LoginBonusReceiveResult>>(res =>
            {
				// The stamp is saved before the user data is renewed and onSuccess runs, so a
				// caller checking IsReceived from onSuccess already sees true.
				this.MarkReceive();
                var entity = res.GetApiResponse().Data.entry;
                UserDataManager.Instance.Renew(entity.user);
                onSuccess(entity);
            });
            api.Send();
        }

        private void MarkReceive()
        {
            MemoryStorageManager.Instance.Save(
                MemoryStorageManager.StorageKey.LoginBonueReceived,
                DateTime.Now);
        }

        /// <summary>
        /// True only while the saved claim time shares the current date and clock hour; no saved
        /// time gives false.
        /// </summary>
        public bool IsReceived()
        {
            var option = MemoryStorageManager.Instance.Load<DateTime>(
                MemoryStorageManager.StorageKey.LoginBonueReceived);
            if (option.IsDefined())
            {
                var date = option.Get();
                var now = DateTime.Now;
                return (date.Date != now.Date || date.Hour != now.Hour) ? false : true;
            }
            return false;
        }
    }
}
