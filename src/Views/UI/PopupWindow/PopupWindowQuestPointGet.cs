/*
 * Fills the quest point popup with a message and the points before, after and added.
 */
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	// クエストポイント取得ポップアップ
	public class PopupWindowQuestPointGet : SelririxMonoBehaviour {
        public Text messageText;
        public Text beforeQuestPointText;
        public Text afterQuestPointText;
        public Text totalAddQuestPointText;
		public void Initialize(string message, int before, int after, int add) {
			this.messageText.text = message;
            // 取得前, 取得, 取得後
            this.beforeQuestPointText.text = string.Format("{0}", before);
			this.afterQuestPointText.text = string.Format("{0}", after);
			// The "+" prefix is literal, so an add of 30 shows as "+30" and a negative add as
			// "+-30".
			this.totalAddQuestPointText.text = string.Format("+{0}", add);
		}
	}
}
