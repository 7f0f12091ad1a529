/*
 * Toggles a pause state on each click. The icon's override sprite is switched, and onPauseListener
 * or onResumeListener is raised. The events have no default handler, so both need a subscriber
 * before the first click.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleSystemGameSpeedPauseController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Flipped before the listener runs, so a listener that reads the state sees the new value.
        /// </summary>
        private bool isPause;
        public Image switchOnImage;
        public Image switchImage;

        public event Action onPauseListener;

        public event Action onResumeListener;

        public void OnMouseDown()
        {
            if (this.isPause)
            {
                this.isPause = false;
                this.SwitchOff();
                this.onResumeListener();
            }
            else
            {
                this.isPause = true;
                this.SwitchOn();
                this.onPauseListener();
            }
        }

        private void SwitchOff()
        {
            this.switchImage.overrideSprite = null;
        }

        private void SwitchOn()
        {
            this.switchImage.overrideSprite = this.switchOnImage.sprite;
        }
    }
}
