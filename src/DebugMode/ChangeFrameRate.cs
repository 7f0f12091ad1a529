/*
 * Sets the app's target frame rate to 15, 30 or 60 through parameterless public methods that each
 * pass a fixed value to `Application.targetFrameRate`.
 */
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using UnityEngine;

namespace Selririx.Moefan.DebugMode
{
	public class ChangeFrameRate : SelririxMonoBehaviour
	{
		public void SetFPS15() {
			SetFPS(15);
		}

		public void SetFPS30() {
			SetFPS(30);
		}
		public void SetFPS60() {
			SetFPS(60);
		}
		
		private void SetFPS(int fps) {
			Application.targetFrameRate = fps;
		}
	}
}
