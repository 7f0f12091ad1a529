// Stand-in for Unity's Renderer, SpriteRenderer, MeshRenderer and MeshFilter: not Unity; they keep their material, sprite, mesh and sorting; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return shared; } set { shared = value; } }

		// As in Unity, the first read makes this renderer its own copy of the shared material.
		public Material material {
			get {
				if (shared == null || shared.owner != this) {
					shared = shared == null ? new Material(Shader.Find("Standard")) { name = "Default-Material" } : new Material(shared);
					shared.name += " (Instance)";
					shared.owner = this;
				}
				return shared;
			}
			set {
				shared = value;
				if (value != null) value.owner = this;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		Mesh meshField;

		public Mesh sharedMesh { get { return meshField; } set { meshField = value; } }
		public Mesh mesh { get { return meshField != null ? meshField : meshField = new Mesh(); } set { meshField = value; } }
	}
}
