using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Common {
	/// <summary>
	/// 通信など、ユーザーが動きを止めたい時間にインジケーターを出す
	/// (単体成立するコントローラ)
	/// </summary>
	public class LoadIndicatorController : SelririxMonoBehaviour {

		/// <summary>
		/// 背景の初期色
		/// </summary>
		public Color defaultColor;

		/// <summary>
		/// 背景画像
		/// </summary>
		public Image backgroundImage;

		/// <summary>
		/// インジケーターオブジェクト
		/// </summary>
		public GameObject indicatorWindowObject;
		
		/// <summary>
		/// インジケーター表示フラグ
		/// </summary>
		public bool IsShowing {
			// Reads the object's own active flag, so the result does not depend on whether a
			// parent is active.
			get { return indicatorWindowObject.activeSelf; }
		}

		/// <summary>
		/// 標準の色でインジケーターを起動する
		/// </summary>
		public void Show() {
			Show(defaultColor);
		}

		/// <summary>
		/// 背景の色を指定してインジケーターを表示
		/// </summary>
		/// <param name="color"></param>
		public void Show(Color color) {
			// The color is set before showing, so the first frame already uses the requested tint.
			backgroundImage.color = color;
			indicatorWindowObject.SetActive(true);
		}

		/// <summary>
		/// インジケーターを非表示にする
		/// </summary>
		public void Hide() {
			// The background color is left as is; the next Show sets it again.
			indicatorWindowObject.SetActive(false);
		}
	}

}
