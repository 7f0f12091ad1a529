/*
 * A window content that shows a given text in agreementText and, when its close button is pressed,
 * closes the window and then runs the onCloseButton callback.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Selririx.Moefan.Controllers.Common
{
    public class AgreementWindowController : OverlayWindowContentController
    {
        /// <summary>
        /// 閉じるボタンを押したときに呼び出されるコールバック
        /// </summary>
        public Action onCloseButton = () => { };
        
        /// <summary>
        /// 元テキストを表示するための Text
        /// </summary>
        public Text agreementText;

        /// <summary>
        /// Use this for initialization
        /// </summary>
        private void Start()
        {
        }

        public void SetText(string text)
        {
            agreementText.text = text;
        }

        public void OnCloseButton()
        {
            // The window is closed before the callback runs.
            Close();
            onCloseButton();
        }
    }
}
