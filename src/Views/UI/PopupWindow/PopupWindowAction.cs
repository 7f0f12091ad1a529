/*
 * Pairs an action type with a handler, which is given the popup view and a content GameObject when
 * the action is pushed.
 */
using System;
using Selririx.Moefan.Views;
using UnityEngine;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// Popupウィンドウのアクションです
	/// </summary>
	public class PopupWindowAction {
		public PopupWindowAction(PopupWindowActionType type, Action<PopupWindowView, GameObject> onPush) {
			this.Type = type;
			this.OnPush = onPush;
		}
		public PopupWindowActionType Type { get; private set; }
		public Action<PopupWindowView, GameObject> OnPush { get; private set; }
		/// <summary>
		/// The handler dismisses the popup and ignores the content child.
		/// </summary>
		public static PopupWindowAction OKDismiss() {
			return new PopupWindowAction(PopupWindowActionType.OK, (popupWindowView, contentChild) => {
					popupWindowView.Dismiss();
				});
		}
	}
}
