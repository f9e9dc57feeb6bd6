/*
 * LayoutConstraints variant that reports every property as locked to external queries through
 * IPropertyLocker.
 */
using Lime;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Layout/")]
	[TangerineTooltip("[Art]" +
					  "\nТоже самое что LayoutConstraints, но с возможностью указать через танжерин какие параметры" +
					  "\nбудут залочены у внешней сцены" +
					  "\n\n" +
					  "The same as LayoutConstraints, but with the ability to specify through the tangerine which" +
					  "\nparameters will be locked in the external scene")]
	public class LayoutConstraintLockable : LayoutConstraints, IPropertyLocker
	{
		/// <summary>
		/// Explicit implementation: ignores propertyName and returns isExternal, so non-external
		/// queries see nothing locked.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			return isExternal;
		}
	}
}
