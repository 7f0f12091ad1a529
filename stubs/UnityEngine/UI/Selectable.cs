// Stand-in for Unity's UnityEngine.UI.Selectable, Button and Toggle: not Unity; a click sent to an active, interactable Button invokes onClick and to a Toggle flips isOn; setting isOn to a new value invokes onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		Graphic m_TargetGraphic;

		public bool interactable { get; set; } = true;
		// Without a scene file, a Selectable's graphic is the one beside it; image adds one, as a scene's button would carry.
		public Graphic targetGraphic { get { return m_TargetGraphic != null ? m_TargetGraphic : m_TargetGraphic = GetComponent<Graphic>(); } set { m_TargetGraphic = value; } }
		public Image image { get { return targetGraphic != null ? targetGraphic as Image : (Image)(targetGraphic = gameObject.AddComponent<Image>()); } set { targetGraphic = value; } }
		public virtual bool IsInteractable() => interactable;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool on;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(on);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
		}
	}
}
