// Rewritten from its callers: fires onLongPress once a press is held durationThreshold seconds, and onPressExit when
// that press ends.
using Selririx.Framework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Selririx.Moefan.Views
{
	public class LongPressEventTrigger : SelririxMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		public float durationThreshold = 1.0f;
		public UnityEvent onLongPress = new UnityEvent();
		public UnityEvent onPressExit = new UnityEvent();

		LongPressScrollRect scrollRect;
		bool pressing;
		bool fired;
		float pressedTime;

		/// <summary>
		/// A drag of that list cancels a press not yet long, and a long press stops the list's movement.
		/// </summary>
		public void SetLongPressScrollRect(LongPressScrollRect scrollRect)
		{
			this.scrollRect = scrollRect;
			scrollRect.AddTrigger(this);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			pressing = true;
			fired = false;
			pressedTime = Time.time;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			Release();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			Release();
		}

		public void CancelPress()
		{
			if (!fired) pressing = false;
		}

		void Update()
		{
			if (!pressing || fired || Time.time - pressedTime < durationThreshold) return;
			fired = true;
			if (scrollRect != null) scrollRect.StopMovement();
			onLongPress.Invoke();
		}

		void Release()
		{
			pressing = false;
			if (!fired) return;
			fired = false;
			onPressExit.Invoke();
		}
	}
}
