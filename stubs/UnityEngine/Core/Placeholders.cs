// Stand-in for the content of Unity's scene and prefab files (none exist): fills the null fields Unity would serialize with blank placeholders, and lets a placeholder prefab answer GetComponent<T> by adding T.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldsOf = new Dictionary<Type, FieldInfo[]>();

#pragma warning disable SYSLIB0050 // Unity's rules: the [Serializable] and [NonSerialized] marks
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		internal static bool IsSerializable(Type type)
		{
			return type.IsSerializable;
		}
#pragma warning restore SYSLIB0050

		// The serialized fields declared by the game's classes (the engine's own components set up theirs themselves).
		static FieldInfo[] Fields(Type type)
		{
			if (!fieldsOf.TryGetValue(type, out var fields)) {
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType) {
					list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(IsSerialized));
				}
				fieldsOf[type] = fields = list.ToArray();
			}
			return fields;
		}

		// path: the types already placed along this chain of fields; a type is not placed twice on one chain.
		internal static void Fill(object target, GameObject owner, HashSet<Type> path)
		{
			foreach (var f in Fields(target.GetType())) {
				if (f.GetValue(target) is null) {
					var value = Make(f.FieldType, f.Name, owner, path);
					if (value != null) {
						f.SetValue(target, value);
					}
				}
			}
		}

		// GameObject: a child of the owner named after the field, or, for a field named like a prefab, a prefab outside the
		// scenes; component: a child carrying it, filled in turn (both placeholders answer GetComponent<T> by adding T); other assets: blank; arrays and lists: empty;
		// [Serializable] classes: new, filled in turn; strings: "".
		static object Make(Type type, string name, GameObject owner, HashSet<Type> path)
		{
			if (type == typeof(string)) {
				return "";
			}
			if (type == typeof(GameObject)) {
				var go = NewObject(name, owner, name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0);
				go.prefabPlaceholder = true;
				go.fillPath = path;
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type)) {
				if (type.IsAbstract || path.Contains(type)) {
					return null;
				}
				var holder = NewObject(name, owner, false);
				holder.prefabPlaceholder = true;
				holder.fillPath = path;
				return type == typeof(Transform) ? holder.tr : Engine.AddComponent(holder, type, new HashSet<Type>(path) { type });
			}
			if (typeof(Object).IsAssignableFrom(type)) {
				return Blank(type, name);
			}
			if (type.IsArray) {
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return Activator.CreateInstance(type);
			}
			if (type.IsClass && !type.IsAbstract && (type.Assembly == typeof(Object).Assembly || IsSerializable(type) && type.Namespace?.StartsWith("System") != true)
				&& !path.Contains(type) && type.GetConstructor(Type.EmptyTypes) != null) {
				var value = Activator.CreateInstance(type);
				Fill(value, owner, new HashSet<Type>(path) { type });
				return value;
			}
			return null;
		}

		static GameObject NewObject(string name, GameObject owner, bool asset)
		{
			var go = new GameObject(name, owner.tr is RectTransform);
			if (asset) {
				go.asset = true;
			} else {
				go.tr.Link(owner.tr, false);
			}
			return go;
		}

		// A blank asset of the type: a GameObject is a prefab placeholder, a component one carried by such a prefab.
		internal static Object Blank(Type type, string name)
		{
			if (type == typeof(GameObject)) {
				return new GameObject(name) { asset = true, prefabPlaceholder = true, fillPath = new HashSet<Type>() };
			}
			if (typeof(Component).IsAssignableFrom(type)) {
				return ((GameObject)Blank(typeof(GameObject), name)).GetComponent(type);
			}
			if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) {
				return null;
			}
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		internal static Component AddOnDemand(GameObject go, Type type)
		{
			if (!go.prefabPlaceholder || go.destroyed || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) {
				return null;
			}
			return Engine.AddComponent(go, type, new HashSet<Type>(go.fillPath ?? new HashSet<Type>()) { type });
		}
	}
}
