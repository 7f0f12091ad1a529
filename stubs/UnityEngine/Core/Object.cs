// Stand-in for Unity's UnityEngine.Object: not Unity; keeps names, answers Unity's fake null for destroyed objects, and does Instantiate (a deep copy of the hierarchy by reflection), Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		static readonly MethodInfo ShallowCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();
		int instanceId = Interlocked.Increment(ref lastId);
		string objectName = "";
		bool destroyedFlag;
		// Engine.Reset ends every object made before it, those a game thread makes while it runs included.
		readonly int generation = Engine.generation;

		internal bool destroyed {
			get => destroyedFlag || generation != Engine.generation;
			set => destroyedFlag = value;
		}

		public Object()
		{
		}

		public string name {
			get { return this is Component c && c.go is not null ? c.go.name : objectName; }
			set {
				if (this is Component c && c.go is not null) {
					c.go.name = value;
				} else {
					objectName = value;
				}
			}
		}

		public HideFlags hideFlags { get; set; }

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o is not null && !o.destroyed;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, null, t => { t.position = position; t.rotation = rotation; });
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Clone(original, parent, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj is not null) {
				Engine.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.go;
			if (go is not null) {
				go.tr.Root.go.SetKept(true);
			}
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		// A GameObject (or a component's GameObject) is copied with its children; fields of the copied components that
		// point into the hierarchy point at the copies, others are shared. Any other Object is copied shallowly.
		static Object Clone(Object original, Transform parent, Action<Transform> pose)
		{
			if (original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var source = original as GameObject ?? (original as Component)?.go;
			if (source is null) {
				// A shallow copy shares every reference field with the original. For example, a
				// Material copied this way shares its property dictionaries, so setting a colour
				// on the copy changes the original as well. Unity's copy of an asset is
				// independent.
				var copy = (Object)original.MemberwiseClone();
				copy.instanceId = Interlocked.Increment(ref lastId);
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CopyTree(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var pair in pairs) {
				foreach (var f in CopiedFields(pair.Key.GetType())) {
					f.SetValue(pair.Value, DeepCopy(f.GetValue(pair.Key), map));
				}
			}
			if (parent is null) {
				root.tr.position = source.tr.position;
				root.tr.rotation = source.tr.rotation;
			} else {
				root.tr.Link(parent, false);
			}
			pose?.Invoke(root.tr);
			if (root.activeInHierarchy) {
				Engine.Activated(root);
			}
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(source.name, source.tr is RectTransform);
			go.tr.CopyPose(source.tr);
			go.tag = source.tag;
			go.self = source.self;
			go.hideFlags = source.hideFlags;
			go.prefabPlaceholder = source.prefabPlaceholder;
			go.fillPath = source.fillPath;
			map[source] = go;
			map[source.tr] = go.tr;
			foreach (var c in source.components) {
				if (c is Transform) {
					continue;
				}
				var copy = Engine.Attach(go, c.GetType());
				if (c is Behaviour b) {
					((Behaviour)copy).enabledField = b.enabledField;
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in source.tr.children) {
				CopyTree(child.go, map, pairs).tr.Link(go.tr, false);
			}
			return go;
		}

		// Unity copies the serialized fields of game scripts; the engine's own components (part of this assembly) keep all
		// their state.
		static FieldInfo[] CopiedFields(Type type)
		{
			if (!copiedFields.TryGetValue(type, out var fields)) {
				var list = new List<FieldInfo>();
				for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
					list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(f => !f.IsInitOnly && (t.Assembly == typeof(Object).Assembly || Placeholders.IsSerialized(f))));
				}
				copiedFields[type] = fields = list.ToArray();
			}
			return fields;
		}

		static object DeepCopy(object value, Dictionary<object, object> map)
		{
			if (value is null || value is Object || value is string || value is Delegate || value.GetType().IsValueType) {
				return value is Object && map.TryGetValue(value, out var inside) ? inside : value;
			}
			if (map.TryGetValue(value, out var done)) {
				return done;
			}
			if (value is YieldInstruction) {
				return null;
			}
			var type = value.GetType();
			if (value is Array array) {
				var copy = (Array)array.Clone();
				map[value] = copy;
				if (!type.GetElementType().IsValueType) {
					for (int i = 0; i < array.Length; i++) {
						copy.SetValue(DeepCopy(array.GetValue(i), map), i);
					}
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (var item in (IList)value) {
					list.Add(DeepCopy(item, map));
				}
				return list;
			}
			if (type.Assembly != typeof(Object).Assembly && !(Placeholders.IsSerializable(type) && type.Namespace?.StartsWith("System") != true)) {
				return value;
			}
			var clone = ShallowCopy.Invoke(value, null);
			map[value] = clone;
			for (var t = type; t != typeof(object); t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (!f.FieldType.IsValueType) {
						f.SetValue(clone, DeepCopy(f.GetValue(value), map));
					}
				}
			}
			return clone;
		}
	}
}
