/*
 * Registers two editor components that hold lists of distance-driven members. One redirects
 * playback to a size-matched marker when a checkpoint marker is reached, and the other holds
 * AnimateByDistanceMember entries. The two differ only in the flag passed to the MultiComponent
 * base.
 */
using Lime;
using Cyvinix.Core1.Common.Components;

namespace Cyvinix.Core2.Common.Components.ByDistance
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip(
		"[Art]\nПеренаправляет с одного маркера на другой в зависимости от дальности (размеров виджета)" + 
		"\n\nRedirects from one marker to another depending on the range (widget size)")]
	public class RedirectOnMarkerByDistanceComponent : MultiComponent<RedirectOnMarkerByDistanceMember>
	{
		public RedirectOnMarkerByDistanceComponent() : base(false)
		{
		}
	}

	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip(
		"[Art]\nЗапускает анимацию в зависимости от дальности (размеров виджета)" +
		"\n\nStarts animation based on range (widget size)")]
	public class AnimateByDistanceComponent : MultiComponent<AnimateByDistanceMember>
	{
		public AnimateByDistanceComponent() : base(true)
		{
		}
	}
}
