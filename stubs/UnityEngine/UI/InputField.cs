// Stand-in for Unity 5.2's UnityEngine.UI.InputField: not Unity; setting a new text invokes onValueChange; SendEndEdit() (stand-in only: the host ends an edit, as the keyboard closing would) invokes onEndEdit with the text.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string value = "";

		public OnChangeEvent onValueChange = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text {
			get { return value; }
			set {
				var v = value ?? "";
				if (this.value == v) return;
				this.value = v;
				onValueChange.Invoke(v);
			}
		}

		public void SendEndEdit() => onEndEdit.Invoke(value);
	}
}
