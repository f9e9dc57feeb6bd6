/*
 * Two kinds of adaptive hint action: a single tap or a swap.
 */
namespace Match3.Game.AdaptiveHints
{
	public enum AdaptiveHintAction
	{
		Tap,
		Swap
	}
}
