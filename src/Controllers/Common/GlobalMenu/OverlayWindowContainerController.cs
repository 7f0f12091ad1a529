/*
 * Puts overlay windows into a shared container. Open instantiates a prefab under body and hands it
 * the container's background image and input canvas, so each window can count the shared
 * background on and lock swiping. AllClose closes every window still under body.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
	/// <summary>
	/// オーバーレイウィンドウの挿入をサポートするコンポーネント。
	/// 挿入とウィンドウ上下の縁取り表示を担当し、左右部分はユーザーが表示することを想定。
	/// </summary>
	public class OverlayWindowContainerController : SelririxMonoBehaviour {
		/// <summary>
		/// オーバーレイウィンドウ挿入で背景をオンオフするために使用
		/// </summary>
		public Image background;

		/// <summary>
		/// ウィンドウコンテンツの設置先。フレームの中央に配置する予定の領域。
		/// </summary>
		public GameObject body;

		/// <summary>
		/// 入力制御を行っているキャンバス
		/// </summary>
		public Canvas rootCanvas;

		/// <summary>
		/// 子オブジェクトとしてポップアップウィンドウを挿入する。
		/// ウィンドウを識別するコンポーネント（扱うコントローラ）を戻り値にするので、
		/// ユーザーはその参照を保持し、show/hideを呼ぶことでウィンドウの構成制御に使用できる。
		/// </summary>		
		public T Open<T>(GameObject prefab) where T : OverlayWindowContentController {
			// The prefab is copied, so one prefab can be opened many times.
			GameObject instance = (GameObject)Instantiate(prefab);
			body.AppendChild(instance, false);
			// The prefab must carry a T component; without one, controller is null and Initialize
			// throws.
			T controller = instance.GetComponent<T>();
			controller.Initialize(background, rootCanvas);
			return controller;
		}

		/// <summary>
		/// 開いているすべてのオーバーレイを閉じる。
		/// </summary>
		public void AllClose() {
			// Destroy in Unity runs at the end of the frame, so closing a child here does not
			// remove it from the loop.
			foreach (Transform trans in body.transform) {
				var controller = trans.GetComponent<OverlayWindowContentController>();
				// Removes back-key actions pushed since this window opened, then runs its close
				// listeners and destroys it.
				controller.CloseWithBackKeyActions();
			}
		}
	}
}
