// Stand-in for Unity's immediate-mode GUI (GUI, Event): not Unity; nothing is drawn, controls hand back their input unchanged, Event.current is set by the caller (default a Repaint event).
namespace UnityEngine
{
	public class Event
	{
		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
		public static Event current { get; set; } = new Event { type = EventType.Repaint };
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) => false;
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static void EndScrollView() { }
	}
}
