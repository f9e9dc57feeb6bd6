/*
 * Tutorial highlight styles: none, arrows, fades, pinch arrows and finger gestures, numbered in
 * declaration order with None as zero.
 */
namespace Match3.Game.Tutorial
{
	public enum Highlight
	{
		None,
		Arrow,
		ArrowToBottom,
		DoubleArrow,
		GentleFade,
		RotationArrow,
		PinchOutArrow,
		PinchInArrow,
		DoubleArrowHorizontal,
		ArrowToLeftTop,
		FingerToBottom,
		FingerToRight,
		FingerToTop,
		FingerToLeft,
		FingerDoubleTap,
		FingerSingleTap,
		WarningFingerToBottom,
		FillSingleTap
	}
}
