// Stand-in for Unity's UnityEngine.Canvas and RectTransformUtility: not Unity; a canvas keeps its render settings (its pixel rect is the screen or its camera's); screen points map onto rects through the canvas camera (none: screen space is world space).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public float planeDistance { get; set; } = 100;
		public int renderOrder => 0;
		public Rect pixelRect => renderMode != RenderMode.ScreenSpaceOverlay && worldCamera != null ? worldCamera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			var world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
	}
}
