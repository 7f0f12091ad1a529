// Rewritten from its callers: keeps an object that is not part of a canvas (a character mesh, an effect) at a position
// given in the canvas's own units.
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views.UI {
	public class CanvasRelativePositioner : SelririxMonoBehaviour {
		public Canvas canvas;
		// canvas中心からの位置 (canvas座標)
		public Vector2 relativePosition;

		void LateUpdate () {
			Apply ();
		}

		/// <summary>
		/// World x and y follow the canvas point; z is kept.
		/// </summary>
		public void Apply () {
			if (canvas == null) return;
			var p = canvas.transform.TransformPoint (relativePosition);
			transform.position = new Vector3 (p.x, p.y, transform.position.z);
		}
	}
}
