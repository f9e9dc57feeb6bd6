/*
 * Constructor-time wiring and the animation-start step for the number-change component: changes to
 * the delta acceptor reference feed the fill-state helper, and each successful marker start
 * records its batch.
 */
using System.Runtime.InteropServices;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public partial class AnimateOnNumberChangeComponent
	{
		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(false, true, false, OnFillState);
			deltaAcceptorReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
		}

		[StructLayout(LayoutKind.Auto)]
		private struct LocalContext
		{
			public ChangeTypeEnum targetMarker;
			public bool changed;
		}
	
		private bool TryRunAnimationInContext(AnimationExtensions.StartMode startMode, ref LocalContext ctx)
		{
			var passed = selectAnimationsHelper.TryRunAnimation(
				ctx.targetMarker,
				startMode);
			if (!passed)
				return false;
			// Kept so OnFillState can stop the running animation if the delta changes again within
			// this same batch.
			lastSuccessAnimationRunBatchIndex = BatchProvider?.BatchIndex;
			ctx.changed = true;
			return true;
		}
	}
}
