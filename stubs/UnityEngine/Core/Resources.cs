// Stand-in for Unity's UnityEngine.Resources and AssetBundle: not Unity; there are no asset files, so loads hand back blank assets (a GameObject is a prefab placeholder, see Placeholders, built from its view file where one ships; a TextAsset is Resources/<path>.json where one ships).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// The same path and type give the same asset, as in Unity.
		public static T Load<T>(string path) where T : Object
		{
			var key = typeof(T).FullName + ":" + path;
			if (!loaded.TryGetValue(key, out var asset) || asset == null) {
				var name = path.Substring(path.LastIndexOf('/') + 1);
				var text = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
				loaded[key] = asset = typeof(T) == typeof(GameObject) ? LoadView(path, name)
					: typeof(T) == typeof(TextAsset) && File.Exists(text) ? new TextAsset(File.ReadAllText(text)) { name = name } : Placeholders.Blank(typeof(T), name);
			}
			return asset as T;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true, progress = 1f };
		}

		// Objects and components, inactive ones and prefabs included.
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.objects.Where(g => !g.destroyed).SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
		}

		// A prefab that a job needs ships as a plain view file, Resources/<path>.json beside the game's assembly: the
		// objects the code finds by name, the components it looks up and the values set on them. Everything else stays a
		// blank placeholder.
		static Object LoadView(string path, string name)
		{
			var go = (GameObject)Placeholders.Blank(typeof(GameObject), name);
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (File.Exists(file)) {
				using (var doc = JsonDocument.Parse(File.ReadAllText(file))) {
					Build(go, doc.RootElement, null);
				}
			}
			return go;
		}

		// A node's "tag" is its GameObject's tag; "active": false leaves it inactive. Children first, so a field can point at
		// one: {"ref": "Child/Path"} is that object, or its component of the field's type; {"prefab": "path"} is the prefab
		// Load builds from that path (outside the scenes). Fields left null then get blank placeholders.
		static void Build(GameObject go, JsonElement node, Transform root)
		{
			if (node.TryGetProperty("tag", out var tag)) {
				go.tag = tag.GetString();
			}
			if (node.TryGetProperty("children", out var children)) {
				foreach (var c in children.EnumerateArray()) {
					var child = new GameObject(c.GetProperty("name").GetString(), go.tr is RectTransform) { prefabPlaceholder = true, fillPath = new HashSet<Type>() };
					child.tr.Link(go.tr, false);
					Build(child, c, root ?? go.tr);
				}
			}
			if (node.TryGetProperty("components", out var components)) {
				foreach (var c in components.EnumerateArray()) {
					var typeName = c.GetProperty("type").GetString();
					var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
					var component = Engine.AddComponent(go, type, null);
					if (c.TryGetProperty("fields", out var fields)) {
						foreach (var f in fields.EnumerateObject()) {
							// a field, or else a property an engine component keeps (e.g. Canvas.worldCamera)
							var field = type.GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
							var property = field == null ? type.GetProperty(f.Name) : null;
							var value = Value(f.Value, field?.FieldType ?? property.PropertyType, root ?? go.tr, go, f.Name);
							if (field != null) field.SetValue(component, value); else property.SetValue(component, value);
						}
					}
					Placeholders.Fill(component, go, new HashSet<Type> { type });
				}
			}
			if (node.TryGetProperty("active", out var active)) {
				go.SetActive(active.GetBoolean());
			}
		}

		// A number for a list or array of objects: that many blank placeholders, children named after the field; a JSON
		// array: its items; {"prefab": "path"}: the prefab asset at that Resources path (or its component of the field's type).
		static object Value(JsonElement v, Type type, Transform root, GameObject owner, string name)
		{
			if ((v.ValueKind == JsonValueKind.Number || v.ValueKind == JsonValueKind.Array) && (type.IsArray || type.IsGenericType)) {
				var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(e => Value(e, element, root, owner, name)).ToArray()
					: Enumerable.Range(0, v.GetInt32()).Select(i => {
					var child = new GameObject(name + i, owner.tr is RectTransform) { prefabPlaceholder = true, fillPath = new HashSet<Type>() };
					child.tr.Link(owner.tr, false);
					return element == typeof(GameObject) ? child : typeof(Component).IsAssignableFrom(element) ? child.GetComponent(element) : Placeholders.Blank(element, name + i);
				}).ToArray();
				var array = Array.CreateInstance(element, items.Length);
				Array.Copy(items, array, items.Length);
				return type.IsArray ? array : Activator.CreateInstance(type, array);
			}
			if (type == typeof(Mesh)) {
				// a mesh asset as the list of its vertices, [[x, y, z], ...]
				return new Mesh { vertices = v.EnumerateArray().Select(p => new Vector3(p[0].GetSingle(), p[1].GetSingle(), p[2].GetSingle())).ToArray() };
			}
			if (type == typeof(Rect)) {
				// a rectangle as [x, y, width, height]
				return new Rect(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle(), v[3].GetSingle());
			}
			if (v.ValueKind == JsonValueKind.Object) {
				var target = v.TryGetProperty("prefab", out var prefab) ? Load<GameObject>(prefab.GetString()) : root.Find(v.GetProperty("ref").GetString()).gameObject;
				return type == typeof(GameObject) ? target : (object)target.GetComponent(type);
			}
			return type.IsEnum ? Enum.Parse(type, v.GetString()) : v.ValueKind == JsonValueKind.String ? v.GetString()
				: Convert.ChangeType(v.ToString(), type, System.Globalization.CultureInfo.InvariantCulture);
		}

		// The view file of a scene's root object, Resources/Scenes/<scene>.json: an array of root nodes, each holding the
		// registered stage controller as its first component. A root with a node is built from it before it wakes.
		internal static bool BuildSceneRoot(string scene, Type type)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", "Scenes", scene + ".json");
			if (!File.Exists(file)) {
				return false;
			}
			using (var doc = JsonDocument.Parse(File.ReadAllText(file))) {
				foreach (var node in doc.RootElement.EnumerateArray()) {
					if (node.GetProperty("components")[0].GetProperty("type").GetString() == type.FullName) {
						var go = new GameObject(type.Name);
						go.SetActive(false);
						Build(go, node, null);
						go.SetActive(true);
						return true;
					}
				}
			}
			return false;
		}

		internal static void Clear()
		{
			loaded.Clear();
		}
	}

	public sealed class AssetBundle : Object
	{
		AssetBundle()
		{
		}

		// null when the file does not exist, as in Unity.
		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;
		}

		// A bundle's content can't be read without Unity: it holds one blank audio clip, the only kind the game keeps in
		// bundle files.
		public Object[] LoadAllAssets()
		{
			return new[] { Placeholders.Blank(typeof(AudioClip), name) };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			destroyed = true;
		}
	}
}
