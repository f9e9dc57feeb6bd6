// Stand-in for the Yuzu serialization library: the members of a type that the attributes mark.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Yuzu.Metadata
{
	public partial class Meta
	{
		internal const string ClassTag = "class";
		internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		/// <summary>
		/// The cache is keyed by type alone, so the options passed to Get never change the result
		/// in this stub, unlike Yuzu, which keeps a separate Meta for each pair of type and
		/// options.
		/// </summary>
		private static readonly ConcurrentDictionary<Type, Meta> cache = new ConcurrentDictionary<Type, Meta>();

		public partial class Item
		{
			/// <summary>The name written: the attribute's alias, else the member's name.</summary>
			public string Alias;
			public string Name;
			public Type Type;
			public bool IsOptional;
			public Func<object, object> GetValue;
			/// <summary>Null for a member without a setter; it is then filled in place.</summary>
			public Action<object, object> SetValue;
			public Func<object, bool> SerializeIf;
		}

		public readonly Type Type;
		public readonly List<Item> Items = new List<Item>();
		internal readonly List<MethodInfo> BeforeSerialization = new List<MethodInfo>();
		internal readonly List<MethodInfo> AfterSerialization = new List<MethodInfo>();
		internal readonly List<MethodInfo> AfterDeserialization = new List<MethodInfo>();
		private object defaultInstance;
		private bool defaultMade;

		/// <summary>Members are named by their aliases (TagMode.Aliases, the one mode the callers use).</summary>
		public static Meta Get(Type type, CommonOptions options) => cache.GetOrAdd(type, t => new Meta(t));

		private Meta(Type type)
		{
			Type = type;
			if (type.IsPrimitive || type == typeof(string) || type.IsArray || type.IsInterface) {
				return;
			}
			var all = type.GetCustomAttribute<YuzuAll>(true);
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) {
				chain.Insert(0, t);
			}
			foreach (var t in chain) {
				var flags = AnyInstance | BindingFlags.DeclaredOnly;
				foreach (var m in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags))) {
					AddMember(m, all);
				}
				foreach (var method in t.GetMethods(flags)) {
					if (method.IsDefined(typeof(YuzuBeforeSerialization), false)) BeforeSerialization.Add(method);
					if (method.IsDefined(typeof(YuzuAfterSerialization), false)) AfterSerialization.Add(method);
					if (method.IsDefined(typeof(YuzuAfterDeserialization), false)) AfterDeserialization.Add(method);
				}
			}
		}

		private void AddMember(MemberInfo m, YuzuAll all)
		{
			var field = m as FieldInfo;
			var prop = m as PropertyInfo;
			if (prop != null && prop.GetIndexParameters().Length > 0) {
				return;
			}
			var attr = m.GetCustomAttribute<YuzuSerializeItemAttribute>(true);
			if (attr == null && (all == null
				|| field != null && (!field.IsPublic || (all.Kind & YuzuItemKind.Field) == 0)
				|| prop != null && (prop.GetGetMethod() == null || prop.GetSetMethod() == null || (all.Kind & YuzuItemKind.Property) == 0))) {
				return;
			}
			var item = new Item {
				Name = m.Name,
				Alias = attr?.Alias ?? m.Name,
				Type = field?.FieldType ?? prop.PropertyType,
				IsOptional = !(attr is YuzuRequired),
			};
			if (field != null) {
				item.GetValue = field.GetValue;
				item.SetValue = field.IsInitOnly ? null : field.SetValue;
			} else {
				item.GetValue = prop.GetValue;
				item.SetValue = prop.GetSetMethod(true) != null ? prop.SetValue : null;
			}
			var condition = m.GetCustomAttribute<YuzuSerializeIf>(true);
			if (condition != null) {
				var method = Type.GetMethod(condition.Method, AnyInstance, null, Type.EmptyTypes, null)
					?? throw new YuzuException($"No method {condition.Method}() in {Type}");
				item.SerializeIf = obj => (bool)method.Invoke(obj, null);
			}
			// An overriding member takes the place of the one it overrides.
			var index = Items.FindIndex(i => i.Name == item.Name);
			if (index >= 0) {
				Items[index] = item;
			} else {
				Items.Add(item);
			}
		}

		internal void Invoke(List<MethodInfo> methods, object obj)
		{
			foreach (var method in methods) {
				method.Invoke(obj, null);
			}
		}

		/// <summary>True when an optional member holds what a new instance of the type holds, so it needn't be written.</summary>
		internal bool IsDefault(Item item, object value, CommonOptions options)
		{
			if (!defaultMade) {
				try {
					var constructible = !Type.IsAbstract && (Type.IsValueType || Type.GetConstructor(AnyInstance, null, System.Type.EmptyTypes, null) != null);
					defaultInstance = constructible ? Activator.CreateInstance(Type, true) : null;
				} catch {
					defaultInstance = null;
				}
				defaultMade = true;
			}
			object def;
			try {
				def = defaultInstance != null ? item.GetValue(defaultInstance) : item.Type.IsValueType ? Activator.CreateInstance(item.Type) : null;
			} catch {
				return false;
			}
			if (value is ICollection c && def is ICollection dc) {
				return options.CheckForEmptyCollections && c.Count == 0 && dc.Count == 0;
			}
			return Equals(value, def);
		}

		internal static Type FindType(string name)
		{
			return Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType(name.Split(',')[0].Trim())).FirstOrDefault(t => t != null);
		}
	}
}
