// Stand-in for Unity's UnityEngine.Camera: not Unity; an orthographic camera over the whole screen that maps screen, viewport and world points; Camera.main is the first enabled camera tagged "MainCamera", made on demand when there is none.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();

		public Camera() { lock (all) all.Add(this); }

		public static Camera main {
			get {
				lock (all) {
					all.RemoveAll(c => c == null);
					foreach (var c in all) {
						if (c != null && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
					}
				}
				var go = new GameObject("Main Camera") { tag = "MainCamera" };
				return go.AddComponent<Camera>();
			}
		}

		// Nothing renders, so the camera "rendering now" is the main one.
		public static Camera current => main;

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5;
		public float depth { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)Screen.width / Screen.height;

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var local = new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1) / 2, (local.y / orthographicSize + 1) / 2, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
		public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * Vector3.forward);
	}
}
