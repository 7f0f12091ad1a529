/*
 * Shows one gacha's name as the panel title and, when tapped, passes that gacha to every handler
 * subscribed to onTap.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Gacha {
    public class GachaPanelController : SelririxMonoBehaviour
    {
        // タイトル
        public Text title;

        // 召喚台情報
        private Models.Entities.Gacha gacha = null;

        /** タップしたときのeventListener */
        private Action<Models.Entities.Gacha> onTapListeners = (Models.Entities.Gacha gacha) => {};
        public event Action<Models.Entities.Gacha> onTap
        {
            add { this.onTapListeners += value; }
            remove { this.onTapListeners -= value; }
        }

        public void Initialize(Models.Entities.Gacha gacha)
        {
            this.gacha = gacha;
            // 表示上のテキストを設定
            this.title.text = this.gacha.name;
        }

        /// <summary>
        /// The listener delegate starts as an empty lambda, so this call works with no subscribers.
        /// Before Initialize, it passes null.
        /// </summary>
        public void OnTap()
        {
            this.onTapListeners(this.gacha);
        }
    }
}
