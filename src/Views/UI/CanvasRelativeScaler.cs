// Rewritten from its callers: scales an object that is not part of a canvas so that relativePixcel pixels of it cover
// RelativeScale times as many canvas units.
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views.UI {
	public class CanvasRelativeScaler : SelririxMonoBehaviour {
		public Canvas canvas;
		// 対象の大きさ (pixel)
		public Vector2 relativePixcel = Vector2.one;
		[SerializeField]
		Vector3 relativeScale = Vector3.one;

		public Vector3 RelativeScale {
			get { return relativeScale; }
			set { relativeScale = value; Apply (); }
		}

		void LateUpdate () {
			Apply ();
		}

		/// <summary>
		/// z takes RelativeScale.z as it is.
		/// </summary>
		public void Apply () {
			if (canvas == null) return;
			var s = canvas.transform.lossyScale;
			transform.localScale = new Vector3 (s.x * relativePixcel.x * relativeScale.x, s.y * relativePixcel.y * relativeScale.y, relativeScale.z);
		}
	}
}
