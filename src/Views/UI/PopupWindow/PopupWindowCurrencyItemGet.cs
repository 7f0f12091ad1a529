/*
 * Fills the currency item popup with a message, the amounts before and after, and the amount
 * added. The icon comes from the application-wide currency item resource manager. The numbers are
 * shown as passed in, and nothing checks that before plus add equals after.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	// ユーティリティアイテム取得ポップアップ
	public class PopupWindowCurrencyItemGet : SelririxMonoBehaviour {
		public Image iconImage;
		public Text messageText;
        public Text beforeCurrencyItemText;
        public Text afterCurrencyItemText;
        public Text totalAddCurrencyItemText;
		public void Initialize(long id, string message, long before, long after, long add) {
			this.messageText.text = message;
            // 取得前, 取得, 取得後
            this.beforeCurrencyItemText.text = string.Format("{0}", before);
			this.afterCurrencyItemText.text = string.Format("{0}", after);
			// For example, an add of 50 shows as "+50".
			this.totalAddCurrencyItemText.text = string.Format("+{0}", add);
			this.iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<CurrencyItemResourceManager>.Instance.ReadIconImage (id);
        }
	}
}
