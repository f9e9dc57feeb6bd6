// Stand-in for the Yuzu serialization library: the attributes that mark what is serialized.
using System;

namespace Yuzu
{
	/// <summary>Base of the member attributes; Alias is the name written, or the member's own name.</summary>
	public abstract partial class YuzuSerializeItemAttribute : Attribute
	{
		public readonly string Alias;
		protected YuzuSerializeItemAttribute(string alias) { Alias = alias; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
	public partial class YuzuRequired : YuzuSerializeItemAttribute
	{
		public YuzuRequired(string alias = null) : base(alias) { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public partial class YuzuOptional : YuzuSerializeItemAttribute
	{
		public YuzuOptional(string alias = null) : base(alias) { }
	}

	/// <summary>Optional member: it may be absent when read, and is skipped when written if it holds its default.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public partial class YuzuMember : YuzuSerializeItemAttribute
	{
		public YuzuMember(string serializedName = null) : base(serializedName) { }
	}

	/// <summary>The member is written only when the named bool method of its owner returns true.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public partial class YuzuSerializeIf : Attribute
	{
		public readonly string Method;
		public YuzuSerializeIf(string method) { Method = method; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public partial class YuzuAfterDeserialization : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public partial class YuzuBeforeSerialization : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public partial class YuzuAfterSerialization : Attribute { }

	/// <summary>Marks a member that the editor copies with its owner; no effect on serialization.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public partial class YuzuCopyable : Attribute { }

	/// <summary>Marks a member that exists for serialization only; no effect on serialization.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
	public partial class YuzuOnly : Attribute { }

	[Flags]
	public enum YuzuItemKind { None = 0, Field = 1, Property = 2, Any = Field | Property }

	/// <summary>Every public field/property of the kinds given is serialized as an optional member.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public partial class YuzuAll : Attribute
	{
		public readonly YuzuItemKind Kind;
		public YuzuAll(YuzuItemKind kind = YuzuItemKind.Any) { Kind = kind; }
	}
}
