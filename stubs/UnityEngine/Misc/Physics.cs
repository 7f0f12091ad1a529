// Stand-in for Unity's physics types (Collider, Ray, RaycastHit, RaycastHit2D, LayerMask, Physics, Physics2D): not Unity; there is no physics world, so casts hit nothing and no trigger fires.
namespace UnityEngine
{
	public class Collider : Component { }

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public float fraction { get; set; }
		public float distance { get; set; }
	}

	public struct LayerMask
	{
		public int value { get; set; }
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => new RaycastHit[0];
	}

	public static class Physics2D
	{
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask) => new RaycastHit2D[0];
	}
}
