using Lime;

namespace Match3.Game
{
	public static class HitStrategyExtensions
	{
		/// <summary>
		/// A separate copy of the strategy, so each part keeps its own damage state.
		/// </summary>
		public static IHitStrategy Clone(this IHitStrategy hitStrategy) => Cloner.Clone(hitStrategy);
	}
}
