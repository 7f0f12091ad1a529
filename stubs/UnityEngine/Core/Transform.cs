// Stand-in for Unity's UnityEngine.Transform and RectTransform: not Unity; keeps parent and children and the local position, rotation and scale; world values are the parents' transforms applied in turn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTr;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition { get { return lp; } set { lp = value; } }

		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position {
			get { return parentTr is null ? lp : parentTr.TransformPoint(lp); }
			set { lp = parentTr is null ? value : parentTr.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTr is null ? lr : parentTr.rotation * lr; }
			set { lr = parentTr is null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}

		public Vector3 lossyScale => parentTr is null ? ls : Scale(parentTr.lossyScale, ls);

		public Transform parent {
			get { return parentTr; }
			set { SetParent(value); }
		}

		internal Transform Root => parentTr is null ? this : parentTr.Root;

		public int childCount => children.Count;

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub; Unity
		/// throws a UnityException for a child index out of bounds.
		/// </summary>
		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			bool was = go.activeInHierarchy;
			Link(parent, worldPositionStays);
			if (was != go.activeInHierarchy) {
				if (was) {
					Engine.Deactivated(go);
				} else {
					Engine.Activated(go);
				}
			}
		}

		internal void Link(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentTr)) {
				return;
			}
			for (var t = parent; t is not null; t = t.parentTr) {
				if (ReferenceEquals(t, this)) {
					Debug.LogError("Cannot make " + name + " a child of its own child " + parent.name);
					return;
				}
			}
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentTr?.children.Remove(this);
			parentTr = parent;
			if (parent is not null) {
				parent.children.Add(this);
				go.SetKept(parent.go.kept);
			}
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				ls = parent is null ? ws : Unscale(ws, parent.lossyScale);
			}
		}

		internal void CopyPose(Transform source)
		{
			lp = source.lp;
			lr = source.lr;
			ls = source.ls;
			if (this is RectTransform r && source is RectTransform s) {
				r.size = s.size;
				r.aMin = s.aMin;
				r.aMax = s.aMax;
				r.pv = s.pv;
			}
		}

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t is null) {
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public int GetSiblingIndex()
		{
			return parentTr is null ? Engine.RootObjects.ToList().IndexOf(go) : parentTr.children.IndexOf(this);
		}

		/// <summary>
		/// A root object keeps its place in this stub. Unity moves it among the scene's root
		/// objects. SetAsLastSibling below is the same.
		/// </summary>
		public void SetAsFirstSibling()
		{
			if (parentTr is not null) {
				parentTr.children.Remove(this);
				parentTr.children.Insert(0, this);
			}
		}

		public void SetAsLastSibling()
		{
			if (parentTr is not null) {
				parentTr.children.Remove(this);
				parentTr.children.Add(this);
			}
		}

		public void Rotate(Vector3 eulerAngles)
		{
			lr = lr * Quaternion.Euler(eulerAngles);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			var p = lr * Scale(ls, point) + lp;
			return parentTr is null ? p : parentTr.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var p = parentTr is null ? point : parentTr.InverseTransformPoint(point);
			return Unscale(Quaternion.Inverse(lr) * (p - lp), ls);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Unscale(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);
		}
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 size, aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), pv = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get { return size; } set { size = value; } }

		public Vector2 anchorMin { get { return aMin; } set { aMin = value; } }

		public Vector2 anchorMax { get { return aMax; } set { aMax = value; } }

		public Vector2 pivot { get { return pv; } set { pv = value; } }

		/// <summary>
		/// Only the local x and y are kept in this stub. In Unity, anchoredPosition is the pivot's
		/// offset from the anchors' reference point, so it equals the local position only when that
		/// point lies at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition {
			get { return new Vector2(lp.x, lp.y); }
			set { lp = new Vector3(value.x, value.y, lp.z); }
		}

		static bool InCanvas(Transform t) => t is not null && (t.go.components.OfType<Canvas>().Any() || InCanvas(t.parentTr));

		// The size is sizeDelta plus the anchors' share of the parent's rect, as in Unity; a root canvas (no canvas above it)
		// not in world space is sized to the screen, as Unity drives it.
		public Rect rect {
			get {
				float w = size.x, h = size.y;
				if (go.components.OfType<Canvas>().Any(c => c.renderMode != RenderMode.WorldSpace)
					&& !InCanvas(parentTr)) {
					w = Screen.width;
					h = Screen.height;
				} else if (parentTr is RectTransform p) {
					var pr = p.rect;
					w += pr.width * (aMax.x - aMin.x);
					h += pr.height * (aMax.y - aMin.y);
				}
				return new Rect(-pv.x * w, -pv.y * h, w, h);
			}
		}
	}
}
