/*
 * Opens the game settings overlay when the option button is tapped.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.GameConfig;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
	/// <summary>
	/// オプションボタンのロジックを担当するクラス。
	/// </summary>
	public class OptionController : SelririxMonoBehaviour {
		/// <summary>
		/// オプションウィンドウプレハブへの参照
		/// </summary>
		public GameObject optionOverlayPrefab;

		/// <summary>
		/// オプションボタンのタップをハンドルする
		/// </summary>
		public void OnTap() {
			// GlobalMenuManager instantiates optionOverlayPrefab as a GameConfigController
			// overlay; the returned controller is not kept.
			GlobalMenuManager.Instance.OpenOverlay<GameConfigController>(optionOverlayPrefab);
		}
	}
}
