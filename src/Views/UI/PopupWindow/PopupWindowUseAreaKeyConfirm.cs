/*
 * Builds the area key confirmation message from the key count and name. If the key ID is given,
 * the icon is loaded from the scene's system image manager. Otherwise the icon is hidden.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	// エリア鍵使用確認ポップアップ
	public class PopupWindowUseAreaKeyConfirm : SelririxMonoBehaviour {
        public Text messageText;
		public Image iconImage;

		public void Initialize(Option<long> areaKeyId, int areaKeyCount, Option<string> areaKeyName) {
			string m = string.Empty;
			// When no name is given, the generic "鍵" is used.
			var name = areaKeyName.GetOrElse("鍵");
			// Only a count of exactly zero shows the no-key text. Any other count, negative
			// included, asks to use the key.
			if (areaKeyCount == 0) {
				m = "エリアを開けるための鍵を持っていません。\n{0}所持数: 0".Formats(name);
			} else {
				m = "鍵を使用してエリアを開けますか？\n{0}所持数: {1}".Formats(name, areaKeyCount);
			}

			this.messageText.text = m;

			if (areaKeyId.IsDefined()) {
				var areaKey = areaKeyId.Get();
				this.iconImage.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadAreaKey(areaKey);
			} else {
				iconImage.enabled = false;
			}
        }
	}
}
