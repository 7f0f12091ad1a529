// Stand-in for Unity's UnityEngine.UI.Graphic, MaskableGraphic, GraphicRegistry and UnityEngine.CanvasRenderer: not Unity; a graphic keeps its colour and material, cross-fades set its CanvasRenderer's colour/alpha at once, and its depth is its draw order under its canvas (-1 when not drawn); nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		Color color = Color.white;

		public void SetColor(Color c) => color = c;
		public Color GetColor() => color;
		public void SetAlpha(float alpha) => color.a = alpha;
		public float GetAlpha() => color.a;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultMaterial;
		Material materialField;

		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas {
			get {
				for (var t = transform; t != null; t = t.parent) {
					var c = t.gameObject.GetComponents<Canvas>().FirstOrDefault(x => x.isActiveAndEnabled);
					if (c != null) return c;
				}
				return null;
			}
		}

		public Material material {
			get { return materialField != null ? materialField : defaultMaterial != null ? defaultMaterial : defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }; }
			set { materialField = value; }
		}

		public CanvasRenderer canvasRenderer {
			get { var r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
		}

		public int depth {
			get {
				var c = canvas;
				return c == null || !IsActive() ? -1 : GraphicRegistry.GetGraphicsForCanvas(c).IndexOf(this);
			}
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);

		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			var r = canvasRenderer;
			r.SetColor(new Color(targetColor.r, targetColor.g, targetColor.b, useAlpha ? targetColor.a : r.GetAlpha()));
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
	}

	public abstract class MaskableGraphic : Graphic { }

	public static class GraphicRegistry
	{
		// The active graphics whose nearest canvas is this one, in draw order (depth first).
		public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas) =>
			canvas.GetComponentsInChildren<Graphic>().Where(g => g.isActiveAndEnabled && g.canvas == canvas).ToList();
	}
}
