/*
 * Lays the turnedOn sprite over the turnedOff image while the state is on. An optional button
 * changes the state by turningRuleForButton and then raises onToggle with the result. Awake must
 * run before IsTurnedOn is used, because Start subscribes to the reactive state that Awake
 * creates.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using System;
using UniRx;

namespace Selririx.Moefan.Views.UI {
	/**
	 * ON/OFF時で画像を切り替えるボタン
	 * 
	 * Buttonアタッチ型とButtonを指定する型があります
	 */
	public class ImageTurnedButton : SelririxMonoBehaviour {
		public Image turnedOff;
		public Sprite turnedOn;
		public bool turnedOnAtFirst;

		public enum ImageTurningRule {
			AlwaysOn,
			AlwaysOff,
			Toggle,
			None,
		}
		// 押したボタンの挙動
		public ImageTurningRule turningRuleForButton = ImageTurningRule.None;

		public Button maybeButton;

		ReactiveProperty<bool> isTurnedOn;

		public event Action<bool> onToggle
		{
			add
			{
				onToggleHandler += value;
			}
			remove
			{
				onToggleHandler -= value;
			}
		}

		/// <summary>
		/// Starting with an empty delegate lets the handler be invoked without a null check.
		/// </summary>
		Action<bool>
			onToggleHandler = delegate {
		};

		void Awake () {
			this.isTurnedOn = new ReactiveProperty<bool> (turnedOnAtFirst);
		}

		void Start () {
			if (maybeButton != null) {
				maybeButton.OnClickAsObservable ().Subscribe (_ =>
					{
						switch (turningRuleForButton) {
						case ImageTurningRule.AlwaysOn:
							IsTurnedOn = true;
							break;
						case ImageTurningRule.AlwaysOff:
							IsTurnedOn = false;
							break;
						case ImageTurningRule.Toggle:
							IsTurnedOn = !IsTurnedOn;
							break;
						}
						// This is raised on every click, even under None, where the state is left
						// unchanged.
						onToggleHandler (IsTurnedOn);
					});
			}

			// ボタンの状態切り替え
			isTurnedOn.DistinctUntilChanged ().Subscribe (on =>
				{
					// A null overrideSprite lets the Image show its own sprite again.
					turnedOff.overrideSprite = !on ? null : turnedOn;
				});
		}

		public bool IsTurnedOn { get { return this.isTurnedOn.Value; } set { this.isTurnedOn.Value = value; } }

	}
}
