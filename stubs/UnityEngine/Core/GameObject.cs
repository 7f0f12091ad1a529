// Stand-in for Unity's UnityEngine.GameObject: not Unity; holds its components (a Transform first), its active flag and tag, and finds objects in the loaded scenes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool self = true;
		// asset: a prefab outside the scenes (no messages, not found); kept: DontDestroyOnLoad.
		internal bool asset, kept;
		// A placeholder used as a prefab answers GetComponent<T> by adding T (see Placeholders).
		internal bool prefabPlaceholder;
		internal HashSet<Type> fillPath;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool rect)
		{
			this.name = name;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			components.Add(tr);
			Engine.objects.Add(this);
		}

		public Transform transform => tr;

		public GameObject gameObject => this;

		/// <summary>
		/// Any string is accepted in this stub; Unity throws when a tag that is not defined is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// A tag that is not defined just gives false in this stub; Unity reports an error for it.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public bool activeSelf => self;

		public bool activeInHierarchy => self && (tr.parentTr is null ? !asset : tr.parentTr.go.activeInHierarchy);

		// activeInHierarchy, but a prefab outside the scenes counts as active (for searches on it).
		internal bool ActiveIgnoringAsset => self && (tr.parentTr is null || tr.parentTr.go.ActiveIgnoringAsset);

		public void SetActive(bool value)
		{
			Engine.SetActive(this, value);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType, null);
		}

		public T GetComponent<T>()
		{
			return GetComponent(typeof(T)) is T found ? found : default(T);
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(type.IsInstanceOfType) ?? Placeholders.AddOnDemand(this, type);
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var found = Subtree(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
			return found != null ? found : Placeholders.AddOnDemand(this, typeof(T)) is T added ? added : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Subtree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
		}

		internal IEnumerable<GameObject> Subtree(bool includeInactive)
		{
			if (includeInactive || ActiveIgnoringAsset) {
				yield return this;
				foreach (var child in tr.children.ToArray()) {
					foreach (var g in child.go.Subtree(includeInactive)) {
						yield return g;
					}
				}
			}
		}

		internal void SetKept(bool value)
		{
			kept = value;
			foreach (var child in tr.children) {
				child.go.SetKept(value);
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/')) {
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				var root = Engine.RootObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == parts[0]);
				var found = root is null ? null : parts.Length == 1 ? root.tr : root.tr.Find(parts[1]);
				return found is not null && found.go.activeInHierarchy ? found.go : null;
			}
			return Engine.AllObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub; Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.AllObjects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}
	}
}
