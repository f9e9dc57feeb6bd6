using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// [Art]
	/// Задает материал, который делает серое цветным (но одноцветным)
	/// 
	/// Specifies the material that makes gray colored (but monochrome)
	/// </summary>
	[TangerineRegisterComponent]
	[AllowOnlyOneComponent]
	[TangerineMenuPath("Effects/")]
	[TangerineTooltip("[Art]" + "\n" +
		"Задает материал, который делает серое цветным (но одноцветным)" + 
		"\n\n" +
		"Specifies the material that makes gray colored (but monochrome)")]
	public class ColorizeComponent : BatchableMaterialComponent<ColorizeMaterial>
	{
		[YuzuMember]
		public bool IsEnabled
		{
			get => IsLocalEnabled;
			[System.Obsolete("Yuzu Only")]
			set => IsLocalEnabled = value;
		}
		/// <summary>
		/// New instances start disabled, so the material has no effect until IsEnabled is set to
		/// true in the editor or by deserialization.
		/// </summary>
		public ColorizeComponent()
		{
			IsEnabled = false;
		}
	}
}
