/*
 * Registers an Input-menu editor component whose behaviour comes from MultiComponent over
 * OnClickAnimation entries; the constructor only passes false to the base.
 */
using Cyvinix.Core1.Common.Widgets;
using Lime;

namespace Cyvinix.Core1.Common.Components;

[TangerineRegisterComponent]
[TangerineMenuPath("Input/")]
[TangerineTooltip(
	"[Art]\nЗапускает нужный маркер в выбранной анимации при нажатии Widget.\n\nRuns the desired marker in the selected animation when the Widget is clicked.")]
public class AnimateOnClickComponent : MultiComponent<OnClickAnimation>
{
	public AnimateOnClickComponent() : base(false) { }
}
