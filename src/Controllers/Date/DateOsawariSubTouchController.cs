/*
 * Marks one rectangular touch area of the minigame. Every pointer event that Unity's event system
 * sends to it is passed on to the matching Action, which its owner assigns; an unset Action makes
 * that event a no-op. SetRect places and sizes the area from the layout data.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Services;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Selririx.Moefan.Controllers.Date
{
	public class DateOsawariSubTouchController : SelririxMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler
	{
		//おさわりの当たり判定ひとつ分。ポインタの出来事を持ち主へ渡す
		public Action OnPointerDownHandler;
		public Action OnPointerUpHandler;
		public Action OnPointerEnterHandler;
		public Action OnPointerExitHandler;
		public Action OnDragHandler;

		// x, y is the anchored position of the area, width and height its size, in canvas units.
		public void SetRect(DateTransactionService.OsawariJson.Rect rect)
		{
			rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
			rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Each handler is null-checked, so any event left unassigned is simply ignored.
			if (OnPointerDownHandler != null) OnPointerDownHandler();
		}

		/// <summary>
		/// Unity sends pointer-up to the object that received pointer-down, even when the release
		/// happens outside the area.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData)
		{
			if (OnPointerUpHandler != null) OnPointerUpHandler();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (OnPointerEnterHandler != null) OnPointerEnterHandler();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (OnPointerExitHandler != null) OnPointerExitHandler();
		}

		/// <summary>
		/// Unity calls OnDrag for every pointer move during a drag, so a single swipe fires this
		/// handler many times.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
			if (OnDragHandler != null) OnDragHandler();
		}
	}
}
