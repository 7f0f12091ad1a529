/*
 * Backs the account-creation popup: it collects a nickname, shows how many characters are left,
 * collects account errors and shows their text, and reports the agreement toggle. Start wires the
 * nickname counter and creates the AccountService that ShowError later uses to turn each error
 * into text, so AddError needs Start to have run first.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow
{
    public class PopupWindowAccountCreateView : SelririxMonoBehaviour
    {
        /// <summary>
        /// Starts as an empty lambda, so OnAgreementButton can be invoked before any handler is
        /// assigned.
        /// </summary>
        public Action onAgreementButton = () =>
        {
        };

        public Text errorDescriptionText;

        public Text textCountText;

        public Color textCountTextDefaultColor;

        public Color textCountTextErrorColor;

        public InputField nickname;

        public Toggle agreementToggle;

        List<AccountService.AccountError> errors = new List<AccountService.AccountError>();

        AccountService accountService;

        private void Start()
        {
            agreementToggle.isOn = false;
            nickname.onValueChange.AddListener(delegate(string t)
             {
                 // The remaining count can go negative: with a limit of 10 and 12 typed
                 // characters, num is -2, so "-2" is shown in the error color.
                 int num = GlobalSetting.NickNameMaxLength - nickname.text.Length;
                 textCountText.text = "{0}".Formats(num);
                 if (num >= 0)
                     textCountText.color = textCountTextDefaultColor;
                 else
                     textCountText.color = textCountTextErrorColor;
             }
         );
            accountService = new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao());
        }

        public string GetNickName()
        {
            return nickname.text;
        }

        public void AddError(AccountService.AccountError error)
        {
            // Errors pile up in the order they are added, and a duplicate is stored and shown
            // twice.
            errors.Add(error);
            ShowError();
        }

        private void ShowError()
        {
            // The messages are joined with no separator, so each error string has to carry its own
            // spacing or line breaks.
            string str = string.Empty;
            using (List<AccountService.AccountError>.Enumerator enumerator = errors.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    AccountService.AccountError current = enumerator.Current;
                    str += accountService.GetErrorString(current);
                }
            }
            errorDescriptionText.text = str;
        }

        public void ResetError()
        {
            // Only the list is replaced, and the shown text is rebuilt on the next AddError.
            errors = new List<AccountService.AccountError>();
        }

        public bool IsToggleOn()
        {
            bool flag = true;
            return agreementToggle.isOn == flag;
        }

        public void OnAgreementButton()
        {
            onAgreementButton();
        }
    }
}
