using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common
{
	/// <summary>
	/// Environment setup of this library, called with the other libraries' setups before the game's
	/// root is made: nodes are told when they enter or leave the game (OnRootChangedPattern), so
	/// frames and components register their per-frame updates.
	/// </summary>
	public static class CitrusEnvironment
	{
		public static void Setup()
		{
			OnRootChangedPattern.Active();
		}
	}
}
