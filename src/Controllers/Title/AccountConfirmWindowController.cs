/*
 * Shows the player's stored account ID and password, with buttons that copy each to the clipboard.
 * Start runs Initialize, which loads the values and wires the buttons, and then Render, which
 * writes the text fields. The main account is used when present, and the backup account only when
 * it is absent. With neither present, both values stay null, so both buttons are disabled and both
 * texts are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;

using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Title
{
    /// <summary>
    /// アカウント確認させるウインドウを制御するController
    /// </summary>
    public class AccountConfirmWindowController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Filled by Render; it shows an empty string when no username was loaded.
        /// </summary>
        public Text idText;
        public Text passwordText;
        public Button copyIdButton;
        public Button copyPasswordButton;

        // IDとパスワード
        private string username;
        /// <summary>
        /// Together with username, this stays null unless an Account or a BackupAccount was found.
        /// </summary>
        private string password;

        /// <summary>
        /// 起動時
        /// </summary>
        void Start()
        {
            Initialize();
            Render();
        }


        /// <summary>
        /// 初期化する
        /// </summary>
        private void Initialize()
        {
            AccountDao accountDao = new AccountDao();
            BackupAccountDao backupAccountDao = new BackupAccountDao();

            Option<Account> accountOption = accountDao.Load();
            Option<BackupAccount> backupAccountOption = backupAccountDao.Load();

            // A loaded main account takes priority, and the backup is read only when it is
            // missing.
            if (accountOption.IsDefined())
            {
                Account account = accountOption.Get();
                username = account.username;
                password = account.password;
            }
            else if (backupAccountOption.IsDefined())
            {
                BackupAccount backupAccount = backupAccountOption.Get();
                username = backupAccount.username;
                password = backupAccount.password;
            }

            // Each button is enabled only if its value was loaded; the two are checked
            // independently.
            copyIdButton.interactable = username != null;
            copyPasswordButton.interactable = password != null;

            // Listeners are added once, from Start.
            copyIdButton.onClick.AddListener(() => CopyIdToClipBoard());
            copyPasswordButton.onClick.AddListener(() => CopyPasswordToClipBoard());
        }

        /// <summary>
        /// 画面に反映をさせる
        /// </summary>
        private void Render()
        {
            // ユーザー名
            if (username != null)
            {
                idText.text = username;
            }
            else
            {
                idText.text = string.Empty;
            }

            // パスワード
            if (password != null)
            {
                passwordText.text = password;
            }
            else
            {
                passwordText.text = string.Empty;
            }
        }


        /// <summary>
        /// クリップボードにIDをコピーする
        /// </summary>
        private void CopyIdToClipBoard()
        {
            if (username != null)
            {
                // This repeats the null check, so a click never copies a null value.
                SceneSelririxMonoBehaviour<ClipboardManager>.Instance.SetClipBoard(username);
            }
        }

        /// <summary>
        /// クリップボードにパスワードをコピーする
        /// </summary>
        private void CopyPasswordToClipBoard()
        {
            if (password != null)
            {
                SceneSelririxMonoBehaviour<ClipboardManager>.Instance.SetClipBoard(password);
            }
        }
    }
}
