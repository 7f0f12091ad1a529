/*
 * Logs in with a password grant on the auth host's token path. It sends username, password, client
 * id and client secret. The credentials come either from the caller or from the stored account,
 * falling back to the backup account store. On success it writes the credentials and both returned
 * tokens back to the account store.
 */
using System.Collections.Generic;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Api
{
    public class LoginApi : ApiRequestBase<JsonParser<Auth>, Auth>
    {
        /// <summary>
        /// Both constructors set this field, because OnApiSuccess reads and saves through it.
        /// </summary>
        private AccountDao accountDao;

        /// <summary>
        /// These hold the credentials used for the request. OnApiSuccess writes them back, so the
        /// saved account matches what was sent.
        /// </summary>
        private string username;
        private string password;

        public LoginApi()
        {
            this.accountDao = new AccountDao();

            // The stored account is preferred. The backup store is read only when no account is
            // defined.
            var option = accountDao.Load();
            if (option.IsDefined())
            {
                var account = option.Get();
                username = account.username;
                password = account.password;
            }
            else
            {
                // The backup store is read with LoadOrException, so this path does not check
                // whether a backup exists the way the branch above does.
                var backupAccountDao = new BackupAccountDao();
                var backupAccount = backupAccountDao.LoadOrException();
                username = backupAccount.username;
                password = backupAccount.password;
            }

            // This must run after username and password are set, because InitializeParameter
            // copies their current values into the parameters.
            InitializeParameter();
        }

        /// <summary>
        /// 指定されたusernameとpasswordを使用してログインAPIを実行する
        /// </summary>
        public LoginApi(string username, string password)
        {
            this.accountDao = new AccountDao();

            this.username = username;
            this.password = password;

            InitializeParameter();
        }

        /// <summary>
        /// Both constructors share this. It fixes the URI, the method and the five form fields of
        /// the password grant.
        /// </summary>
        private void InitializeParameter()
        {
            uri = GlobalSetting.Auth.HostWithPath("token/");
            method = ApiRequestHttpMethod.Post;

            parameters.Add("grant_type", "password");
            parameters.Add("username", username);
            parameters.Add("password", password);
            parameters.Add("client_id", GlobalSetting.ClientId);
            parameters.Add("client_secret", GlobalSetting.ClientSecret);
           
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(200);
            return array;
        }

        /// <summary>
        /// This runs with the parsed Auth in response.Data. It merges the result into the stored
        /// account rather than replacing it.
        /// </summary>
        protected override void OnApiSuccess()
        {
            var auth = response.Data;

            Option<Account> option = accountDao.Load();
            // When no account is stored yet, a new Account is filled and saved, so the first login
            // creates the stored record.
            Account account = option.GetOrElse(new Account());

            account.username = username;
            account.password = password;
            account.accessToken = auth.access_token;
            account.refreshToken = auth.refresh_token;
            
            accountDao.Save(account);
        }
    }
}
