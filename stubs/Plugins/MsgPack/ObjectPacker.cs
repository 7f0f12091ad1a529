// Stand-in for msgpack-unity's MsgPack.ObjectPacker: not msgpack-unity; an object is a map keyed by the names of its public fields
// and read-write properties of concrete types (lists and arrays are arrays, enums their numbers, unknown keys ignored on reading), written and read by
// MessagePack-CSharp. The server stand-in's maps (contractless, keyed by member name) read the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MessagePack;

namespace MsgPack
{
	/// <summary>
	/// Pack turns an object into a tree of primitives, dictionaries and object arrays with ToTree,
	/// and MessagePack-CSharp writes that tree. Unpack reads such a tree back and rebuilds the
	/// requested type with FromTree, setting only the members that Members lists and that have a
	/// matching key.
	/// </summary>
	public class ObjectPacker
	{
		public byte[] Pack(object o) => MessagePackSerializer.Serialize<object>(ToTree(o), MessagePackSerializerOptions.Standard);

		public T Unpack<T>(byte[] buf) => (T)FromTree(typeof(T), MessagePackSerializer.Deserialize<object>(buf, MessagePackSerializerOptions.Standard));

		static IEnumerable<(string Name, Type Type, Func<object, object> Get, Action<object, object> Set)> Members(Type type) =>
			type.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => (f.Name, f.FieldType, (Func<object, object>)f.GetValue, (Action<object, object>)f.SetValue))
				.Concat(type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod() != null && !p.PropertyType.IsAbstract)
					.Select(p => (p.Name, p.PropertyType, (Func<object, object>)p.GetValue, (Action<object, object>)p.SetValue)));

		static object ToTree(object o)
		{
			if (o == null || o is string || o is DateTime || o.GetType().IsPrimitive || o is decimal) {
				return o;
			}
			if (o is Enum) {
				return Convert.ToInt64(o);
			}
			if (o is IDictionary d) {
				var map = new Dictionary<object, object>();
				foreach (DictionaryEntry e in d) {
					map[ToTree(e.Key)] = ToTree(e.Value);
				}
				return map;
			}
			if (o is IEnumerable list) {
				return list.Cast<object>().Select(ToTree).ToArray();
			}
			return Members(o.GetType()).ToDictionary(f => (object)f.Name, f => ToTree(f.Get(o)));
		}

		static object FromTree(Type type, object v)
		{
			if (v == null) {
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			var nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null) {
				return FromTree(nullable, v);
			}
			if (type == typeof(object) || type.IsInstanceOfType(v) && !(v is IDictionary || v is object[])) {
				return v;
			}
			if (type.IsEnum) {
				return v is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, v);
			}
			if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime)) {
				return Convert.ChangeType(v, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (type.IsArray) {
				var items = ((object[])v).Select(x => FromTree(type.GetElementType(), x)).ToArray();
				var array = Array.CreateInstance(type.GetElementType(), items.Length);
				Array.Copy(items, array, items.Length);
				return array;
			}
			if (typeof(IDictionary).IsAssignableFrom(type)) {
				var args = type.GetGenericArguments();
				var d = (IDictionary)Activator.CreateInstance(type);
				foreach (var e in (IDictionary<object, object>)v) {
					d[FromTree(args[0], e.Key)] = FromTree(args[1], e.Value);
				}
				return d;
			}
			if (typeof(IList).IsAssignableFrom(type)) {
				var l = (IList)Activator.CreateInstance(type);
				foreach (var x in (object[])v) {
					l.Add(FromTree(type.GetGenericArguments()[0], x));
				}
				return l;
			}
			var o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			var map = (IDictionary<object, object>)v;
			foreach (var f in Members(type)) {
				if (map.TryGetValue(f.Name, out var value)) {
					f.Set(o, FromTree(f.Type, value));
				}
			}
			return o;
		}
	}
}
