/*
 * Drops a click when more than one touch is active, so multi-touch does not fire the button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI {
	/**
	 * マルチタッチの暴発防止用。Buttonが押された際に２回以上touchcountがあるなら反応しない
	 */
	public class SingleButton : Button {

		public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if(Input.touchCount > 1) return;
			base.OnPointerClick(eventData);
		}
	}
}
