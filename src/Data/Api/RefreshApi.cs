/*
 * Renews the access token with a refresh_token grant on the same token path LoginApi uses. The
 * refresh token comes from the stored account. On success only the access token is saved back, and
 * on failure an invalid_grant error is renamed so it is not confused with a login error.
 */
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;


namespace Selririx.Moefan.Data.Api
{
    public class RefreshApi : ApiRequestBase<JsonParser<Auth>, Auth>
    {
        private AccountDao accountDao;
        public RefreshApi()
        {
            this.accountDao = new AccountDao();

            // The account is loaded in the constructor, so the refresh token is read when the
            // request is built, not when it is sent.
            var account = accountDao.LoadOrException();

            this.uri = GlobalSetting.Auth.HostWithPath("token/");
            this.method = ApiRequestHttpMethod.Post;

            this.parameters.Add("grant_type", "refresh_token");
            this.parameters.Add("refresh_token", account.refreshToken);
            this.parameters.Add("client_id", GlobalSetting.ClientId);
            this.parameters.Add("client_secret", GlobalSetting.ClientSecret);
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(200);
            return array;
        }

        protected override void OnApiSuccess()
        {
            var auth = response.Data;

            UnityEngine.Debug.Log("Refresh Success : " + auth);

            // The account is loaded again, not kept from the constructor, before the new access
            // token is saved. Username, password and the stored refresh token stay as they are.
            var account = accountDao.LoadOrException();

            account.accessToken = auth.access_token;

            accountDao.Save(account);
        }

        /// <summary>
        /// The base handler runs first, and only then is the error text rewritten.
        /// </summary>
        protected override void OnApiFailure()
        {
            base.OnApiFailure();

            // When an error is present, "invalid_grant" becomes "invalid_grant_for_refresh". Any
            // other error text is left unchanged.
            if (response.Error.IsDefined()) {
                switch (response.Error) {
                    case "invalid_grant":
                        response.Error = "invalid_grant_for_refresh";
                        break;
                }
            }
        }
    }
}
