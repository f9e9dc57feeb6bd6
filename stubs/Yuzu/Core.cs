// Stand-in for the Yuzu serialization library: options, errors and the object <-> tree mapping that JSON and binary share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Yuzu.Json;
using Yuzu.Metadata;

namespace Yuzu
{
	public partial class YuzuException : Exception
	{
		public YuzuException(string message) : base(message) { }
	}

	/// <summary>
	/// Only alias tagging exists here; real Yuzu's TagMode also offers Names and Ids, which choose
	/// other keys for members.
	/// </summary>
	public enum TagMode { Aliases }

	public partial class CommonOptions
	{
		public TagMode TagMode = TagMode.Aliases;
		/// <summary>Allows writing objects that have no members.</summary>
		public bool AllowEmptyTypes;
		/// <summary>An optional empty collection is left out when the type's default is empty too.</summary>
		public bool CheckForEmptyCollections;
		/// <summary>Fields the type doesn't know are skipped on reading instead of failing.</summary>
		public bool AllowUnknownFields;
	}

	/// <summary>A number kept in its invariant text form, so any numeric type reads it back exactly.</summary>
	internal sealed partial class Num
	{
		public readonly string Raw;
		public Num(string raw) { Raw = raw; }
	}

	public abstract partial class AbstractSerializer
	{
		public CommonOptions Options = new CommonOptions();
		internal virtual bool EnumAsString => false;
		internal virtual JsonSaveClass SaveClass => JsonSaveClass.None;
		public abstract void ToStream(object obj, Stream stream);

		/// <summary>The tree: null, bool, string, Num, List&lt;object&gt; and Dictionary&lt;string, object&gt;.</summary>
		internal object ToTree(object obj) => new TreeWriter(this).Write(obj, obj?.GetType() ?? typeof(object), true);
	}

	public abstract partial class AbstractDeserializer
	{
		public CommonOptions Options = new CommonOptions();
		internal abstract object ReadTree(Stream stream);

		public T FromStream<T>(Stream stream) => (T)new TreeReader(Options).Read(ReadTree(stream), typeof(T), null);
		public object FromStream(object obj, Stream stream) => new TreeReader(Options).Read(ReadTree(stream), obj.GetType(), obj);
	}

	internal sealed partial class TreeWriter
	{
		private readonly AbstractSerializer s;
		public TreeWriter(AbstractSerializer s) { this.s = s; }

		public object Write(object value, Type declared, bool root)
		{
			if (value == null) {
				return null;
			}
			var type = value.GetType();
			var simple = Simple.ToTree(value, s.EnumAsString);
			if (simple != null) {
				return simple;
			}
			var meta = Meta.Get(type, s.Options);
			if (meta.Items.Count == 0 && value is IDictionary dict) {
				var valueType = Simple.DictionaryTypes(type)?[1] ?? typeof(object);
				var o = new Dictionary<string, object>();
				foreach (DictionaryEntry kv in dict) {
					o[Simple.KeyToString(kv.Key)] = Write(kv.Value, valueType, false);
				}
				return o;
			}
			if (meta.Items.Count == 0 && value is IEnumerable list) {
				var itemType = Simple.ElementType(type);
				return list.Cast<object>().Select(i => Write(i, itemType, false)).ToList();
			}
			if (meta.Items.Count == 0 && !s.Options.AllowEmptyTypes) {
				throw new YuzuException("No serializable members in " + type);
			}
			meta.Invoke(meta.BeforeSerialization, value);
			var result = new Dictionary<string, object>();
			var save = s.SaveClass;
			if (root && (save & JsonSaveClass.Root) != 0 || type != declared && (save & JsonSaveClass.Unknown) != 0) {
				result[Meta.ClassTag] = type.FullName + ", " + type.Assembly.GetName().Name;
			}
			foreach (var item in meta.Items) {
				if (item.SerializeIf != null && !item.SerializeIf(value)) {
					continue;
				}
				var v = item.GetValue(value);
				if (item.IsOptional && meta.IsDefault(item, v, s.Options)) {
					continue;
				}
				result[item.Alias] = Write(v, item.Type, false);
			}
			meta.Invoke(meta.AfterSerialization, value);
			return result;
		}
	}

	internal sealed partial class TreeReader
	{
		private readonly CommonOptions options;
		public TreeReader(CommonOptions options) { this.options = options; }

		public object Read(object node, Type type, object existing)
		{
			var under = Nullable.GetUnderlyingType(type);
			if (under != null) {
				return node == null ? null : Read(node, under, null);
			}
			if (type == typeof(object) && !(node is Dictionary<string, object> d && d.ContainsKey(Meta.ClassTag))) {
				return Plain(node);
			}
			if (node == null) {
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (Simple.TryFromTree(node, type, out var simple)) {
				return simple;
			}
			if (node is List<object> list) {
				return ReadList(list, type, existing);
			}
			if (node is Dictionary<string, object> dict) {
				var types = Simple.DictionaryTypes(type);
				if (types != null && Meta.Get(type, options).Items.Count == 0) {
					return ReadDictionary(dict, type, types, existing);
				}
				return ReadObject(dict, type, existing);
			}
			throw new YuzuException($"Can't read {Describe(node)} as {type}");
		}

		private static string Describe(object node) => node is Num n ? "number " + n.Raw : node is string s ? "string \"" + s + "\"" : node.ToString();

		private object ReadObject(Dictionary<string, object> dict, Type type, object existing)
		{
			if (dict.TryGetValue(Meta.ClassTag, out var tag) && tag is string className) {
				var named = Meta.FindType(className);
				if (named != null && type.IsAssignableFrom(named)) {
					type = named;
				}
			}
			var obj = existing != null && existing.GetType() == type ? existing : Create(type);
			var meta = Meta.Get(type, options);
			if (!options.AllowUnknownFields) {
				var unknown = dict.Keys.FirstOrDefault(k => k != Meta.ClassTag && meta.Items.All(i => i.Alias != k));
				if (unknown != null) {
					throw new YuzuException($"Unknown field '{unknown}' for {type}");
				}
			}
			foreach (var item in meta.Items) {
				if (dict.TryGetValue(item.Alias, out var v)) {
					if (item.SetValue != null) {
						item.SetValue(obj, Read(v, item.Type, null));
					} else {
						// A member without a setter is filled in place.
						var current = item.GetValue(obj);
						if (current != null) {
							Read(v, current.GetType(), current);
						}
					}
				} else if (!item.IsOptional) {
					throw new YuzuException($"Required member '{item.Alias}' missing for {type}");
				}
			}
			meta.Invoke(meta.AfterDeserialization, obj);
			return obj;
		}

		private object ReadList(List<object> list, Type type, object existing)
		{
			var itemType = Simple.ElementType(type);
			if (type.IsArray) {
				var array = Array.CreateInstance(itemType, list.Count);
				for (var i = 0; i < list.Count; i++) {
					array.SetValue(Read(list[i], itemType, null), i);
				}
				return array;
			}
			var collection = existing ?? Create(type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type);
			if (collection is IList il && !il.IsFixedSize) {
				il.Clear();
				foreach (var node in list) {
					il.Add(Read(node, itemType, null));
				}
				return collection;
			}
			var iface = typeof(ICollection<>).MakeGenericType(itemType);
			if (!iface.IsInstanceOfType(collection)) {
				throw new YuzuException($"Can't read a list as {type}");
			}
			iface.GetMethod("Clear").Invoke(collection, null);
			var add = iface.GetMethod("Add");
			foreach (var node in list) {
				add.Invoke(collection, new[] { Read(node, itemType, null) });
			}
			return collection;
		}

		private object ReadDictionary(Dictionary<string, object> dict, Type type, Type[] types, object existing)
		{
			var result = (IDictionary)(existing ?? Create(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(types) : type));
			result.Clear();
			foreach (var kv in dict) {
				result[Simple.KeyFromString(kv.Key, types[0])] = Read(kv.Value, types[1], null);
			}
			return result;
		}

		/// <summary>An untyped value: objects become dictionaries, arrays lists, numbers long or double.</summary>
		private object Plain(object node)
		{
			switch (node) {
				case Num n:
					return long.TryParse(n.Raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : (object)double.Parse(n.Raw, CultureInfo.InvariantCulture);
				case List<object> list:
					return list.Select(Plain).ToList();
				case Dictionary<string, object> dict:
					if (dict.ContainsKey(Meta.ClassTag)) {
						return ReadObject(dict, typeof(object), null);
					}
					return dict.ToDictionary(kv => kv.Key, kv => Plain(kv.Value));
				default:
					return node;
			}
		}

		internal static object Create(Type type)
		{
			if (type.IsValueType) {
				return Activator.CreateInstance(type);
			}
			if (type.IsAbstract || type.IsInterface) {
				throw new YuzuException("Can't create an instance of " + type);
			}
			return type.GetConstructor(Meta.AnyInstance, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
		}
	}

	/// <summary>Values written as one JSON scalar, and the shapes of collections.</summary>
	internal static partial class Simple
	{
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static object ToTree(object value, bool enumAsString)
		{
			switch (value) {
				case string s: return s;
				case bool b: return b;
				case char c: return c.ToString();
				case Enum e:
					return enumAsString ? e.ToString() : new Num(((IFormattable)Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()))).ToString(null, Inv));
				case DateTime d: return d.ToString("O", Inv);
				case DateTimeOffset d: return d.ToString("O", Inv);
				case TimeSpan t: return t.ToString("c", Inv);
				case Guid g: return g.ToString();
				case double d when double.IsNaN(d) || double.IsInfinity(d): return d.ToString(Inv);
				case float f when float.IsNaN(f) || float.IsInfinity(f): return f.ToString(Inv);
				case IFormattable f when value.GetType().IsPrimitive || value is decimal: return new Num(f.ToString(null, Inv));
				default: return null;
			}
		}

		public static bool TryFromTree(object node, Type type, out object result)
		{
			var text = node is Num n ? n.Raw : node as string;
			result = null;
			if (type == typeof(string)) {
				result = text ?? throw new YuzuException("Expected a string for " + type);
			} else if (type == typeof(bool)) {
				result = node is bool b ? b : throw new YuzuException("Expected true or false");
			} else if (type.IsEnum) {
				result = node is Num num ? Enum.ToObject(type, long.Parse(num.Raw, Inv)) : Enum.Parse(type, text ?? throw new YuzuException("Expected an enum value for " + type));
			} else if (type == typeof(char)) {
				result = text?.Length == 1 ? text[0] : throw new YuzuException("Expected one character");
			} else if (type.IsPrimitive || type == typeof(decimal)) {
				result = Convert.ChangeType(text ?? throw new YuzuException("Expected a number for " + type), type, Inv);
			} else if (type == typeof(DateTime)) {
				result = DateTime.Parse(text, Inv, DateTimeStyles.RoundtripKind);
			} else if (type == typeof(DateTimeOffset)) {
				result = DateTimeOffset.Parse(text, Inv, DateTimeStyles.RoundtripKind);
			} else if (type == typeof(TimeSpan)) {
				result = TimeSpan.ParseExact(text, "c", Inv);
			} else if (type == typeof(Guid)) {
				result = Guid.Parse(text);
			} else {
				return false;
			}
			return true;
		}

		public static string KeyToString(object key) => key is IFormattable f && !(key is Enum) ? f.ToString(null, Inv) : key.ToString();

		public static object KeyFromString(string key, Type type) =>
			type == typeof(string) ? key : type.IsEnum ? Enum.Parse(type, key) : Convert.ChangeType(key, type, Inv);

		/// <summary>Key and value types of a dictionary type, or null when it is none.</summary>
		public static Type[] DictionaryTypes(Type type)
		{
			var iface = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>) ? type
				: type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
			return iface?.GetGenericArguments() ?? (typeof(IDictionary).IsAssignableFrom(type) ? new[] { typeof(object), typeof(object) } : null);
		}

		public static Type ElementType(Type type)
		{
			if (type.IsArray) {
				return type.GetElementType();
			}
			var iface = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type
				: type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
			return iface?.GetGenericArguments()[0] ?? typeof(object);
		}
	}
}
