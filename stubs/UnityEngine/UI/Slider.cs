// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar: not Unity; values are clamped (and rounded for whole numbers), a change invokes onValueChanged, and a slider stretches its fill rect (anchorMax.x) and places its handle at the normalized value.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float min, max = 1, current;
		bool whole;
		RectTransform fill, handle;

		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return min; } set { if (min != value) { min = value; Set(current); UpdateVisuals(); } } }
		public float maxValue { get { return max; } set { if (max != value) { max = value; Set(current); UpdateVisuals(); } } }
		public bool wholeNumbers { get { return whole; } set { if (whole != value) { whole = value; Set(current); UpdateVisuals(); } } }
		public float value { get { return whole ? Mathf.Round(current) : current; } set { Set(value); } }
		public float normalizedValue { get { return Mathf.Approximately(min, max) ? 0 : Mathf.InverseLerp(min, max, value); } set { this.value = Mathf.Lerp(min, max, value); } }
		/// <summary>
		/// Unity leaves fillRect null until it is assigned, but this getter adopts a child named
		/// Fill the first time it is read.
		/// </summary>
		public RectTransform fillRect { get { if (fill == null) { fill = Content.Child(this, "Fill"); UpdateVisuals(); } return fill; } set { fill = value; UpdateVisuals(); } }
		public RectTransform handleRect { get { return handle; } set { handle = value; UpdateVisuals(); } }

		void OnEnable() => UpdateVisuals();

		void Set(float input)
		{
			var v = Mathf.Clamp(input, min, max);
			if (whole) v = Mathf.Round(v);
			if (current == v) return;
			current = v;
			UpdateVisuals();
			onValueChanged.Invoke(v);
		}

		void UpdateVisuals()
		{
			var n = normalizedValue;
			if (fill != null) { fill.anchorMin = Vector2.zero; fill.anchorMax = new Vector2(n, 1); }
			if (handle != null) { handle.anchorMin = new Vector2(n, 0); handle.anchorMax = new Vector2(n, 1); }
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		float current, sizeValue = 0.2f;

		public ScrollEvent onValueChanged = new ScrollEvent();

		public float size { get { return sizeValue; } set { sizeValue = Mathf.Clamp01(value); } }

		/// <summary>
		/// Unity's Scrollbar also moves its handle when the value changes, but this one has no
		/// handle and only stores the value and raises the event.
		/// </summary>
		public float value {
			get { return current; }
			set {
				var v = Mathf.Clamp01(value);
				if (current == v) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
