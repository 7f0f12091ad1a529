/*
 * Shows one serial-code campaign as a title, an expiry line, and an input field whose submit
 * button passes this cell to OnSubmit.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.SerialCode
{
	public class SerialCodeCellController : Selririx.Framework.SelririxMonoBehaviour
	{
		public UnityEngine.UI.Text titleText;
		public UnityEngine.UI.Text expiryText;
		public UnityEngine.UI.InputField inputField;
		public UnityEngine.UI.Button submitButton;

		public string InputText {
			get {
				return inputField.text;
			}
			private set {
				inputField.text = value;
			}
		}

		public Action<SerialCodeCellController> OnSubmit {
			get;
			set;
		}

		public void Initialize (string title)
		{
			Initialize (title, new None<DateTime>());
		}

		public void Initialize (string title, DateTime closeTime)
		{
			Initialize (title, new Some<DateTime>(closeTime));
		}

		/// <summary>
		/// With no close time, or a close time in year 2100 or later, the no-limit text is shown.
		/// Otherwise the close time minus one minute is shown, so a close at 00:00 on the first of
		/// a month reads as 23:59 on the last day of the previous month.
		/// </summary>
		void Initialize (string title, Option<DateTime> closeTime)
		{
			titleText.text = title;
			if (!closeTime.IsDefined()) {
				expiryText.text = "期限：無期限";
			} else {
				var closeTimeValue = closeTime.GetOrException(null);
				if (closeTimeValue.Year >= 2100) {
					expiryText.text = "期限：無期限";
				} else {
					var value = closeTimeValue.AddMinutes (-1);
					expiryText.text = string.Format ("期限：{0}年{1}月{2}日{3}時{4}分まで",
						value.Year, value.Month, value.Day, value.Hour, value.Minute);
				}
			}
			// OnSubmit is read at click time, so it can be assigned after Initialize; a null
			// handler makes the click do nothing.
			submitButton.onClick.AddListener (delegate {
				if (OnSubmit != null) {
					OnSubmit (this);
				}
			});
		}

		public void ResetInputText ()
		{
			InputText = string.Empty;
		}
	}
}
