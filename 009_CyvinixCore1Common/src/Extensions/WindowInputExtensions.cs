/*
 * Detects three simultaneous touches, and whether that state began in this frame.
 */
using Lime;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class WindowInputExtensions
	{
		public static bool WasTripleTouch(this WindowInput windowInput)
		{
			// True only on a frame when all three touches are held and at least one of them has
			// just begun.
			return windowInput.IsTripleTouch() && (
				windowInput.WasTouchBegan(0) ||
				windowInput.WasTouchBegan(1) ||
				windowInput.WasTouchBegan(2)
			);
		}

		public static bool IsTripleTouch(this WindowInput windowInput)
		{
			return
				windowInput.IsTouching(0) &&
				windowInput.IsTouching(1) &&
					windowInput.IsTouching(2);
		}
	}
}
