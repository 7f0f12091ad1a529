// Stand-in for Unity's UI layout and effect components (LayoutGroup family, CanvasScaler, Shadow, Outline): not Unity; they keep their settings, nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor childAlignment { get; set; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}

	public class Shadow : UIBehaviour { }

	public class Outline : Shadow { }
}
