/*
 * Watches a number pushed in through INumberAcceptor and runs the Increase or Decrease marker
 * according to the sign of its difference from the last handled value. OnAnimated forwards changes
 * to the fill-state helper, which drives OnFillState. The helper is started when the owner enters
 * the game and stopped when it leaves. With a batch provider, the difference is measured from the
 * value saved when the current batch began, so several changes in one batch give one cumulative
 * delta. After a marker starts, that delta is pushed to every referenced acceptor other than this
 * component.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip(
		"Запускает анимацию, в зависимости от того, как отличается пришедшее в компонент число" +
		"от предыдущего пришедшего:\n" +
		"IncreaseMarkerId – запускается, если новое число больше;\n" +
		"DecreaseMarkerId – запускается, если новое число меньше.\n\n" +
		"Runs animation depending on how different the number that came to the component differs\n" +
		"from the previous one:\n" +
		"IncreaseMarkerId – runs if new number greater than previous;" +
		"DecreaseMarkerId – runs if new number lesser than previous.")]
	public partial class AnimateOnNumberChangeComponent : CitronComponent<AnimateOnNumberChangeComponent>, INumberAcceptor
	{
		public enum ChangeTypeEnum
		{
			Increase,
			Decrease,
		}

		public enum StartModeEnum
		{
			Always,
			IgnoreSameRunning,
			IgnoreAnyRunning,
			Pending,
		}

		double INumberAcceptor.Number
		{
			set => SetAnimatedField(ref number, value);
		}

		private double number;
		private double savedNumber;
		private double savedDelta;
		private FillStateHelper fillStateHelper;
		/// <summary>
		/// Batch index for which activeBatchInitialSavedNumber was captured; it is null until the
		/// first batched call.
		/// </summary>
		private int? activeBatchInitialIndex;
		private double activeBatchInitialSavedNumber;
		private int? lastSuccessAnimationRunBatchIndex;
		private readonly SelectAnimationsHelper<ChangeTypeEnum> selectAnimationsHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> deltaAcceptorReferenceHelper;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() == true)
			{
				// Stays null when no batch provider is set.
				System.Func<int> initialBatchIndex = null;
				if (BatchProvider != null)
					initialBatchIndex = () => BatchProvider.BatchIndex;
				fillStateHelper.Start(initialBatchIndex);
			}
			else
				fillStateHelper.Stop();
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			fillStateHelper.ModelChanged();
		}

		private void OnFillState(bool animated)
		{
			if (!enabled)
				return;
			// Without a batch provider the delta is taken from the last handled value, e.g.
			// savedNumber 5 and number 8 give +3.
			var delta = number - savedNumber;
			// we should find batch number and max batch value affecting number during this full batch.
			// then we give DeltaAcceptor such max affecting delta value, and start to animations.
			if (BatchProvider != null)
			{
				int batchIndex = BatchProvider.BatchIndex;
				// The first call in a new batch snapshots savedNumber, so later calls in that
				// batch measure from it: with a base of 10, values 12 and then 15 in one batch
				// give deltas 2 and then 5.
				if (!activeBatchInitialIndex.HasValue || activeBatchInitialIndex.Value != batchIndex)
				{
					activeBatchInitialIndex = batchIndex;
					activeBatchInitialSavedNumber = savedNumber;
				}
				delta = number - activeBatchInitialSavedNumber;

				// new max delta can invoke activeBatch state change, although the batch is running
				if (delta != savedDelta
				    && lastSuccessAnimationRunBatchIndex == batchIndex)
					selectAnimationsHelper.Stop();
			}

			savedDelta = delta;
			// A call that is not animated, or a zero delta, only re-bases savedNumber and starts
			// nothing.
			if (animated && savedDelta != 0 )
			{
				var ctx = new LocalContext { targetMarker = savedDelta > 0 ? ChangeTypeEnum.Increase : ChangeTypeEnum.Decrease };

				switch (StartMode)
				{
					case StartModeEnum.Always:
						TryRunAnimationInContext(AnimationExtensions.StartMode.Always, ref ctx);
						savedNumber = number;
						break;
					// If the marker is refused while an animation is running, savedNumber is left
					// as it was and a model change is scheduled for when the animation stops, so
					// the same delta is handled again then; otherwise the value is accepted.
					case StartModeEnum.Pending:
						if (!TryRunAnimationInContext(AnimationExtensions.StartMode.IgnoreAnyRunned, ref ctx)
						    && selectAnimationsHelper.IsRunning())
						{
							selectAnimationsHelper.ScheduleAssuredStopped(fillStateHelper.ModelChangedForSubscription);
						}
						else
							savedNumber = number;
						break;
					case StartModeEnum.IgnoreSameRunning:
						TryRunAnimationInContext(AnimationExtensions.StartMode.IgnoreSameRunnedMarker, ref ctx);
						savedNumber = number;
						break;
					case StartModeEnum.IgnoreAnyRunning:
						TryRunAnimationInContext(AnimationExtensions.StartMode.IgnoreAnyRunned, ref ctx);
						savedNumber = number;
						break;
				}

				// Acceptors get the delta only when a marker actually started, and this component
				// is skipped so its own delta is not fed back into its number.
				if (ctx.changed)
				{
					foreach (var instance in deltaAcceptorReferenceHelper.EnumerateReferencedInstances())
					{
						if (instance == (this as INumberAcceptor)) continue;
						instance.Number = savedDelta;
					}
				}
			}
			else
				savedNumber = number;
		}
	}
}
