/*
 * Toggles auto-play when the object is clicked while CanPress is true. Each switch swaps the base
 * image's override sprite for the matching on or off sprite and reports the new state through
 * onAutoChangeListener.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleSystemGameAutoController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Starts false, and the base sprite is not set until the first switch.
        /// </summary>
        private bool isOn;
        public Image baseImage;
        public Image offImage;
        public Image onImage;

        /// <summary>
        /// Has an empty default handler, so raising it needs no subscriber.
        /// </summary>
        public event Action<bool> onAutoChangeListener = b => { };

        public void OnMouseDown()
        {
            if (this.CanPress)
            {
                if (this.isOn)
                {
                    this.SwitchOff();
                }
                else
                {
                    this.SwitchOn();
                }
            }
        }

        public void SwitchOff()
        {
            this.isOn = false;
            this.baseImage.overrideSprite = this.offImage.sprite;
            this.onAutoChangeListener(this.isOn);
        }

        public void SwitchOn()
        {
            this.isOn = true;
            this.baseImage.overrideSprite = this.onImage.sprite;
            this.onAutoChangeListener(this.isOn);
        }

        public bool IsOn
        {
            get
            {
                return this.isOn;
            }
        }

        /// <summary>
        /// False by default; the battle controller turns it on in its Start.
        /// </summary>
        public bool CanPress { get; set; }
    }
}
