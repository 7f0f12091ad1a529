/*
 * Fires the base click from pointer-up only when the pointer moved less than dragThreshold between
 * press and release, so a drag that starts on the button does not press it. The event system's own
 * click call is emptied.
 */
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Selririx.Moefan.Views.UI {
	/**
	 * ボタン!!
	 * ボタン!!
	 * 
	 */
	public class DragThresholdButton : SingleIntervalButton, IPointerDownHandler, IPointerUpHandler {

		Vector2 pointerDownPosition;
		public float dragThreshold = 6f;
		

		//
		// unity editor に表示するもの
		//

		// UnityEvent の public は必須だと思われる
		[SerializeField]
		public UnityEvent onSelect = new UnityEvent ();

		//
		// Event handlers
		//

		public void OnPointerDown (PointerEventData eventData) {
			pointerDownPosition = eventData.position;
		}

		public void OnPointerUp (PointerEventData eventData) {
			// Press at (100,100) and release at (103,104) gives a distance of 5, which is under 6,
			// so the click fires.
			if ((pointerDownPosition - eventData.position).magnitude < dragThreshold) {
				base.OnPointerClick (eventData);
			}
		}

		// ここは使われない。本家の処理もそこを使わない書き方をしている
		public override void OnPointerClick (PointerEventData eventData) {
		}
			
	}
}
