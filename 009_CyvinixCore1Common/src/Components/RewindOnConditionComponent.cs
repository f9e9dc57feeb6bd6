using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// [Art]
	/// Перематывает, запущенную анимацию, в конец.
	/// Rewinds the running animation to the end.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip("[Art]\nПеремат" +
	                  "ывает, запущенную анимацию, в конец.\n" +
	                  "Rewinds the running animation to the end.")]
	public class RewindOnConditionComponent : MultiComponent<ConditionalAnimation>
	{
		/// <summary>
		/// Passing true adds an EarlyUpdate component on Start, so each ConditionalAnimation gets
		/// Update every frame.
		/// </summary>
		public RewindOnConditionComponent() : base(true)
		{
		}
	}
}
