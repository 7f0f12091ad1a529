/*
 * On Start, reads the stored battle speed settings through BattleSpeedDao. It writes each of the
 * three values into a description text and an editable input field. The getters then parse
 * whatever the user has typed into those fields.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// Popupウィンドウのバトル速度変更コンポーネントです
	/// </summary>
	public class PopupWindowChangeBattleSpeed : SelririxMonoBehaviour {
		public Text activeSpeedDescription;
		public InputField activeSpeedInput;
		public Text penartyTimeDescription;
		public InputField penartyTimeInput;
		public Text chainTimeDescription;
		public InputField chainTimeInput;

		void Start() {
			var battleSpeedDao = new BattleSpeedDao ();
			var battleSpeed = battleSpeedDao.Get ();

			activeSpeedDescription.text = "行動速度：現在は行動速度{0}のキャラクターが1秒で行動する設定になっています。".Formats(
				battleSpeed.activeSpeed);
			activeSpeedInput.text = "{0}".Formats (
				battleSpeed.activeSpeed);

			// The description rounds to two decimals, while the input field uses default
			// formatting. For example, 0.5 shows as 0.50 in the text and 0.5 in the field.
			penartyTimeDescription.text = "スキル使用時の硬直時間：現在は{0:f2}秒で解除される設定になっています。".Formats(
				battleSpeed.penartyTime);
			penartyTimeInput.text = "{0}".Formats (
				battleSpeed.penartyTime);

			chainTimeDescription.text = "チェイン効果：現在は{0:f2}秒間有効な設定になっています。".Formats(
				battleSpeed.chainTime);
			chainTimeInput.text = "{0}".Formats (
				battleSpeed.chainTime);         

		}

		public float GetActiveSpeed() {
			float ret = 0f;
			// When parsing fails, TryParse leaves 0, so empty or non-numeric text returns 0, the
			// same as a typed "0". The other two getters work the same way.
			float.TryParse (activeSpeedInput.text, out ret);
			return ret;
		}

		public float GetPenartyTime() {
			float ret = 0f;
			float.TryParse (penartyTimeInput.text, out ret);
			return ret;
		}

		public float GetChainTime() {
			float ret = 0f;
			float.TryParse (chainTimeInput.text, out ret);
			return ret;
		}            
	}
}
