// Stand-in for the Lime engine: the Tangerine editor attributes (metadata only) and other engine attributes.
using System;

namespace Lime
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public partial class TangerineTooltipAttribute : Attribute
	{
		public readonly string Text;
		public TangerineTooltipAttribute(string text) { Text = text; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineStaticPropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineMenuPathAttribute : Attribute
	{
		public readonly string Path;
		public TangerineMenuPathAttribute(string path) { Path = path; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineDropDownListPropertyEditorAttribute : Attribute
	{
		public readonly string ValuesGetter;
		public TangerineDropDownListPropertyEditorAttribute(string valuesGetter) { ValuesGetter = valuesGetter; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineRegisterComponentAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineRegisterNodeAttribute : Attribute
	{
		public bool CanBeRoot { get; set; }
		public int Order { get; set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineKeyframeColorAttribute : Attribute
	{
		public readonly int ColorIndex;
		public TangerineKeyframeColorAttribute(int colorIndex) { ColorIndex = colorIndex; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineInspectAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineGroupAttribute : Attribute
	{
		public readonly string Name;
		public TangerineGroupAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineFilePropertyAttribute : Attribute
	{
		public readonly string[] AllowedFileTypes;
		public readonly string ValueToStringMethodName;
		public TangerineFilePropertyAttribute(params string[] allowedFileTypes) { AllowedFileTypes = allowedFileTypes; }
		public TangerineFilePropertyAttribute(string[] allowedFileTypes, string valueToStringMethodName)
		{
			AllowedFileTypes = allowedFileTypes;
			ValueToStringMethodName = valueToStringMethodName;
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineAllowedParentTypesAttribute : Attribute
	{
		public readonly Type[] Types;
		public TangerineAllowedParentTypesAttribute(params Type[] types) { Types = types; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineAllowedChildrenTypesAttribute : Attribute
	{
		public readonly Type[] Types;
		public TangerineAllowedChildrenTypesAttribute(params Type[] types) { Types = types; }
	}

	public enum ValidationResult
	{
		Ok,
		Info,
		Warning,
		Error,
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineValidRangeAttribute : Attribute
	{
		public readonly object Min;
		public readonly object Max;
		public ValidationResult WarningLevel { get; set; } = ValidationResult.Warning;
		public TangerineValidRangeAttribute(int min, int max) { Min = min; Max = max; }
		public TangerineValidRangeAttribute(float min, float max) { Min = min; Max = max; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineToStringUsingMethodAttribute : Attribute
	{
		public readonly string MethodName;
		public TangerineToStringUsingMethodAttribute(string methodName) { MethodName = methodName; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineReadOnlyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineIgnoreAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineDisplayNameAttribute : Attribute
	{
		public readonly string DisplayName;
		public TangerineDisplayNameAttribute(string displayName) { DisplayName = displayName; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineNodeBuilderAttribute : Attribute
	{
		public readonly string MethodName;
		public TangerineNodeBuilderAttribute(string methodName) { MethodName = methodName; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineOnPropertySetAttribute : Attribute
	{
		public readonly string MethodName;
		public TangerineOnPropertySetAttribute(string methodName) { MethodName = methodName; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class RemoveOnAssetCookAttribute : Attribute { }

	/// <summary>
	/// Tells the editor which properties the object sets itself.
	/// </summary>
	public interface IPropertyLocker
	{
		bool IsPropertyLocked(string propertyName, bool isExternal);
	}
}
