// Rewritten from its callers: a ScrollRect whose drag cancels a press on its cells that has not yet become a long press.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Selririx.Moefan.Views
{
	public class LongPressScrollRect : ScrollRect, IBeginDragHandler
	{
		List<LongPressEventTrigger> triggers = new List<LongPressEventTrigger>();

		/// <summary>
		/// Forgets the cells of an earlier list; the cells register again through SetLongPressScrollRect.
		/// </summary>
		public void Initialize()
		{
			triggers.Clear();
			StopMovement();
		}

		public void AddTrigger(LongPressEventTrigger trigger)
		{
			triggers.Add(trigger);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			triggers.ForEach(t => { if (t != null) t.CancelPress(); });
		}
	}
}
