/*
 * A frame that moves a shown progress value toward a target over time. It maps that value onto the
 * span between the Play and Stop markers of a chosen animation. It also switches an optional mode
 * animation between a static marker and an animated marker. The target is RuntimeProgress once
 * that has been assigned, otherwise the serialized Progress. OnBuilt creates a FillStateHelper
 * whose fill callback is FillStatePartial. OnUpdating hands that callback the frame's delta and
 * keeps prompting it while the value differs from the target. OnAnimated and in-game changes also
 * prompt or start and stop the helper.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Widgets
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Frame Progress")]
	[TangerineTooltip("\nНужен для плавного анимирования прогресса.\n\nNeeded for smooth progress animation.")]
	public class FrameProgress : CitronBaseFrame, IPropertyLocker
	{
		/// <summary>
		/// Null means no delay has been chosen for the current move. It is set on the first fill of
		/// a move and cleared once the target is reached.
		/// </summary>
		private float? delayCountdownTime;
		/// <summary>
		/// Holds the frame delta only inside OnUpdating. Any fill that runs outside that window
		/// sees 0, so it cannot advance the value by time.
		/// </summary>
		private float accumulatedDeltaTime;
		private float startTime;
		private float stopTime;
		private float progressSpeed;
		private float progressDelaySec;
		private float reverseProgressSpeed;
		private float reverseProgressDelaySec;
		private float progress;
		
		protected override void OnUpdating(float delta)
		{
			accumulatedDeltaTime = delta;
			// While the shown value lags the target, every frame marks the model changed, so the
			// next step runs.
			if (!actualProgress.Equals(TargetProgress)) {
				fillStateHelper.ModelChanged();
			}
			// The Update side of the helper is started lazily, on the first update after any stop.
			if (!fillStateHelper.IsStarted) {
				fillStateHelper.Start(FillStateHelperPredefinedEnums.ComponentWithUpdate.Update);
			}
			// Reset after the helper calls so a fill triggered later, outside updating, does not
			// reuse this frame's delta.
			accumulatedDeltaTime = 0f;
			base.OnUpdating(delta);
		}

		protected override void OnInGameChanged()
		{
			base.OnInGameChanged();
			// The Component side of the helper runs only while the frame is in game.
			if (IsInGamePattern.IsInGame(this, false)) {
				fillStateHelper.Start(FillStateHelperPredefinedEnums.ComponentWithUpdate.Component);
			} else {
				fillStateHelper?.Stop(FillStateHelperPredefinedEnums.ComponentWithUpdate.Component);
			}
		}

		/// <summary>
		/// For example, with Progress 0.3 and RuntimeProgress set to 0.8, the target is 0.8. Once
		/// assigned, the runtime value keeps overriding Progress.
		/// </summary>
		public float TargetProgress => runtimeProgress ?? Progress;

		public float RuntimeProgress
		{
			// Before OnBuilt creates the helper, the null-conditional call skips the whole
			// assignment, so the value is lost.
			set => fillStateHelper?.SetField(ref runtimeProgress, value);
		}

		[YuzuMember]
		[TangerineValidRange(0, 1)]
		[TangerineTooltip("\nПрогресс.\n\nProgress")]
		public float Progress
		{
			get => progress;
			[System.Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref progress, value);
		}

		[YuzuMember]
		[TangerineTooltip("\nСкорость заполнения прогресса.\n\nProgress filling rate.")]
		public float ProgressSpeed
		{
			get => progressSpeed;
			[System.Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref progressSpeed, value);
		}

		[YuzuMember]
		[TangerineTooltip("\nВремя до начала анимирования заполнения.\n\nThe time before the fill animation starts.")]
		public float ProgressDelaySec
		{
			get => progressDelaySec;
			[System.Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref progressDelaySec, value);
		}

		[YuzuMember]
		[TangerineTooltip("\nСкорость убывания прогресса.\n\nThe rate at which progress is decreasing.")]
		public float ReverseProgressSpeed
		{
			get => reverseProgressSpeed;
			[System.Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref reverseProgressSpeed, value);
		}

		[YuzuMember]
		[TangerineTooltip("\nВремя до начала анимирования убывания.\n\nThe time before the fade starts.")]
		public float ReverseProgressDelaySec
		{
			get => reverseProgressDelaySec;
			[System.Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref reverseProgressDelaySec, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("\nНазвание анимации прогресса.\n\nThe title of the progress animation.")]
		public string AnimationName
		{
			get => animationName;
			[System.Obsolete("Yuzu Only")]
			set => animationName = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("\nНазвание мода анимации прогресса.\n\nThe title of the progress animation mode.")]
		public string ProgressModeAnimationName
		{
			get => progressModeAnimationName;
			[System.Obsolete("Yuzu Only")]
			set => progressModeAnimationName = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("\nНазвание маркера в ProgressModeAnimation анимации при которой не запущена основная анимация.\n\nThe name of the marker in ProgressModeAnimation, when the main animation stopped.")]
		public string ProgressModeStaticMarkerId
		{
			get => progressModeStaticMarkerId;
			[System.Obsolete("Yuzu Only")]
			set => progressModeStaticMarkerId = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("\nНазвание маркера в ProgressModeAnimation анимации, при которой запущена основная анимация.\n\nThe name of the marker in ProgressModeAnimation, when the main animation animated.")]
		public string ProgressModeAnimatedMarkerId
		{
			get => progressModeAnimatedMarkerId;
			[System.Obsolete("Yuzu Only")]
			set => progressModeAnimatedMarkerId = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Задает источник номера батча. Чаще всего - это номер текущего кадра игры.\nТребуется для того, чтобы анимация не прыгала, если во время одного кадра\nпроизошло несколько изменений состояний подряд. Тогда система постарается\nсделать так, чтобы в итоге запустилась анимация только для самого\nпоследнего состояния.\n\nSpecifies the source of the batch number. Most often, this is the number\nof the current game frame. It is required so that the animation does not\njump if several state changes occur in a row during one frame. Then the\nsystem will try to make sure that, as a result, the animation starts only\nfor the most recent state.")]
		public IBatchProvider BatchProvider
		{
			get => batchProvider;
			[System.Obsolete("Yuzu Only")]
			set => batchProvider = value;
		}

		protected override void OnBuilt()
		{
			// Returns the time of the first marker with the given action, or 0 when there is none.
			float GetMarkerTimeByAction(Animation animation, MarkerAction action)
			{
				foreach (var marker in animation.Markers) {
					if (marker.Action == action) {
						return (float)marker.Time;
					}
				}
				return 0f;
			}

			int GetBatchIndex()
			{
				var batchIndex = 0;
				GetBatchIndexPartial(ref batchIndex);
				return batchIndex;
			}

			// The helper is created once. Whether it gets a batch-index source depends on
			// BatchProvider at that first build.
			if (fillStateHelper == null) {
				fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.ComponentWithUpdate>(true, false, FillState, null, null, null, BatchProvider == null ? null : new System.Func<int>(GetBatchIndex));
			}

			base.OnBuilt();
			cachedAnimation = null;

			// An empty name selects DefaultAnimation. An unknown name leaves cachedAnimation null,
			// and then progress moves nothing.
			if (string.IsNullOrEmpty(AnimationName)) {
				cachedAnimation = DefaultAnimation;
			} else {
				Animations.TryFind(AnimationName, out cachedAnimation);
			}

			if (cachedAnimation != null) {
				startTime = GetMarkerTimeByAction(cachedAnimation, MarkerAction.Play);
				stopTime = GetMarkerTimeByAction(cachedAnimation, MarkerAction.Stop);

				// A missing or reversed marker pair collapses the span to 0..0. For example, Play
				// at 10 and Stop at 5 both become 0, and a missing Stop gives stopTime 0 with
				// startTime at least 0. In both cases every progress maps to time 0.
				if (startTime >= stopTime) {
					startTime = 0.0f;
					stopTime = 0.0f;
				}
			}
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			// Animated changes, such as keyframed Progress, prompt a fill.
			fillStateHelper.ModelChanged();
		}

		private void FillState(bool animated)
		{
			FillStatePartial(animated);
		}

		private void ApplyActualProgress()
		{
			if (cachedAnimation != null) {
				// The shown value blends between the marker times. For example, 0.25 between Play
				// 1.0 and Stop 3.0 gives time 1.5.
				cachedAnimation.Time = Mathf.Lerp(actualProgress, startTime, stopTime);
			}
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external edits are locked, and only for the listed settings. Progress and
			// BatchProvider stay editable.
			if (!isExternal) {
				return false;
			}

			switch (propertyName) {
				case nameof(AnimationName):
				case nameof(ProgressModeAnimationName):
				case nameof(ProgressModeStaticMarkerId):
				case nameof(ProgressModeAnimatedMarkerId):
				case nameof(ProgressSpeed):
				case nameof(ProgressDelaySec):
				case nameof(ReverseProgressSpeed):
				case nameof(ReverseProgressDelaySec):
					return true;
				default:
					return false;
			}
		}

		private void FillStatePartial(bool animated)
		{
			var delta = TargetProgress - actualProgress;
			var isReverse = delta < 0;
			var speed = isReverse ? ReverseProgressSpeed : ProgressSpeed;
			// The delay is chosen once, at the start of a move, from the direction at that moment.
			// If the direction flips during the countdown, the first delay keeps running.
			delayCountdownTime ??= isReverse ? ReverseProgressDelaySec : ProgressDelaySec;

			// The value does not move while the countdown runs, including the fill in which the
			// countdown crosses zero. For example, a 0.5 s delay with 0.2 s frames goes 0.3, 0.1,
			// -0.1, and movement starts on the next fill.
			if (delayCountdownTime > 0.0f && animated) {
				delayCountdownTime -= accumulatedDeltaTime;
			}
			else if (!animated || speed <= 0) {
				actualProgress = TargetProgress;
				delayCountdownTime = null;
			} else {
				// For example, speed 0.5 and a 0.1 s frame give a step of 0.05, so 0.2 moves to
				// 0.25 toward 0.6. When the remaining gap is no larger than the step, the value
				// snaps to the target and the delay is cleared, so the next move waits again.
				var change = speed * accumulatedDeltaTime;
				if (Mathf.Abs(delta) <= change) {
					actualProgress = TargetProgress;
					delayCountdownTime = null;
				} else {
					actualProgress += Mathf.Sign(delta) * change;
				}
			}

			ApplyActualProgress();

			// The mode animation is optional. It shows the static marker once the value has
			// settled and the animated marker while it moves. The marker is run only when it
			// differs from the running one, so it is not restarted every frame.
			if (Animations.TryFind(ProgressModeAnimationName, out var progressModeAnimation)) {
				var markerId = actualProgress.Equals(TargetProgress) ? ProgressModeStaticMarkerId : ProgressModeAnimatedMarkerId;
				if (progressModeAnimation.RunningMarkerId != markerId) {
					progressModeAnimation.TryRun(markerId);
				}
			}
		}

		private void GetBatchIndexPartial(ref int batchIndex)
		{
			// The provider is read on every call. This path is wired up only if BatchProvider was
			// set at the first build.
			batchIndex = BatchProvider.BatchIndex;
		}

		/// <summary>
		/// Default names that ProgressModeAnimationName and the two marker-id properties hold until
		/// they are changed.
		/// </summary>
		private string progressModeAnimationName = "ProgressMode";
		private string progressModeStaticMarkerId = "Static";
		private string progressModeAnimatedMarkerId = "Animated";

		private float? runtimeProgress;
		private float actualProgress;
		private Animation cachedAnimation;
		private FillStateHelper<FillStateHelperPredefinedEnums.ComponentWithUpdate> fillStateHelper;
		private string animationName;
		private IBatchProvider batchProvider;
	}
}
