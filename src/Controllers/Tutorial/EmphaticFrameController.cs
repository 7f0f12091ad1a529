/*
 * Places a highlight frame over a target RectTransform and can make it blink. Show copies the
 * target's pivot and converts the target's size into the frame's own units through the ratio of
 * lossy scales. It moves the frame to the target's world x and y, keeping this object's z, then
 * enlarges the frame by adjustedSize and shifts it so the extra size spreads evenly around the
 * target. The remaining methods destroy the object or move and reorder its camera.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Controllers.Common;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Tutorial
{
	///
	///  強調枠コントローラー
	/// 
	public class EmphaticFrameController : SelririxMonoBehaviour
	{
		// カメラ
		public Camera camera;

		// 枠
		public RectTransform frameRect;
		// 調整サイズ
		public Vector2 adjustedSize;
		public Image frameImage;

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="targetRect">Target rect.</param>
		public void Show (RectTransform targetRect, bool useFlashAnimation = false)
		{
			// 枠サイズ設定
			this.frameRect.pivot = targetRect.pivot;
			// Example: a target 100 wide at lossy scale 2, under a frame at lossy scale 1, gives a
			// frame width of 200.
			this.frameRect.sizeDelta = new Vector2 (
				targetRect.sizeDelta.x * targetRect.transform.lossyScale.x / frameRect.transform.lossyScale.x,
				targetRect.sizeDelta.y * targetRect.transform.lossyScale.y / frameRect.transform.lossyScale.y);

			// 座標設定
			this.frameRect.transform.position = new Vector3 (
				targetRect.transform.position.x,
				targetRect.transform.position.y,
				this.transform.position.z);

			// サイズとポジションを調整
			this.frameRect.sizeDelta = new Vector2 (
				this.frameRect.sizeDelta.x + this.adjustedSize.x, 
				this.frameRect.sizeDelta.y + this.adjustedSize.y);
			// Growth in sizeDelta extends away from the pivot, so the frame is shifted by
			// adjustedSize times (pivot minus 0.5): with pivot x 0 and adjustedSize x 20, it moves
			// 10 left and gains 10 on each side, while a centered pivot needs no shift.
			this.frameRect.localPosition = new Vector3 (
				this.frameRect.localPosition.x + this.adjustedSize.x * (this.frameRect.pivot.x - 0.5f), 
				this.frameRect.localPosition.y + this.adjustedSize.y * (this.frameRect.pivot.y - 0.5f), 
				this.frameRect.localPosition.z);

			// 点滅アニメーション
			if (useFlashAnimation) {
				this.StartCoroutine(FlashAnimation());			
			}
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		public void Close()
		{
			GameObject.Destroy (this.gameObject);
		}

		/// <summary>
		/// 点滅アニメーション
		/// </summary>
		/// <returns>The animation.</returns>
		IEnumerator FlashAnimation ()
		{
			// Toggles the image every 0.5 seconds with no end; it stops only when the coroutine is
			// stopped or the object is destroyed, for example by Close.
			for (;;) {
				this.frameImage.enabled = !this.frameImage.enabled;
				yield return new WaitForSeconds (0.5f);
			}
		}

		/// <summary>
		/// カメラの座標変更
		/// </summary>
		/// <param name="position">Position.</param>
		public void SetCameraPosition (Vector3 position)
		{
			this.camera.transform.position = position;
		}

		/// <summary>
		/// カメラのデプス変更
		/// </summary>
		/// <param name="depth">Depth.</param>
		public void SetCameraDepth (float depth)
		{
			this.camera.depth = depth;
		}
	}
}
