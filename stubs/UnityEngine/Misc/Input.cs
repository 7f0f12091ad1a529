// Stand-in for Unity's UnityEngine.Input and Touch: not Unity; the host feeds it (stand-in-only Set* methods and mousePosition setter); by default nothing is pressed. A press or release shows as Down/Up during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] touchList = new Touch[0];
		static readonly Dictionary<int, (bool held, int frame)> buttons = new Dictionary<int, (bool, int)>();
		static readonly Dictionary<KeyCode, (bool held, int frame)> keys = new Dictionary<KeyCode, (bool, int)>();

		public static Vector3 mousePosition { get; set; }

		public static int touchCount => touchList.Length;
		public static Touch[] touches => (Touch[])touchList.Clone();
		public static Touch GetTouch(int index) => touchList[index];

		/// <summary>
		/// Touches passed to SetTouches never show as mouse button 0 or move mousePosition in this
		/// stub, unlike Unity, which by default also reports a touch as the mouse.
		/// </summary>
		public static bool GetMouseButton(int button) => Held(buttons, button);
		public static bool GetMouseButtonDown(int button) => Changed(buttons, button, true);
		public static bool GetMouseButtonUp(int button) => Changed(buttons, button, false);
		public static bool GetKey(KeyCode key) => Held(keys, key);
		public static bool GetKeyDown(KeyCode key) => Changed(keys, key, true);
		public static bool GetKeyUp(KeyCode key) => Changed(keys, key, false);

		// Stand-in only: the host's touch, mouse and keys.
		public static void SetTouches(params Touch[] current) { touchList = current ?? new Touch[0]; }
		public static void SetMouseButton(int button, bool held) => Set(buttons, button, held);
		public static void SetKey(KeyCode key, bool held) => Set(keys, key, held);
		internal static void Reset() { touchList = new Touch[0]; buttons.Clear(); keys.Clear(); }

		static void Set<T>(Dictionary<T, (bool held, int frame)> d, T id, bool held)
		{
			if (Held(d, id) != held) d[id] = (held, Time.frameCount + 1);
		}

		static bool Held<T>(Dictionary<T, (bool held, int frame)> d, T id) => d.TryGetValue(id, out var s) && s.held;

		static bool Changed<T>(Dictionary<T, (bool held, int frame)> d, T id, bool held) => d.TryGetValue(id, out var s) && s.held == held && s.frame == Time.frameCount;
	}
}
