using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
	/// <summary>
	/// ホーム画面上部に表示するお知らせウィンドウを管理するコンポーネント。
	/// </summary>
	public class InfoController : SelririxMonoBehaviour {

		/// <summary>
		/// お知らせウィンドウのパネルの参照
		/// </summary>
		public GameObject panel;

		/// <summary>
		/// メッセージ用のTextコンポーネントの参照
		/// </summary>
		private Text text;

		/// <summary>
		/// お知らせウィンドウの開閉用
		/// </summary>
		private bool toggle;

		/// <summary>
		/// Awake
		/// </summary>
		private void Awake() {
			// Resolved once here so each click reuses it; the panel must hold a Text somewhere
			// below it or the click handler fails.
			text = panel.GetComponentInChildren<Text>(true);
		}

		/// <summary>
		/// Start
		/// </summary>
		private void Start() {
			// The panel starts hidden no matter how it was saved in the scene, which keeps the
			// flag and the visible state in step.
			toggle = false;
			panel.SetActive(toggle);
		}

		/// <summary>
		/// Update
		/// </summary>
		private void Update() {
		}

		/// <summary>
		/// Infoボタンを押したときの処理
		/// </summary>
		public void OnInfoClick() {
			bool flip = true;
			// XOR with true flips the flag, so each tap alternates between showing and hiding the
			// panel.
			toggle ^= flip;
			panel.SetActive(toggle);
			// The message is written on every tap, including the one that hides the panel.
			text.text = "新しいお知らせが表示されるよ！";
		}
	}
}
