using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
	public class BannerSelectController : SelririxMonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private Vector2 pointerDownPosition;
		public float dragThreshold = 0.05f;

		[SerializeField]
		public UnityEngine.Events.UnityEvent onSelect = new UnityEngine.Events.UnityEvent();
		public void OnPointerDown(PointerEventData eventData)
		{
			pointerDownPosition = eventData.position;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Positions are screen coordinates, so the threshold is a distance in pixels. A press
			// at (100,200) released at (100,200) has distance 0 and fires; a move of at least the
			// larger of this threshold and the event system's drag threshold counts as a drag and fires nothing.
			if ((pointerDownPosition - eventData.position).magnitude < Mathf.Max(dragThreshold, EventSystem.current.pixelDragThreshold))
			{
				onSelect.Invoke();	
			}
		}
	}
}
