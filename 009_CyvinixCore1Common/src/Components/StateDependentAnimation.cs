using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public class StateDependentAnimation : MultiComponentMember
	{
		private const string MarkersSeparator = "To";

		private WeakReference<Node> appliedOwner;

		private readonly StateHelper<AnimationState> stateHelper;

		private int firstStateOnBatchIndex = -1;

		private AnimationState firstStateOnBatch;

		private int lastAnimationRunBatchIndex = -1;

		private string lastAnimationRunMarkerId;

		private float lastAnimationRunProgress;

		private bool isVirgin = true;

		private bool isSubscribedOnAnimation;

		private IResultSubscription<string> subscription;

		private string requiredStateMarkerId;

		/// <summary>
		/// Мы можем с задержкой выйти в другое состояние, это нужно для того, чтобы при колебаниях в указатели
		/// не было кратковременных изменений. Если мы выйдем из состояния с активной задержкой и попадем в него
		/// же в течении активной задержки, то мы само состояние не меняем.
		/// </summary>
		private DateTimeOffset? activeDelayedExitTimestamp;

		[YuzuMember]
		[TangerineIgnore]
		[YuzuSerializeIf("DontSerialize")]
		[Obsolete("Migration only", true)]
		public Mode CheckMode
		{
			get => Mode.OnStart;
			[Obsolete("Yuzu Only")]
			set
			{
				// Maps the obsolete Mode onto RunModeType plus RewindOnAppearance when old data is
				// loaded. The getter is a constant and DontSerialize returns false, so the value
				// is never written back.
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

		/// <summary>
		/// Устарело, пусто.
		/// </summary>
		/// <returns></returns>
		public bool DontSerialize()
		{
			return false;
		}

		/// <summary>
		/// Пока компонент выключен, то анимации никак не запускаются,
		/// первое включение аналогично тому, как если бы он первый раз появился в иерархии
		/// While the component is off, the animations do not start in any way,
		/// the first activation is the same as if it first appeared in the hierarchy
		/// </summary>
		[YuzuMember, TangerineTooltip(@"Пока компонент выключен, то анимации никак не запускаются,
первое включение аналогично тому, как если бы он первый раз появился в иерархии
While the component is off, the animations do not start in any way,
the first activation is the same as if it first appeared in the hierarchy")]
		public bool Enabled
		{
			get { return enabled; }
			[Obsolete("Yuzu Only")]
			set
			{
				// Only a real change re-runs ProcessState; setting false drives the machine to
				// Detached on that pass.
				if (enabled != value)
				{
					enabled = value;
					OnDataChangedPartial();
				}
			}
		}

		/// <summary>
		/// Обязательное свойство, должно быть задано только из тэнжерина (или юзу), никогда из кода.
		/// Тут выбирается ссылка на логику расчета текущего состояния объекта.
		/// Compulsory property, must be set only from tangerine (or yuzu), never from code.
		/// Here select a link to the logic for calculating the current state of the object.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public IStateProvider StateProvider { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Как часто должна анимация запускаться на нашем объекте - только при старте виджета или всегда,
		/// а при старте всегда - с начала или с конца
		/// How often should animation launch on our object - only when starting the widget or always,
		/// and at the start always - from the beginning or from the end
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty, TangerineTooltip(@"Режим запуска анимаций при изменений условий.
Анимация будет запущена только при старте виджета,
или всегда.

The mode of launching animations when conditions change.
The animation will be launched only at the start of the widget,
or always.")]
		public RunMode RunModeType { get; [Obsolete("Yuzu Only")] set; } = RunMode.Always;

		/// <summary>
		/// Должно ли состояние быть перемотано на конец при первом появлении виджета.
		/// Это нужно для того, чтобы игрок видел плавные изменения только тогда,
		/// когда сами изменения происходят во время того, когда он смотрит на виджет,
		/// но если они происходили пока игрок виджет не видел, то при возврате к нему,
		/// он увидит сразу конечное состояние, это типовой случай, обычно так и требуется.
		/// 
		/// Whether the state should be rewound to the end when the widget first appears.
		/// This is necessary so that the player sees smooth changes only when
		/// the changes themselves occur while he is looking at the widget,
		/// but if they occurred while the player did not see the widget,
		/// then when returning to it, he will immediately see the final state,
		/// this typical case, this is usually required.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty, TangerineTooltip(@"Должно ли состояние быть перемотано на конец при первом появлении виджета.
Это нужно для того, чтобы игрок видел плавные изменения только тогда,
когда сами изменения происходят во время того, когда он смотрит на виджет,
но если они происходили пока игрок виджет не видел, то при возврате к нему,
он увидит сразу конечное состояние, это типовой случай, обычно так и требуется.

Whether the state should be rewound to the end when the widget first appears.
This is necessary so that the player sees smooth changes only when
the changes themselves occur while he is looking at the widget,
but if they occurred while the player did not see the widget,
then when returning to it, he will immediately see the final state,
this typical case, this is usually required.")]
		public bool RewindOnAppearance { get; [Obsolete("Yuzu Only")] set; } = true;

		[YuzuMember]
		[TangerineStaticProperty]
		public AnimationExtensions.TriggersInvocationMode InvocationMode { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineStaticProperty]
		public AnimationExtensions.StartMode StartMode { get; [Obsolete("Yuzu Only")] set; } = AnimationExtensions.StartMode.IgnoreSameMarker;


		/// <summary>
		/// Ид анимации так, как его показывает тангерин, это человеческиий понятный ид.
		/// Animation identifier as it is shown by the tangerine, it is a human-understandable identifier.
		/// </summary>
		[YuzuMember]
		[TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[TangerineStaticProperty]
		public string AnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			[Obsolete("Yuzu Only")]
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		/// <summary>
		/// Приводит значения состояний к значениям маркеров анимации.
		/// Remaps state values to animation marker values.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public Dictionary<string, string> StateToMarkerIdRemap { get; [Obsolete("Yuzu Only")] private set; } = new Dictionary<string, string>();

		/// <summary>
		/// Дополнительные параметры, привязанные к маркеру по ключу с идентификатором маркера,
		/// т.е. если надо расширить состояние свойствами, то надо завести здесь значение с ключем,
		/// совпадающим по названию с маркером, запускаемом от состоянияAdditional parameters bound to the marker by the key with the marker identifier,
		/// i.e. if you need to expand the state with properties, then you need to add
		/// a value here with a key that matches the name of the marker launched from the state
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty, TangerineTooltip(@"Дополнительные параметры, привязанные к маркеру по ключу с идентификатором маркера,
т.е. если надо расширить состояние свойствами, то надо завести здесь значение с ключем,
совпадающим по названию с маркером, запускаемом от состоянияAdditional parameters bound to the marker by the key with the marker identifier,
i.e. if you need to expand the state with properties, then you need to add
a value here with a key that matches the name of the marker launched from the state")]
		public Dictionary<string, MarkerExtra> MarkerExtras { get; [Obsolete("Yuzu Only")] private set; } = new Dictionary<string, MarkerExtra>();

		/// <summary>
		/// Специальный режим перехода на ExtAnimationEngine, чтобы за плавность переходов
		/// стал отвечать не сам компонент, а дополнительный ExtAnimationEngineComponent.
		/// Если галочка включена, то BatchProvider, [Marker]To[Marker] и дожидание
		/// доигрывания анимаций перестают работать.
		/// A special mode of transition to ExtAnimationEngine, so that not the component
		/// itself, but an additional ExtAnimationEngineComponent, is responsible
		/// for smooth transitions. If the checkbox is checked, then BatchProvider,
		/// [Marker] To [Marker] and waiting for the animation to finish stop working.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty, TangerineTooltip(@"Специальный режим перехода на ExtAnimationEngine, чтобы за плавность переходов
стал отвечать не сам компонент, а дополнительный ExtAnimationEngineComponent.
Если галочка включена, то BatchProvider, [Marker]To[Marker] и дожидание
доигрывания анимаций перестают работать.
A special mode of transition to ExtAnimationEngine, so that not the component
itself, but an additional ExtAnimationEngineComponent, is responsible
for smooth transitions. If the checkbox is checked, then BatchProvider,
[Marker] To [Marker] and waiting for the animation to finish stop working.")]
		public bool DelegateToExtAnimationEngine { get; [Obsolete("Yuzu Only")] set; } = false;

		/// <summary>
		/// Задает источник номера батча. Чаще всего - это номер текущего кадра игры.
		/// Требуется для того, чтобы анимация не прыгала, если во время одного кадра
		/// произошло несколько изменений состояний подряд. Тогда система постарается
		/// сделать так, чтобы в итоге запустилась анимация только для самого
		/// последнего состояния.
		/// Рекомендуется постепенно от него отказываться в пользу ExtAnimationEngineComponent.
		/// Specifies the source of the batch number. Most often, this is the number
		/// of the current game frame. It is required so that the animation does not
		/// jump if several state changes occur in a row during one frame. Then the
		/// system will try to make sure that, as a result, the animation starts only
		/// for the most recent state.
		/// It is recommended to gradually move away from it in favor of ExtAnimationEngineComponent.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty, TangerineTooltip(@"Задает источник номера батча. Чаще всего - это номер текущего кадра игры.
Требуется для того, чтобы анимация не прыгала, если во время одного кадра
произошло несколько изменений состояний подряд. Тогда система постарается
сделать так, чтобы в итоге запустилась анимация только для самого
последнего состояния.
Рекомендуется постепенно от него отказываться в пользу ExtAnimationEngineComponent.
Specifies the source of the batch number. Most often, this is the number
of the current game frame. It is required so that the animation does not
jump if several state changes occur in a row during one frame. Then the
system will try to make sure that, as a result, the animation starts only
for the most recent state.
It is recommended to gradually move away from it in favor of ExtAnimationEngineComponent.")]
		public IBatchProvider BatchProvider { get; [Obsolete("Yuzu Only")] set; } = null;

		private string RealAnimationId => selectAnimationsHelper.AnimationId;

		public IEnumerable<(string caption, object value)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();

		[Obsolete]
		public enum Mode
		{
			OnStart,
			AlwaysStart,
			AlwaysRewind
		}

		public enum RunMode
		{
			StartOnly,
			Always,
			OncePerLife
		}

		public StateDependentAnimation()
		{
			// The helper starts in Detached and calls ProcessStateInner for evaluation and
			// OnStateChangedInner for each transition.
			stateHelper = new StateHelper<AnimationState>(AnimationState.Detached,
				ProcessStateInner, OnStateChangedInner);
		}

		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper =
			new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(null, true, null, new[] { "" }, Array.Empty<(SelectAnimationsHelper.VoidMarkers, string)>());

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			var owner = GetNodeOwner();
			selectAnimationsHelper.OnOwnerChanged(owner);
			OnOwnerChangedPartial();
		}

		private void OnDataChangedPartial()
		{
			// Null-conditional because Yuzu can set properties during field initialisation, before
			// the constructor has assigned stateHelper.
			stateHelper?.ProcessState();
		}

		private void OnOwnerChangedPartial()
		{
			stateHelper?.ProcessState();
		}

		private void OnStateChangedInner(AnimationState newState, AnimationState oldState)
		{
			// Records the state the object was in at the start of the current batch. Only the
			// first transition of a batch writes it, so later transitions in the same frame see
			// the pre-batch state.
			if (BatchProvider != null && !DelegateToExtAnimationEngine)
			{
				var batchIndex = BatchProvider.BatchIndex;
				if (firstStateOnBatchIndex != batchIndex)
				{
					firstStateOnBatchIndex = batchIndex;
					firstStateOnBatch = oldState;
				}
			}
			// Leaving Detached is the only place the state provider subscription is made, and
			// entering Detached is the only place it is released, so one subscription exists per
			// attachment.
			if (oldState == AnimationState.Detached)
			{
				var owner = GetNodeOwner();
				StateProvider.Subscribe(out subscription, stateHelper.ProcessState, owner != null ? new DefaultNodesContextSeeker(owner) : null);
			}
			switch (newState)
			{
				case AnimationState.Attaching:
					break;
				case AnimationState.Animating:
					isVirgin = false;
					// Entering Animating straight from attach honours RewindOnAppearance: progress
					// 1 jumps to the final pose, progress 0 plays it from the start. Every later
					// change always plays from the start.
					if (oldState == AnimationState.Attaching || oldState == AnimationState.Detached)
					{
						RunAndSubscribeOnAnimation(requiredStateMarkerId, RewindOnAppearance ? 1f : 0f);
					}
					else
					{
						RunAndSubscribeOnAnimation(requiredStateMarkerId, 0f);
					}
					break;
				case AnimationState.Animated:
					// Settling clears any pending delayed exit, so a delay armed for an earlier
					// marker cannot block the next exit.
					activeDelayedExitTimestamp = default;
					isVirgin = false;
					// Coming from anything but Animating means no run happened yet for this
					// marker, so it is applied at its end pose.
					if (oldState != AnimationState.Animating)
					{
						RunAndSubscribeOnAnimation(requiredStateMarkerId, 1f);
					}
					break;
				case AnimationState.Detached:
					appliedOwner = null;
					subscription?.Unsubscribe();
					subscription = null;
					break;
			}
		}

		private void RunAndSubscribeOnAnimation(string markerId, float progress)
		{
			// Without a live owner or the named animation nothing can be played. The batch
			// bookkeeping is still reset so that later runs in this batch find consistent values,
			// and ProcessState is queued again so the state machine can move on.
			if (!(appliedOwner != null && appliedOwner.TryGetTarget(out var target) && target.Animations.TryFind(RealAnimationId, out var animation)))
			{
				// The marker is stored as null here because no animation was running to capture.
				if (BatchProvider != null && !DelegateToExtAnimationEngine)
				{
					var batchIndex = BatchProvider.BatchIndex;
					if (lastAnimationRunBatchIndex != batchIndex)
					{
						lastAnimationRunBatchIndex = batchIndex;
						lastAnimationRunProgress = progress;
						lastAnimationRunMarkerId = null;
					}
				}
				stateHelper.ProcessState();
				return;
			}

			var runningMarkerId = animation.RunningMarkerId;
			var runningProgress = progress;
			if (BatchProvider != null && !DelegateToExtAnimationEngine)
			{
				var batchIndex = BatchProvider.BatchIndex;
				// The first run in a batch records the marker that was playing and the requested
				// progress; later runs in the same batch compare against these values.
				if (lastAnimationRunBatchIndex != batchIndex)
				{
					lastAnimationRunBatchIndex = batchIndex;
					lastAnimationRunProgress = progress;
					lastAnimationRunMarkerId = animation.RunningMarkerId;
				}
				else if (GetLastMarkerId(lastAnimationRunMarkerId) == markerId)
				{
					animation.TryRun(lastAnimationRunMarkerId, StartMode, 1f, InvocationMode);
					// Every path that starts a marker schedules ProcessState for when the
					// animation stops; this is what drives Animating on to Animated.
					animation.ScheduleAssuredStopped(stateHelper.ProcessState);
					return;
				}
				else
				{
					// Same batch, different target: the transition is built from the marker and
					// progress captured on the first run of this batch, so several state changes
					// in one frame act like a single change from the frame's starting state.
					runningMarkerId = lastAnimationRunMarkerId;
					runningProgress = lastAnimationRunProgress;
				}
			}

			if (!DelegateToExtAnimationEngine)
			{
				// Collapses a transition chain to its target before building the override: running
				// "AToB" and requested "C" looks up "BToC". If the animation has a marker with
				// that name it is played instead of the plain target marker.
				var overloadMarkerId = GetLastMarkerId(runningMarkerId) + MarkersSeparator + markerId;
				if (animation.Markers.TryFind(overloadMarkerId) != null)
				{
					markerId = overloadMarkerId;
				}
			}

			animation.TryRun(markerId, StartMode, runningProgress, InvocationMode);
			animation.ScheduleAssuredStopped(stateHelper.ProcessState);
		}

		/// <summary>
		/// При изменении условий, обрабатываем их и разворачиваем нужное состояние
		/// With changes in conditions, we process them and deploy the required state
		/// </summary>
		private void ProcessStateInner()
		{
			var owner = GetNodeOwner();

			Node ownerWasTarget = null;
			appliedOwner?.TryGetTarget(out ownerWasTarget);
			// An owner swap, or a first run, forces the machine back to Detached; the return
			// leaves the re-attach to the ProcessState that the state change queues.
			if ((appliedOwner == null) || (owner != ownerWasTarget))
			{
				if (owner == null)
				{
					appliedOwner = null;
				}
				else
				{
					appliedOwner = new WeakReference<Node>(owner);
				}
				if (stateHelper.Value != AnimationState.Detached)
				{
					stateHelper.Value = AnimationState.Detached;
					return;
				}
			}

			// предок умер, нам тоже ничего не надо делать
			// the ancestor is dead, we don't have to do anything either
			if (owner == null)
			{
				return;
			}

			var markerId = subscription?.GetResult();
			string replacementMarkerId;
			if ((markerId != null) && StateToMarkerIdRemap.TryGetValue(markerId, out replacementMarkerId))
			{
				markerId = replacementMarkerId;
			}
			// The component only animates while its owner is in the game and Enabled is true;
			// otherwise every live state falls back to Detached.
			var validHierarchy = owner.IsInGame() && Enabled;
			switch (stateHelper.Value)
			{
				// Если мы не на сцене или приговорили, то вырубаем всю автоматику
				// If we are not on the scene or sentenced, then we turn off all automation
				case AnimationState.Detached:
					if (validHierarchy)
					{
						stateHelper.Value = AnimationState.Attaching;
					}
					break;
				case AnimationState.Attaching:
					if (!validHierarchy)
					{
						stateHelper.Value = AnimationState.Detached;
					}
					else if (isVirgin || RunModeType != RunMode.OncePerLife)
					{
						// На первом проходе мы немножко подсуетимся и выставим анимации сразу в конец, чтобы при запусках анимаций плавно, а при
						// появлении сразу чтобы выставлять последний результат.
						// On the first pass, we will hurry up a little and put the animations immediately at the end, so that when the animations are started smoothly, and when they appear immediately to post the last result.

						markerId = subscription?.GetResult();
						if ((markerId != null)
							&& StateToMarkerIdRemap.TryGetValue(markerId, out replacementMarkerId))
						{
							markerId = replacementMarkerId;
						}
						// Attach waits for an empty marker to become a real result, and waits for
						// any already running animation to finish, unless that animation was
						// started in this same batch.
						if (!string.IsNullOrEmpty(markerId)
							&& (DelegateToExtAnimationEngine ||
							(owner.Animations.TryFind(RealAnimationId, out var animation) &&
								(!animation.IsRunning || (BatchProvider != null && BatchProvider.BatchIndex == lastAnimationRunBatchIndex)))))
						{
							requiredStateMarkerId = markerId;
							stateHelper.Value = AnimationState.Animating;
						}
					}
					break;
				case AnimationState.Animating:
					// Просто ждем пока завершится анимация
					// We just wait for the animation to finish
					if (!validHierarchy)
					{
						stateHelper.Value = AnimationState.Detached;
					}
					else if (DelegateToExtAnimationEngine ||
						!owner.Animations.TryFind(RealAnimationId, out var runningAnimation) ||
						!runningAnimation.IsRunning)
					{
						requiredStateMarkerId = markerId;
						stateHelper.Value = AnimationState.Animated;
					}
					else if ((BatchProvider != null) && (BatchProvider.BatchIndex == lastAnimationRunBatchIndex))
					{
						// В этом случае получается делать ситуацию контролируемой и можно побороть прыжки анимации из-за множественных обновлений подряд.
						// In this case, it turn out to make the situation controlled and you can overcome the jumps of the animation due to multiple consecutive updates.

						RunAndSubscribeOnAnimation(markerId, lastAnimationRunProgress);
					}
					break;
				case AnimationState.Animated:
					if (!validHierarchy)
					{
						stateHelper.Value = AnimationState.Detached;
					}
					else if (!string.IsNullOrEmpty(markerId))
					{
						// Если анимация закончилась и нужно выйти из этого состояния, то подписываемся на ее событие окончания, когда завершится,
						// то вызывем заново ProcessStateInner. Линейный запуск: ProcessStateInner -> Запускаем анимацию -> При конце: ProcessStateInner.
						//
						// If the animation is over and you need to exit this state, then subscribe to its end event, when it ends,
						// then call again for ProcessStateInner. Linear start: ProcessStateInner -> Launch the animation -> At the end: ProcessStateInner
						if (owner.Animations.TryFind(RealAnimationId, out var currentAnimation) &&
							!DelegateToExtAnimationEngine &&
							currentAnimation.IsRunning &&
							(BatchProvider == null || BatchProvider.BatchIndex != lastAnimationRunBatchIndex))
						{
							if (!isSubscribedOnAnimation)
							{
								currentAnimation.ScheduleAssuredStopped(() =>
								{
									isSubscribedOnAnimation = false;
									stateHelper.ProcessState();
								});
								isSubscribedOnAnimation = true;
							}
						}
						else
						{
							// Если достигли совпадающего маркера, то и выходить не надо.
							// 
							// If we reach a matching marker, then we don't need to leave.
							var lastMarkerId = GetLastMarkerId(currentAnimation?.RunningMarkerId);
							if (lastMarkerId != markerId)
							{
								// Outside Always mode, a new marker is only started after an
								// appearance: the batch's starting state was Detached or Attaching
								// and the batch has changed since.
								if (RunModeType == RunMode.Always ||
								// А если мы находимся в процессе выполнения цепочки, то выходим наружу, чтобы не прерывать цепочку. После цепочки вернемся сюда,
								// так как появление анимации уже после броска. А если нет: то мы влетим тут в петлю с постоянным ею началом снова и снова.
								(!DelegateToExtAnimationEngine &&
									BatchProvider != null &&
									BatchProvider.BatchIndex != firstStateOnBatchIndex &&
									(firstStateOnBatch == AnimationState.Detached || firstStateOnBatch == AnimationState.Attaching)))
								{
									var skip = false;

									// !!! lastMarkerId != null - если напрямую блокировать из самой
									// стартовой stateHelper.ProcessState(), то все гонки и чудесно все фиксится,
									// но первый запуск рушится почему-то и все застревает и никак не сдвинуть.

									if (RunModeType == RunMode.Always && lastMarkerId != null && MarkerExtras.TryGetValue(lastMarkerId, out var lastMarkerExtra))
									{
										if (lastMarkerExtra.ExitDelay > 0 && !activeDelayedExitTimestamp.HasValue)
										{
											activeDelayedExitTimestamp = TimeManager.Instance.Now.AddSeconds(lastMarkerExtra.ExitDelay);
											// With no owner no task is added, so no re-check is
											// scheduled from here; the deadline is still stored.
											GetNodeOwner()?.Tasks.Add(Task.Delay(lastMarkerExtra.ExitDelay, stateHelper.ProcessState));
											skip = true;
										}
										else if (lastMarkerExtra != null && lastMarkerExtra.ExitDelay > 0 && TimeManager.Instance.Now < activeDelayedExitTimestamp)
										{
											skip = true;
										}
									}

									if (!skip)
									{
										requiredStateMarkerId = markerId;
										stateHelper.Value = AnimationState.Animating;
									}
								}
							}
							else
							{
								// Returning to the current marker before the delay ends cancels
								// the pending exit, so the state never visibly changes.
								activeDelayedExitTimestamp = default;
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Ищет последнюю цель в строке маркера, если надо;
		/// Looks for the last target in the marker string, if necessary;
		/// </summary>
		/// <param name="runningMarkerId"></param>
		/// <returns></returns>
		private string GetLastMarkerId(string runningMarkerId)
		{
			// With delegation on, marker names are used literally and transition chaining is off.
			if (DelegateToExtAnimationEngine)
			{
				return runningMarkerId;
			}
			if (string.IsNullOrEmpty(runningMarkerId))
			{
				return runningMarkerId;
			}
			// Ordinal search for the first "To": "IdleToRun" gives "Run", a marker without "To" is
			// returned as is, and null or empty is returned unchanged.
			var position = runningMarkerId.IndexOf(MarkersSeparator, StringComparison.Ordinal);
			if (position < 0)
			{
				return runningMarkerId;
			}
			return runningMarkerId.Substring(position + MarkersSeparator.Length);
		}

		public class MarkerExtra
		{
			/// <summary>
			/// Через столько секунд, произойдет выход из этого состояния,
			/// но только при условии сохранения условия для наступления нового.ВНИМАНИЕ конфликтует с BatchProvider.
			/// ДЛЯ создания инерции в системе, т.е. когда ситуация меняется рвано и
			///     динамически и реагировать на нее надо с задержкой, когда она устаканится.
			/// НЕ использовать для откладывания запуска анимации, делайте это через пустые кадры
			///    в начале таймлайна.
			/// НЕ использовать для починки разрывов в один кадр, используйте BatchProvider,
			///    а если он не помогает, то надо отлаживать код, чтобы BatchProvider стал помогать.
			/// After so many seconds, there will be a way out of this state,
			/// but only if the condition for the onset of a new one is preserved.
			/// WARNING conflicts with BatchProvider.
			/// TO create inertia in the system, ie when the situation changes in a ragged
			///    and dynamic manner and you need to react to it with a delay when it settles.
			/// DO NOT use to delay the start of the animation, do it through empty frames
			///        at the beginning of the timeline.
			///  Do NOT use BatchProvider to fix gaps in one frame, and if it does not help,
			///        then you need to debug the code for BatchProvider to help.
			/// </summary>
			[YuzuMember]
			[TangerineStaticProperty, TangerineTooltip(@"Через столько секунд, произойдет выход из этого состояния,
но только при условии сохранения условия для наступления нового.ВНИМАНИЕ конфликтует с BatchProvider.
ДЛЯ создания инерции в системе, т.е. когда ситуация меняется рвано и
    динамически и реагировать на нее надо с задержкой, когда она устаканится.
НЕ использовать для откладывания запуска анимации, делайте это через пустые кадры
   в начале таймлайна.
НЕ использовать для починки разрывов в один кадр, используйте BatchProvider,
   а если он не помогает, то надо отлаживать код, чтобы BatchProvider стал помогать.
After so many seconds, there will be a way out of this state,
but only if the condition for the onset of a new one is preserved.
WARNING conflicts with BatchProvider.
TO create inertia in the system, ie when the situation changes in a ragged
   and dynamic manner and you need to react to it with a delay when it settles.
DO NOT use to delay the start of the animation, do it through empty frames
       at the beginning of the timeline.
 Do NOT use BatchProvider to fix gaps in one frame, and if it does not help,
       then you need to debug the code for BatchProvider to help.")]
			public float ExitDelay { get; [Obsolete("Yuzu Only")] set; }

			public MarkerExtra() { }
		}

		/// <summary>
		/// Готово к запуску анимации или нет
		/// Ready to start the animation or not
		/// </summary>
		private enum AnimationState
		{
			/// <summary>
			/// Отцеплен от иерархии - анимация не запускается,
			/// Unlinked from the hierarchy - the animation doesn't start,
			/// </summary>
			Detached,

			/// <summary>
			/// Переход к зацепленному состоянию, тут настраиваем и прикидываем - нужно ли запулкать анимацию, запускаем ее, если нужно.
			/// Transition to the snagged state, here we configure and figure out if it is necessary to get the animation, start it if necessary.
			/// </summary>
			Attaching,

			/// <summary>
			/// Находится в процессе воспроизведения
			/// It is in the process of playing
			/// </summary>
			Animating,

			/// <summary>
			/// Анимация закончилась, или ее не было при наложении, ничего не делаем
			/// The animation is over, or it was not during the overlay, we do nothing
			/// </summary>
			Animated
		}

		[Obsolete("Use Enabled property")]
		private bool enabled = true;
	}

	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Button))]
	[TangerineMenuPath("Value Acceptors/"), TangerineTooltip("Транслирует полученный текст в надпись на кнопке.\n\nTranslates the received text into the button label.")]
	public class StringAcceptorToButtonComponent : CitronComponent<StringAcceptorToButtonComponent>, ITextAcceptor, IReferencableComponent
	{
		private string text;
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		string ITextAcceptor.Text { set => fillStateHelper.SetField(ref this.text, value); }

		public StringAcceptorToButtonComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			if (Owner != null)
			{
				this.fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				this.fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		private void FillStateInner(bool animated)
		{
			// Text received while the owner is not a Button is kept and applied on the next fill.
			if (!(Owner is Button button))
			{
				return;
			}
			button.Text = this.text;
		}

		
		[YuzuMember]
		[TangerineStaticProperty]
		public string Id { get; [Obsolete("Yuzu Only")] set; }
	}


	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Image))]
	[TangerineMenuPath("Value Acceptors/"), TangerineTooltip("Транслирует полученный путь к спрайту и перезагружает его.\n\nBroadcasts the resulting path to the sprite and reloads it.")]
	public class StringAcceptorToImageComponent : CitronComponent<StringAcceptorToImageComponent>, ITextAcceptor, IReferencableComponent
	{
		private string text;
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		string ITextAcceptor.Text { set => fillStateHelper.SetField(ref this.text, value); }

		public StringAcceptorToImageComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			if (Owner != null)
			{
				this.fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				this.fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		private void FillStateInner(bool animated)
		{
			if (!(Owner is Image image))
			{
				return;
			}
			// An empty or null path gives an empty texture instead of a path-based texture.
			image.Texture = string.IsNullOrEmpty(text) ? new SerializableTexture() : new SerializableTexture(text);
		}

		
		[YuzuMember]
		[TangerineStaticProperty]
		public string Id { get; [Obsolete("Yuzu Only")] set; }
	}
}
