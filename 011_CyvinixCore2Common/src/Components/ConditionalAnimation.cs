/*
 * Drives one animation on the owning node between an "activated" and a "deactivated" marker,
 * depending on whether a set of availability conditions holds. A StateHelper keeps a five-value
 * state. ProcessStateInner decides the next state from the owner, IsInGame, Enabled, the condition
 * check and whether the animation is still running. OnStateChangedInner then starts the matching
 * marker for the new state. Processing is re-entered from owner changes, Enabled changes,
 * condition subscription callbacks, animation-stopped callbacks and delay tasks. An optional batch
 * provider lets a flip within the same batch roll back to the state captured at the start of that
 * batch.
 */
using Lime;
using System;
using System.Linq;
using System.Collections.Generic;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils.StatesLibrary;

namespace Cyvinix.Core2.Common.Components
{
	public class ConditionalAnimation : MultiComponentMember
	{
		/// <summary>
		/// Joins two marker ids into a transition marker id. For example, if "Open" is running and
		/// "Close" is requested, the code tries a marker named "OpenToClose" first.
		/// </summary>
		const string MarkersSeparator = "To";

		/// <summary>
		/// Read only by the serializer for migration. The setter maps OnStart to StartOnly without
		/// rewind, AlwaysRewind to Always with rewind, and AlwaysStart to Always without rewind.
		/// Because DontSerialize returns false, the property is never written back.
		/// </summary>
		[Yuzu.YuzuMember]
		[Lime.TangerineIgnore]
		[YuzuSerializeIf(nameof(DontSerialize))]
		[Obsolete("Migration only", true)]
		public Mode CheckMode
		{
			get => Mode.OnStart;
			[Obsolete("Yuzu Only")]
			set
			{
				switch (value)
				{
					case Mode.OnStart:
						RunModeType = RunMode.StartOnly;
						RewindOnAppearance = false;
						break;
					case Mode.AlwaysRewind:
						RunModeType = RunMode.Always;
						RewindOnAppearance = true;
						break;
					case Mode.AlwaysStart:
						RunModeType = RunMode.Always;
						RewindOnAppearance = false;
						break;
				}
			}
		}

		[Obsolete]
		public enum Mode
		{
			OnStart,
			AlwaysStart,
			AlwaysRewind,
		}

		/// <summary>
		/// Read in ToBeShown and ToBeHidden. Only Always can leave ToBeShown for hiding. Every mode
		/// except StartOnly can leave ToBeHidden for showing. ActivatedOncePerLife also skips the
		/// condition check when re-entering from NeedBeHidden once the animation has been shown.
		/// </summary>
		public enum RunMode
		{
			StartOnly,
			ActivatedOnce,
			Always,
			ActivatedOncePerLife,
		}

		public bool DontSerialize()
		{
			return false;
		}

		[Obsolete("Use Enabled property")]
		private bool enabled = true;

		/// <summary>
		/// Пока компонент выключен, то анимации никак не запускаются,
		/// первое включение аналогично тому, как если бы он первый раз появился в иерархии
		///
		/// While the component is off, the animations do not start in any way,
		/// the first activation is the same as if it first appeared in the hierarchy
		/// </summary>
		[Yuzu.YuzuMember]
		[Lime.TangerineTooltip(
			"Пока компонент выключен, то анимации никак не запускаются,\nпервое включение аналогично тому, как если бы он первый раз появился в иерархии" +
			"\nWhile the component is off, the animations do not start in any way,\nthe first activation is the same as if it first appeared in the hierarchy"
		)]
		public bool Enabled
		{
			get => enabled;
			[Obsolete("Yuzu Only")]
			set
			{
				// Only a real change re-runs state processing, so setting the same value again
				// does nothing.
				if (enabled != value)
				{
					enabled = value;
					OnDataChangedPartial();
				}
			}
		}

		/// <summary>
		/// Subscribed to each time the state machine leaves NeedBeHidden. The subscription's
		/// callback re-runs processing whenever the conditions change.
		/// </summary>
		[Lime.TangerineStaticProperty]
		[Yuzu.YuzuMember]
		public AvailabilityConditions AvailabilityConditions
		{
			get => availabilityConditions;
			[Obsolete("Yuzu Only")]
			set => availabilityConditions = value;
		}

		[Lime.TangerineStaticProperty][Lime.TangerineTooltip(
			"Режим запуска анимаций при изменений условий.\nАнимация будет запущена только при старте виджета,\nне выйдет из первой активации, или всегда." +
			"\n\nThe mode of launching animations when conditions change.\nThe animation will be launched only at the start of the widget,\nwill not exit from the first activation, or always."
		)]
		[Yuzu.YuzuMember]
		public RunMode RunModeType
		{
			get => runMode;
			[Obsolete("Yuzu Only")]
			set => runMode = value;
		}

		/// <summary>
		/// Applies only when leaving NeedBeHidden. It makes the first IsShowing or IsHiding run
		/// start at progress 1, so the animation snaps to the end of its marker.
		/// </summary>
		[Lime.TangerineStaticProperty][Lime.TangerineTooltip(
			"Должно ли состояние быть перемотано на конец при первом появлении виджета.\nЭто нужно для того, чтобы игрок видел плавные изменения только тогда,\nкогда сами изменения происходят во время того, когда он смотрит на виджет,\nно если они происходили пока игрок виджет не видел, то при возврате к нему,\nон увидит сразу конечное состояние, это типовой случай, обычно так и требуется." +
			"\n\nWhether the state should be rewound to the end when the widget first appears.\nThis is necessary so that the player sees smooth changes only when\nthe changes themselves occur while he is looking at the widget,\nbut if they occurred while the player did not see the widget,\nthen when returning to it, he will immediately see the final state,\nthis typical case, this is usually required."
		)]
		[Yuzu.YuzuMember]
		public bool RewindOnAppearance
		{
			get => rewindOnAppearance;
			[Obsolete("Yuzu Only")]
			set => rewindOnAppearance = value;
		}

		[Lime.TangerineStaticProperty]
		[Yuzu.YuzuMember]
		public AnimationExtensions.TriggersInvocationMode InvocationMode
		{
			get => invocationMode;
			[Obsolete("Yuzu Only")]
			set => invocationMode = value;
		}

		[Lime.TangerineStaticProperty]
		[Yuzu.YuzuMember]
		public AnimationExtensions.StartMode StartMode
		{
			get => startMode;
			[Obsolete("Yuzu Only")]
			set => startMode = value;
		}

		[Lime.TangerineStaticProperty]
		[Lime.TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[Yuzu.YuzuMember]
		public string AnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			[Obsolete("Yuzu Only")]
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		[Lime.TangerineStaticProperty]
		[Lime.TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[Yuzu.YuzuMember]
		public string ActivatedMarkerId
		{
			// Stored in the helper under Marker.Activated. It is played on entering IsShowing and
			// snapped to its end on entering ToBeShown from any other state.
			get => selectAnimationsHelper.GetMarkerId(Marker.Activated);
			[Obsolete("Yuzu Only")]
			set => selectAnimationsHelper.SetMarkerId(Marker.Activated, value);
		}

		/// <summary>
		/// Used in ToBeShown with RunMode.Always. The first unavailable pass sets a deadline this
		/// many seconds ahead and schedules a re-check. A value of 0 or less hides immediately.
		/// </summary>
		[Lime.TangerineStaticProperty]
		[Lime.TangerineTooltip(
			"Через столько секунд, Activated выйдет в Deactivated,\nно только при условии сохранения условия для наступления Deactivated." +
			"\nВНИМАНИЕ конфликтует с BatchProvider.\nДЛЯ создания инерции в системе, т.е. когда ситуация меняется рвано и" +
			"\n    динамически и реагировать на нее надо с задержкой, когда она устаканится." +
			"\nНЕ использовать для откладывания запуска анимации, делайте это через пустые кадры" +
			"\n   в начале таймлайна." +
			"\nНЕ использовать для починки разрывов в один кадр, используйте BatchProvider," +
			"\n   а если он не помогает, то надо отлаживать код, чтобы BatchProvider стал помогать." +
			"\nAfter so many seconds, Activated will go into Deactivated," +
			"\nbut only if the condition for the Deactivated occurrence is preserved.\nWARNING conflicts with BatchProvider." +
			"\nTO create inertia in the system, ie when the situation changes in a ragged" +
			"\n   and dynamic manner and you need to react to it with a delay when it settles." +
			"\nDO NOT use to delay the start of the animation, do it through empty frames" +
			"\n       at the beginning of the timeline." +
			"\n Do NOT use BatchProvider to fix gaps in one frame, and if it does not help," +
			"\n       then you need to debug the code for BatchProvider to help."
		)]
		[Yuzu.YuzuMember]
		public float ActivatedExitDelay
		{
			get => activatedExitDelay;
			[Obsolete("Yuzu Only")]
			set => activatedExitDelay = value;
		}

		[Lime.TangerineStaticProperty]
		[Lime.TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[Yuzu.YuzuMember]
		public string DeactivatedMarkerId
		{
			// If empty, IsHiding passes straight to ToBeHidden without running an animation.
			get => selectAnimationsHelper.GetMarkerId(Marker.Deactivated);
			[Obsolete("Yuzu Only")]
			set => selectAnimationsHelper.SetMarkerId(Marker.Deactivated, value);
		}

		/// <summary>
		/// Mirrors ActivatedExitDelay for ToBeHidden: it counts down while the conditions are
		/// available before moving to IsShowing.
		/// </summary>
		[Lime.TangerineStaticProperty]
		[Lime.TangerineTooltip(
			"Через столько секунд, Deactivated выйдет в Activated,\nно только при условии сохранения условия для наступления Activated." +
			"\nВНИМАНИЕ конфликтует с BatchProvider.\nДЛЯ создания инерции в системе, т.е. когда ситуация меняется рвано и" +
			"\n    динамически и реагировать на нее надо с задержкой, когда она устаканится." +
			"\nНЕ использовать для откладывания запуска анимации, делайте это через пустые кадры" +
			"\n   в начале таймлайна." +
			"\nНЕ использовать для починки разрывов в один кадр, используйте BatchProvider," +
			"\n   а если он не помогает, то надо отлаживать код, чтобы BatchProvider стал помогать." +
			"\nAfter so many seconds, Deactivated will go into Activated,\nbut only if the condition for the Activated occurrence is preserved." +
			"\nWARNING conflicts with BatchProvider.\nTO create inertia in the system, ie when the situation changes in a ragged" +
			"\n   and dynamic manner and you need to react to it with a delay when it settles." +
			"\nDO NOT use to delay the start of the animation, do it through empty frames" +
			"\n       at the beginning of the timeline." +
			"\n Do NOT use BatchProvider to fix gaps in one frame, and if it does not help," +
			"\n       then you need to debug the code for BatchProvider to help."
		)]
		[Yuzu.YuzuMember]
		public float DeactivatedExitDelay
		{
			get => deactivatedExitDelay;
			[Obsolete("Yuzu Only")]
			set => deactivatedExitDelay = value;
		}

		/// <summary>
		/// When set, transition markers, the batch rollback and every wait for a running animation
		/// are skipped, so states advance without waiting.
		/// </summary>
		[Lime.TangerineStaticProperty]
		[Lime.TangerineTooltip(
			"Специальный режим перехода на ExtAnimationEngine, чтобы за плавность переходов" +
			"\nстал отвечать не сам компонент, а дополнительный ExtAnimationEngineComponent." +
			"\nЕсли галочка включена, то BatchProvider, [Marker]To[Marker] и дожидание" +
			"\nдоигрывания анимаций перестают работать." +
			"\nA special mode of transition to ExtAnimationEngine, so that not the component" +
			"\nitself, but an additional ExtAnimationEngineComponent, is responsible" +
			"\nfor smooth transitions. If the checkbox is checked, then BatchProvider," +
			"\n[Marker] To [Marker] and waiting for the animation to finish stop working."
		)]
		[Yuzu.YuzuMember]
		public bool DelegateToExtAnimationEngine
		{
			get => delegateToExtAnimationEngine;
			[Obsolete("Yuzu Only")]
			set => delegateToExtAnimationEngine = value;
		}

		[Lime.TangerineStaticProperty][Lime.TangerineTooltip(
			"Задает источник номера батча. Чаще всего - это номер текущего кадра игры." +
			"\nТребуется для того, чтобы анимация не прыгала, если во время одного кадра" +
			"\nпроизошло несколько изменений состояний подряд. Тогда система постарается" +
			"\nсделать так, чтобы в итоге запустилась анимация только для самого" +
			"\nпоследнего состояния." +
			"\nРекомендуется постепенно от него отказываться в пользу ExtAnimationEngineComponent." +
			"\nSpecifies the source of the batch number. Most often, this is the number" +
			"\nof the current game frame. It is required so that the animation does not" +
			"\njump if several state changes occur in a row during one frame. Then the" +
			"\nsystem will try to make sure that, as a result, the animation starts only" +
			"\nfor the most recent state." +
			"\nIt is recommended to gradually move away from it in favor of ExtAnimationEngineComponent."
		)]
		[Yuzu.YuzuMember]
		public IBatchProvider BatchProvider
		{
			get => batchProvider;
			[Obsolete("Yuzu Only")]
			set => batchProvider = value;
		}

		enum Marker
		{
			Activated,
			Deactivated
		}

		/// <summary>
		/// Both markers start as empty strings until set through the marker properties.
		/// </summary>
		readonly SelectAnimationsHelper<Marker> selectAnimationsHelper = new SelectAnimationsHelper<Marker>(
			null, false, null, new[] { "" },
			(Marker.Activated, ""),
			(Marker.Deactivated, ""));

		/// <summary>
		/// Node the current state was built for. It is cleared on NeedBeHidden, and it is compared
		/// on each pass to detect that the owner changed.
		/// </summary>
		WeakReference<Node>? appliedOwner = null;

		readonly StateHelper<TransitionalVisibilityWidgetState> stateHelper;

		/// <summary>
		/// Created when leaving NeedBeHidden and unsubscribed on entering it. While it is null, the
		/// condition check counts as unavailable.
		/// </summary>
		IConditionsSubscription? subscription = null;
		/// <summary>
		/// Keeps ToBeShown and ToBeHidden from scheduling more than one animation-stopped callback
		/// while they wait for a running animation.
		/// </summary>
		bool isSubscribedOnAnimation = false;

		/// <summary>
		/// Set on entering IsShowing and ToBeShown. NeedBeHidden never clears them, so
		/// ActivatedOncePerLife remembers them for this component's whole lifetime; only the batch
		/// rollback restores them.
		/// </summary>
		bool hasBeenShowing = false;
		bool hasBeenShown = false;

		/// <summary>
		/// Deadlines for the exit delays. Each is cleared when the condition returns to its
		/// previous value or when the target state is reached, so the countdown restarts from zero.
		/// </summary>
		DateTimeOffset? activeDelayedActivatedTimestamp = null;
		DateTimeOffset? activeDelayedDeactivatedTimestamp = null;

		/// <summary>
		/// Last marker and progress passed to the animation, kept so a batch rollback can restore
		/// the animation pose.
		/// </summary>
		string? lastAnimationRunMarkerId = null;
		float lastAnimationRunProgress = 0f;

		/// <summary>
		/// Batch index the snapshot below belongs to; null means the next pass takes a new
		/// snapshot.
		/// </summary>
		int? activeBatchInitialIndex = null;
		/// <summary>
		/// Last check result seen within a batch. A differing result triggers the rollback.
		/// </summary>
		bool activeBatchTargetRequired = false;

		/// <summary>
		/// Snapshot taken on the first pass of each batch and restored when the condition flips
		/// inside that batch.
		/// </summary>
		string? activeBatchInitialLastAnimationRunMarkerId = null;
		float activeBatchInitialLastAnimationRunProgress = 0f;
		bool activeBatchInitialHasBeenShowing = false;
		bool activeBatchInitialHasBeenShown = false;
		TransitionalVisibilityWidgetState activeBatchInitialState = TransitionalVisibilityWidgetState.NeedBeHidden;


		public ConditionalAnimation()
		{
			// Starts in NeedBeHidden. ProcessStateInner decides transitions and
			// OnStateChangedInner reacts to each new state.
			stateHelper = new StateHelper<TransitionalVisibilityWidgetState>(TransitionalVisibilityWidgetState.NeedBeHidden,
				ProcessStateInner, OnStateChangedInner);
		}

		/// <summary>
		/// Plays markerId from the given progress and re-runs processing once the animation has
		/// stopped. Without an owner or a matching animation, it re-processes at once so the state
		/// machine can still advance.
		/// </summary>
		void RunAndSubscribeOnAnimation(string markerId, float progress)
		{
			if (appliedOwner == null
				|| !appliedOwner.TryGetTarget(out var node)
				|| !node.Animations.TryFind(RealAnimationId, out var animation))
			{
				stateHelper.ProcessState();
				return;
			}

			if (!DelegateToExtAnimationEngine)
			{
				// Chains from the marker currently running. If "OpenToClose" is running and "Open"
				// is requested, the code tries "CloseToOpen" and falls back to the plain marker
				// when no such marker exists.
				var realMarkerId = GetLastMarkerId(animation.RunningMarkerId) + MarkersSeparator + markerId;

				if (animation.Markers.TryFind(realMarkerId) != null)
				{
					markerId = realMarkerId;
				}
			}

			lastAnimationRunMarkerId = markerId;
			lastAnimationRunProgress = progress;

			animation.TryRun(markerId, StartMode, progress, InvocationMode);

			animation.ScheduleAssuredStopped(stateHelper.ProcessState);
		}

		/// <summary>
		/// Starts the animation that matches the state just entered; the state-change callback
		/// given to StateHelper calls it.
		/// </summary>
		void OnStateChangedInner(TransitionalVisibilityWidgetState newState, TransitionalVisibilityWidgetState oldState)
		{
			switch (newState)
			{
				case TransitionalVisibilityWidgetState.IsShowing:
					hasBeenShowing = true;
					if (oldState == TransitionalVisibilityWidgetState.NeedBeHidden)
					{
						// Coming from NeedBeHidden with rewind on shows the end pose at once;
						// otherwise the marker plays from the start.
						RunAndSubscribeOnAnimation(ActivatedMarkerId, RewindOnAppearance ? 1 : 0);
					}
					else
					{
						RunAndSubscribeOnAnimation(ActivatedMarkerId, 0);
					}

					break;
				case TransitionalVisibilityWidgetState.ToBeShown:
					activeDelayedActivatedTimestamp = null;
					hasBeenShown = true;

					// After IsShowing the animation has already played, so only a direct entry,
					// such as the ActivatedOncePerLife shortcut, snaps it to the end.
					if (oldState != TransitionalVisibilityWidgetState.IsShowing)
					{
						RunAndSubscribeOnAnimation(ActivatedMarkerId, 1);
					}

					break;
				case TransitionalVisibilityWidgetState.IsHiding:

					if (string.IsNullOrEmpty(DeactivatedMarkerId))
					{
						// No deactivated marker means there is nothing to play, so the state moves
						// on to ToBeHidden directly.
						stateHelper.Value = TransitionalVisibilityWidgetState.ToBeHidden;
					}
					else
					{
						RunAndSubscribeOnAnimation(DeactivatedMarkerId,
							oldState == TransitionalVisibilityWidgetState.NeedBeHidden && RewindOnAppearance ? 1 : 0);
					}

					break;
				case TransitionalVisibilityWidgetState.ToBeHidden:
					activeDelayedDeactivatedTimestamp = null;

					if (oldState != TransitionalVisibilityWidgetState.IsHiding)
					{
						RunAndSubscribeOnAnimation(DeactivatedMarkerId, 1);
					}

					break;
				// Resets everything tied to the current owner. Clearing appliedOwner makes the
				// next pass capture the owner again, and the subscription is rebuilt on leaving
				// this state.
				case TransitionalVisibilityWidgetState.NeedBeHidden:
					lastAnimationRunMarkerId = null;
					lastAnimationRunProgress = 0;
					appliedOwner = null;
					subscription?.Unsubscribe();
					subscription = null;
					break;
			}
		}

		/// <summary>
		/// Evaluates the current state once and performs at most one transition before returning.
		/// Its callers re-enter it as conditions, timers and animations change.
		/// </summary>
		void ProcessStateInner()
		{
			var node = GetNodeOwner();
			Node? appliedOwnerNode = null;
			appliedOwner?.TryGetTarget(out appliedOwnerNode);

			if (appliedOwner == null
				|| node != appliedOwnerNode)
			{
				// A different owner invalidates any batch snapshot, but only if an owner had been
				// applied before.
				if (appliedOwner != null)
				{
					activeBatchInitialIndex = null;
				}

				appliedOwner = node == null ? (WeakReference<Node>?)null : new WeakReference<Node>(node);

				// The reset to NeedBeHidden returns at once, and the NeedBeHidden handler clears
				// appliedOwner again. The next pass therefore sets the owner and continues from
				// NeedBeHidden.
				if (stateHelper.Value != TransitionalVisibilityWidgetState.NeedBeHidden)
				{
					stateHelper.Value = TransitionalVisibilityWidgetState.NeedBeHidden;
					return;
				}
			}

			if (node == null
				)
			{
				return;
			}

			// Null when there is no subscription; it then counts as unavailable and cannot trigger
			// a batch rollback.
			var checkResult = subscription?.Check(out _, out _);
			var isAvailable = checkResult ?? false;
			var hasRequiredStateAndIsEnabled =
				node.IsInGame()
				&& Enabled;

			if (BatchProvider != null
				&& !DelegateToExtAnimationEngine)
			{
				var providedIndex = BatchProvider.BatchIndex;

				// The first pass with a new batch index snapshots the state and then continues
				// normally. For example, at batch 7 in ToBeHidden a false check is taken; a later
				// true check in batch 7 restores ToBeHidden and the snapshot pose, clears the
				// index, and returns without moving on.
				if (!activeBatchInitialIndex.HasValue || activeBatchInitialIndex.Value != providedIndex)
				{
					activeBatchInitialIndex = providedIndex;
					activeBatchInitialState = stateHelper.Value;
					activeBatchInitialLastAnimationRunMarkerId = lastAnimationRunMarkerId;
					activeBatchInitialLastAnimationRunProgress = lastAnimationRunProgress;
					activeBatchInitialHasBeenShowing = hasBeenShowing;
					activeBatchInitialHasBeenShown = hasBeenShown;
				}
				else if (checkResult.HasValue)
				{
					var isTargetRequired = checkResult.Value;

					if (activeBatchTargetRequired != isTargetRequired)
					{
						activeBatchTargetRequired = isTargetRequired;
						activeBatchInitialIndex = null;
						stateHelper.Value = activeBatchInitialState;

						if (node.Animations.TryFind(RealAnimationId, out var animation))
						{
							if (activeBatchInitialLastAnimationRunMarkerId != null)
							{
								lastAnimationRunMarkerId = activeBatchInitialLastAnimationRunMarkerId;
								lastAnimationRunProgress = activeBatchInitialLastAnimationRunProgress;

								animation.TryRun(activeBatchInitialLastAnimationRunMarkerId, StartMode,
									activeBatchInitialLastAnimationRunProgress, InvocationMode);
								// Pauses the animation at the restored pose but still re-processes
								// when it stops.
								animation.IsRunning = false;
								animation.ScheduleAssuredStopped(stateHelper.ProcessState);
							}
							else
							{
								// With no marker in the snapshot, the animation is left with no
								// marker and not running.
								animation.RunningMarkerId = null;
								animation.IsRunning = false;
							}
						}

						hasBeenShowing = activeBatchInitialHasBeenShowing;
						hasBeenShown = activeBatchInitialHasBeenShown;

						return;
					}
				}
			}

			switch (stateHelper.Value)
			{
				case TransitionalVisibilityWidgetState.NeedBeHidden:
					// Nothing happens until the node is in game and the component is enabled.
					if (hasRequiredStateAndIsEnabled)
					{
						if ((hasBeenShowing && RunModeType == RunMode.ActivatedOncePerLife))
						{
							stateHelper.Value = TransitionalVisibilityWidgetState.IsShowing;
							return;
						}

						if (hasBeenShown && RunModeType == RunMode.ActivatedOncePerLife)
						{
							stateHelper.Value = TransitionalVisibilityWidgetState.ToBeShown;
							return;
						}

						// Subscription happens here, so conditions are only watched once the
						// component is active. Each condition change calls ProcessState.
						var owner = GetNodeOwner();

						AvailabilityConditions.Subscribe(out subscription, stateHelper.ProcessState,
							new DefaultNodesContextSeeker(owner));

						isAvailable = subscription?.Check(out _, out _) ?? false;

						if (isAvailable)
						{
							// Showing starts only when the animation exists and is idle, or when
							// delegating. A missing animation or one still playing leads to
							// IsHiding instead.
							if (DelegateToExtAnimationEngine
								|| (node.Animations.TryFind(RealAnimationId, out var hidingAnimation) && !hidingAnimation.IsRunning))
							{
								stateHelper.Value = TransitionalVisibilityWidgetState.IsShowing;
								return;
							}
						}

						stateHelper.Value = TransitionalVisibilityWidgetState.IsHiding;
						return;
					}

					break;
				case TransitionalVisibilityWidgetState.IsShowing:
					if (!hasRequiredStateAndIsEnabled)
					{
						stateHelper.Value = TransitionalVisibilityWidgetState.NeedBeHidden;
						return;
					}

					// Waits until the animation stops; a missing animation or delegation advances
					// at once.
					if (DelegateToExtAnimationEngine
						|| !(node.Animations.TryFind(RealAnimationId, out var showingAnimation)
						  && showingAnimation.IsRunning))
					{
						stateHelper.Value = TransitionalVisibilityWidgetState.ToBeShown;
						return;
					}

					break;
				case TransitionalVisibilityWidgetState.ToBeShown:
					if (!hasRequiredStateAndIsEnabled)
					{
						stateHelper.Value = TransitionalVisibilityWidgetState.NeedBeHidden;
						return;
					}

					if (isAvailable)
					{
						activeDelayedActivatedTimestamp = null;
					}

					// Only RunMode.Always hides again after being shown. With a 2 s delay,
					// unavailability at t=10 sets a deadline of 12. If the conditions become
					// available at 11, the deadline is cleared; unavailability again at 11.5 sets
					// 13.5, so the re-check at 12 does nothing.
					if (!isAvailable && RunModeType == RunMode.Always)
					{
						if (ActivatedExitDelay > 0f && !activeDelayedActivatedTimestamp.HasValue)
						{
							activeDelayedActivatedTimestamp = TimeManager.Instance.Now.AddSeconds(ActivatedExitDelay);

							GetNodeOwner()?.Tasks.Add(Task.Delay(ActivatedExitDelay, stateHelper.ProcessState));
						}
						else if (ActivatedExitDelay <= 0 || TimeManager.Instance.Now >= activeDelayedActivatedTimestamp)
						{
							// A still-playing animation is waited for through a single stopped
							// callback before IsHiding is entered.
							if (!DelegateToExtAnimationEngine && node.Animations.TryFind(RealAnimationId, out var hidingAnimation) &&
								hidingAnimation.IsRunning)
							{
								if (!isSubscribedOnAnimation)
								{
									hidingAnimation.ScheduleAssuredStopped(() =>
									{
										isSubscribedOnAnimation = false;
										stateHelper.ProcessState();
									});
								}

								isSubscribedOnAnimation = true;
							}
							else
							{
								stateHelper.Value = TransitionalVisibilityWidgetState.IsHiding;
							}

							return;
						}
					}

					break;
				case TransitionalVisibilityWidgetState.IsHiding:
					if (!hasRequiredStateAndIsEnabled)
					{
						stateHelper.Value = TransitionalVisibilityWidgetState.NeedBeHidden;
						return;
					}

					// Same wait as IsShowing, but for the deactivated marker.
					if (DelegateToExtAnimationEngine
						|| !(node.Animations.TryFind(RealAnimationId, out var hideAnimation)
						  && hideAnimation.IsRunning))
					{
						stateHelper.Value = TransitionalVisibilityWidgetState.ToBeHidden;
						return;
					}

					break;
				case TransitionalVisibilityWidgetState.ToBeHidden:
					if (!hasRequiredStateAndIsEnabled)
					{
						stateHelper.Value = TransitionalVisibilityWidgetState.NeedBeHidden;
						return;
					}

					if (!isAvailable)
					{
						activeDelayedDeactivatedTimestamp = null;
					}

					if (isAvailable)
					{
						// Every mode except StartOnly may return to showing. The delay and wait
						// logic mirror ToBeShown, using DeactivatedExitDelay.
						if (RunModeType == RunMode.Always || RunModeType == RunMode.ActivatedOnce
							|| RunModeType == RunMode.ActivatedOncePerLife)
						{
							if (DeactivatedExitDelay > 0 && !activeDelayedDeactivatedTimestamp.HasValue)
							{
								activeDelayedDeactivatedTimestamp = TimeManager.Instance.Now.AddSeconds(DeactivatedExitDelay);

								GetNodeOwner()?.Tasks.Add(Task.Delay(DeactivatedExitDelay, stateHelper.ProcessState));
							}
							else if (DeactivatedExitDelay <= 0 || TimeManager.Instance.Now >= activeDelayedDeactivatedTimestamp)
							{
								if (!DelegateToExtAnimationEngine && node.Animations.TryFind(RealAnimationId, out var showAnimation) &&
									showAnimation.IsRunning)
								{
									if (!isSubscribedOnAnimation)
									{
										showAnimation.ScheduleAssuredStopped(() =>
										{
											isSubscribedOnAnimation = false;
											stateHelper.ProcessState();
										});
									}

									isSubscribedOnAnimation = true;
								}
								else
								{
									stateHelper.Value = TransitionalVisibilityWidgetState.IsShowing;
								}

								return;
							}
						}
					}

					break;
			}
		}

		/// <summary>
		/// Returns the target half of a transition marker, splitting at the first "To":
		/// "OpenToClose" gives "Close", and a name without "To" is returned unchanged. Null or
		/// empty is returned as is.
		/// </summary>
		private string GetLastMarkerId(string runningMarkerId)
		{
			if (string.IsNullOrEmpty(runningMarkerId))
			{
				return runningMarkerId;
			}

			var markerIndex = runningMarkerId.IndexOf(MarkersSeparator, StringComparison.Ordinal);

			if (markerIndex >= 0)
			{
				return runningMarkerId.Substring(markerIndex + MarkersSeparator.Length);
			}

			return runningMarkerId;
		}

		private string RealAnimationId => selectAnimationsHelper.AnimationId;

		/// <summary>
		/// Referenced by name from the drop-down editor attributes on AnimationId and the marker
		/// properties.
		/// </summary>
		public IEnumerable<(string, object)> TangerineListAnimationIds() =>
			selectAnimationsHelper.TangerineListAnimationIds();

		public IEnumerable<(string, object)> TangerineListMarkerIds() => selectAnimationsHelper.TangerineListMarkerIds();

		/// <summary>
		/// The helper is told about the new node before the state is processed, so the processing
		/// pass sees the new owner's animations.
		/// </summary>
		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();

			var node = GetNodeOwner();
			selectAnimationsHelper.OnOwnerChanged(node);
			OnOwnerChangedPartial();
		}

		private void OnOwnerChangedPartial()
		{
			// Skipped while stateHelper has not been assigned yet.
			stateHelper?.ProcessState();
		}

		private void OnDataChangedPartial()
		{
			stateHelper?.ProcessState();
		}

		/// <summary>
		/// Backing fields with their defaults: no exit delays, RunMode.Always, and rewind on first
		/// appearance.
		/// </summary>
		AnimationExtensions.TriggersInvocationMode invocationMode;
		AnimationExtensions.StartMode startMode;
		float activatedExitDelay = 0;
		float deactivatedExitDelay = 0;
		bool delegateToExtAnimationEngine = false;
		IBatchProvider? batchProvider = null;
		AvailabilityConditions availabilityConditions = new AvailabilityConditions();
		RunMode runMode = RunMode.Always;
		bool rewindOnAppearance = true;
	}
}
