/*
 * Base for the sort and filter sheet buttons. It holds an on/off flag and recolours the button
 * image and its optional label whenever the flag changes.
 */
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using UniRx;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public abstract class OverlayMonsterListWindowSheetButtonController
		: SelririxMonoBehaviour {
	
		[SerializeField]
		protected Button button;

		[SerializeField]
		private Text buttonText;

		[SerializeField]
		private Color buttonColorOff =
			Color.gray;

		private readonly Color ButtonTextColorOff =
			new Color(0.78f, 0.78f, 0.78f);

		// --

		protected ReactiveProperty<bool> isOn =
		    new ReactiveProperty<bool>(false);

		private ReadOnlyReactiveProperty<bool> _isOnDistinctUntilChanged;

		/// <summary>
		/// The stream is created on first access and then reused. The base Start and the subclass
		/// Starts therefore all subscribe to one deduplicated stream, and each subscriber gets the
		/// current value when it subscribes.
		/// </summary>
		protected ReadOnlyReactiveProperty<bool> isOnDistinctUntilChanged {
			get {
				return _isOnDistinctUntilChanged ??
					(_isOnDistinctUntilChanged =
					isOn.DistinctUntilChanged().ToReadOnlyReactiveProperty());
			}
		}

		public bool IsOn {
			get { return isOn.Value; }
			set { isOn.Value = value; }
		}

		public Button Button {
			get { return button; }
		}

		protected virtual void Start() {
			isOnDistinctUntilChanged.Subscribe(v => TurnButton(v));
		}

		private void TurnButton(bool on) {
			// Off shows buttonColorOff, which is gray unless changed in the Inspector, with
			// light-gray text. On shows white for both. buttonText may be left unassigned.
			button.image.color = (on == false) ? buttonColorOff : Color.white;

			if (buttonText != null) {
				buttonText.color =
					(on == false) ? ButtonTextColorOff : Color.white;
			}
		}
	}
}
