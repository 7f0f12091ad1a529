using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Swipe;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
	/// <summary>
	/// オーバーレイとして挿入されるウィンドウの内容を制御するコンポーネントの基底クラス。
	/// </summary>
	public class OverlayWindowContentController : SelririxMonoBehaviour {

		/// <summary>
		/// ウィンドウを閉じるときに実行させたい処理を登録するのに使う。
		/// </summary>
		public event Action onCloseListener = () => { };

		/// <summary>
		/// オーバーレイ背景の参照
		/// </summary>
		private Image backgroundImage;

		/// <summary>
		/// 初期化済みかどうかのフラグ。初期化前にCloseが呼ばれた際の挙動を制御する。
		/// </summary>
		private bool isInitialized = false;

		/// <summary>
		/// オーバーレイ背景表示のオンオフ記録
		/// </summary>
		private static int BackgroundImageRockCount = 0;

		/// <summary>
		/// 開いたときに積まれていたバックキーアクションの数
		/// </summary>
		private int backKeyActionCount;

		/// <summary>
		/// 入力制御を行っているキャンバス
		/// </summary>
		protected Canvas rootCanvas;


		/// <summary>
		/// 挿入先と背景を指定して初期化する。
		/// </summary>
		public void Initialize(Image backgroundImage, Canvas rootCanvas) {
			isInitialized = true;
			backKeyActionCount = AndroidBackKeyManager.Instance.BackKeyActionCount;
			this.backgroundImage = backgroundImage;
			this.rootCanvas = rootCanvas;
			// Each initialized window adds one lock to both swipers, and Close(bool) removes
			// exactly one of each.
			Swiper.AddRock();					// オーバーレイ中はスワイプ移動禁止
			VerticalSwiper.AddLock();			// オーバーレイ中はスワイプ移動禁止
			BackgroundOn();
		}

		/// <summary>
		/// オーバーレイ背景表示を加算し、表示をオンにすることもある
		/// </summary>
		protected void BackgroundOn() {
			// The count is static, so it is shared by every open window; the background stays on
			// until the last window that counted itself turns it off.
			BackgroundImageRockCount++;
			Debug.Log("OverlayWindowContentController.BackgroundOn: " + BackgroundImageRockCount);
			// With the count already incremented this is true unless earlier extra Off calls
			// pushed it below zero.
			if (BackgroundImageRockCount >= 1) {
				backgroundImage.enabled = true;
			}
		}

		/// <summary>
		/// オーバーレイ背景表示を減算し、表示をオフにすることもある
		/// </summary>
		protected void BackgroundOff() {
			BackgroundImageRockCount--;
			Debug.Log("OverlayWindowContentController.BackgroundOff: " + BackgroundImageRockCount);
			// Uses <= so a count that has gone negative still hides the background instead of
			// leaving it shown.
			if (BackgroundImageRockCount <= 0) {
				backgroundImage.enabled = false;
			}
		}
		
		/// <summary>
		/// 登録したリスナーを実行したのち、ウィンドウを閉じて
		/// オーバーレイとして子オブジェクト化したゲームオブジェクトを後始末する。
		/// </summary>
		public void Close() {
			// Listeners run before anything is torn down, so they can still touch this window.
			onCloseListener();
			Close(true);
		}

		/// <summary>
		/// シーンを離れるときに閉じる。開いてから積まれ、残っているバックキーアクションも外す。
		/// </summary>
		public void CloseWithBackKeyActions() {
			while (isInitialized && AndroidBackKeyManager.Instance.BackKeyActionCount > backKeyActionCount) {
				AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
			}
			Close();
		}

		/// <summary>
		/// ウィンドウを閉じてオーバーレイとして子オブジェクト化したゲームオブジェクトを後始末する。
		/// </summary>
		/// <param name="turnBackgroundOff">falseの場合、バックグラウンドが消えない</param>
		public void Close(bool turnBackgroundOff) {
			// A window closed before Initialize never took locks or a count, so none are released
			// here.
			if (isInitialized) {
				Swiper.RemoveRock();							// オーバーレイ中はスワイプ移動禁止
				VerticalSwiper.RemoveLock();					// オーバーレイ中はスワイプ移動禁止

				// When false, the background count stays raised, for example when another window
				// takes over the same background.
				if (turnBackgroundOff) {
					BackgroundOff();
				}
				// A window closed again (by its own button, then by a scene change in the same frame) releases nothing twice.
				isInitialized = false;
			}
			// ちなみにMissingReference扱いされたGameObjectにもnullが入りうる
			if (this != null) {
				Destroy(gameObject);
			}
		}
	}
}
