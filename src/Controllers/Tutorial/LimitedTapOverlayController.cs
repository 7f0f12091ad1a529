// Rewritten from its callers: the tutorial overlay that lets only its target be tapped.
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Tutorial
{
	///
	///  限定タップオーバーレイコントローラー
	///  Covers the screen so that only the target can be tapped: the tap button lies over the
	///  target, and a tap on it closes the overlay.
	///
	public class LimitedTapOverlayController : SelririxMonoBehaviour
	{
		// カメラ
		public Camera camera;
		// 黒板
		public GameObject blackBoard;
		// 矢印
		public RectTransform topArrow;
		public RectTransform bottomArrow;
		// 対象の上に置くタップボタン
		public Button tapButton;

		/// <summary>
		/// Raised once, when the overlay closes by a tap or by Close.
		/// </summary>
		public event Action onClose = delegate { };

		/// <summary>
		/// Whether a tap also clicks the target's own button.
		/// </summary>
		public bool CanInvokeOriginalButtonClick { get; set; }

		bool showBlackBoard;
		ArrowPosition showArrowPosition;
		Button originalButton;
		bool closed;

		public bool ShowBlackBoard {
			get {
				return this.showBlackBoard;
			}
			set {
				this.showBlackBoard = value;
				this.blackBoard.SetActive(value);
			}
		}

		public ArrowPosition ShowArrowPosition {
			get {
				return this.showArrowPosition;
			}
			set {
				this.showArrowPosition = value;
				this.topArrow.gameObject.SetActive(value == ArrowPosition.Top);
				this.bottomArrow.gameObject.SetActive(value == ArrowPosition.Bottom);
			}
		}

		void Awake ()
		{
			// デフォルト値: dark backdrop, no arrow, the target's button still clicked
			this.ShowBlackBoard = true;
			this.ShowArrowPosition = ArrowPosition.None;
			this.CanInvokeOriginalButtonClick = true;
			this.tapButton.onClick.AddListener(this.OnTap);
		}

		/// <summary>
		/// 表示: puts the tap button over the target and the arrows above and below it.
		/// </summary>
		public void Show (GameObject target, Button button = null)
		{
			this.originalButton = button;
			Vector3 position = target.transform.position;
			var targetRect = target.transform as RectTransform;
			var tapRect = this.tapButton.transform as RectTransform;
			float halfHeight = 0f;
			if (targetRect != null) {
				halfHeight = targetRect.rect.height * targetRect.lossyScale.y / 2f;
				if (tapRect != null) {
					tapRect.sizeDelta = new Vector2 (
						targetRect.rect.width * targetRect.lossyScale.x / tapRect.lossyScale.x,
						targetRect.rect.height * targetRect.lossyScale.y / tapRect.lossyScale.y);
				}
			}
			this.tapButton.transform.position = position;
			this.topArrow.position = position + Vector3.up * halfHeight;
			this.bottomArrow.position = position - Vector3.up * halfHeight;
		}

		/// <summary>
		/// タップ: ignored once the close button is disabled.
		/// </summary>
		public void OnTap ()
		{
			if (!this.tapButton.interactable) {
				return;
			}
			if (this.CanInvokeOriginalButtonClick && this.originalButton != null) {
				this.originalButton.onClick.Invoke();
			}
			this.Close();
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		public void Close ()
		{
			if (this.closed) {
				return;
			}
			this.closed = true;
			this.onClose();
			GameObject.Destroy (this.gameObject);
		}

		/// <summary>
		/// カメラのデプス変更
		/// </summary>
		public void SetCameraDepth (float depth)
		{
			this.camera.depth = depth;
		}

		/// <summary>
		/// Taps no longer close the overlay; only Close does.
		/// </summary>
		public void SetCloseButtonDisable ()
		{
			this.tapButton.interactable = false;
		}
	}
}
