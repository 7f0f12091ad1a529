/*
 * Shows the on label or the off label according to toggle.isOn, with exactly one of the two
 * visible after each OnChange call.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.ProtectSetting
{
	public class ProtectSettingToggleController : SelririxMonoBehaviour
	{
		public Toggle toggle;
		public Text offText;
		public Text onText;

		public ProtectSettingToggleController ()
		{
		}

		public void OnChange ()
		{
			if (toggle.isOn) {
				offText.gameObject.SetActive (false);
				onText.gameObject.SetActive (true);
			} else {
				offText.gameObject.SetActive (true);
				onText.gameObject.SetActive (false);
			}
		}
	}
}
