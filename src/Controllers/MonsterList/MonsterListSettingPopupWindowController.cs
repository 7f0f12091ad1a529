/*
 * Sets up the monster list settings popup at Start. The lock image shows whenever the oshiMusu
 * button is not interactable. Both toggle buttons play a positive tap sound when switched on and a
 * negative one when switched off.
 */
using Selririx.Framework;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class MonsterListSettingPopupWindowController : SelririxMonoBehaviour
    {
        public Views.UI.ImageTurnedButton oshiMusuImageTurnedButton;
        public Views.UI.ImageTurnedButton protectedImageTurnedButton;
        /// <summary>推しムスボタン</summary>
        public Button oshiMusuButton;
        /// <summary>推しムスボタンのLock画像</summary>
        public Image oshiMusuButtonLocked;

        private void Start()
        {
            // Read once at Start, so later changes to interactable do not update the lock image.
            oshiMusuButtonLocked.enabled = !oshiMusuButton.interactable;
            Action<bool> onTouch = (on) =>
            {
                if (on)
                {
                    Managers.AudioManager.PlayForSE(Managers.SEKey.CommonPositiveTap);
                }
                else
                {
                    Managers.AudioManager.PlayForSE(Managers.SEKey.CommonNegativeTap);
                }
            };

            oshiMusuImageTurnedButton.onToggle += onTouch;
            protectedImageTurnedButton.onToggle += onTouch;
        }

    }
}
