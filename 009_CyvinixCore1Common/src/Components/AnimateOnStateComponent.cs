using Lime;
using Yuzu;
using Animation = Lime.Animation;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// [Art]
	/// Запускает нужный маркер в выбранной анимации в зависимости от состояния,
	/// которое передается через StateProvider.
	///
	/// Triggers the desired marker in the selected animation based on the state passed through the StateProvider.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip("[Art]\nЗапускает нужный маркер в выбранной анимации в зависимости от состояния," +
		"\nкоторое передается через StateProvider." +
		"\n\nTriggers the desired marker in the selected animation based on the state passed through the StateProvider.")]
	public class AnimateOnStateComponent : MultiComponent<StateDependentAnimation>
	{
		/// <summary>
		/// Passing false creates no EarlyUpdate component, so this component never calls the
		/// members' Update. They respond only to build and owner events.
		/// </summary>
		public AnimateOnStateComponent() : base(false)
		{
		}
	}
}
