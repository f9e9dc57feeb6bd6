using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// [Art]
	/// Запускает случайный маркер при прохождении заданного, т.е. позволяет делать рандом на таймлайне
	/// 
	/// Launches a random marker when passing a given one, i.e. allows you to make random on the timeline
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineTooltip("[Art]" + "\n" +
		"Запускает случайный маркер при прохождении заданного, т.е. позволяет делать рандом на таймлайне" +
		"\n\n" +
		"Launches a random marker when passing a given one, i.e. allows you to make random on the timeline")]
	[TangerineMenuPath("Animation/")]
	public class RedirectOnMarkerComponent : MultiComponent<RedirectOnMarkerMember>
	{
		/// <summary>
		/// Passing false creates no EarlyUpdate component, so RedirectOnMarkerMember.Update is
		/// never called from here.
		/// </summary>
		public RedirectOnMarkerComponent() : base(false)
		{
		}
	}
}
