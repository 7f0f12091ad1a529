// Stand-in for Unity's UnityEngine.UI.ScrollRect: not Unity; keeps its normalized position (vertical 1 is the top, as in Unity), moves its content to match when the content is larger than the view, and invokes onValueChanged on a change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		RectTransform contentRect;
		Vector2 position = new Vector2(0, 1);

		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		public RectTransform content { get { return contentRect != null ? contentRect : contentRect = Content.Child(this, "Content"); } set { contentRect = value; } }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }

		public Vector2 normalizedPosition {
			get { return position; }
			set {
				if (position == value) return;
				position = value;
				var view = ((RectTransform)transform).rect.size;
				var hidden = Vector2.Max(content.rect.size - view, Vector2.zero);
				var at = content.anchoredPosition;
				content.anchoredPosition = new Vector2(hidden.x > 0 ? -value.x * hidden.x : at.x, hidden.y > 0 ? (1 - value.y) * hidden.y : at.y);
				onValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition { get { return position.x; } set { normalizedPosition = new Vector2(value, position.y); } }
		public float verticalNormalizedPosition { get { return position.y; } set { normalizedPosition = new Vector2(position.x, value); } }

		public void StopMovement() => velocity = Vector2.zero;
	}
}
