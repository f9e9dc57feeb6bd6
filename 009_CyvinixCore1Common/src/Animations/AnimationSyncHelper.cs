/*
 * Keeps the running marker and timing of chosen animations in step across widgets that share an
 * entity id and environment id. Each widget owns an AnimationSyncHelper, and a shared
 * AnimationSyncManagerHelper reaches the widgets for an id through its processValue callback. On
 * OnRegistered a helper stores its environment, mode and allowed animation ids, pulls state from
 * the best-scoring peer, then pushes its own state if it is a Surrogate. OnTrigger and a forced
 * OnUnregistered push again. Receivers move their own animation to the sender's marker plus
 * offset.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Lime;
using Cyvinix.Core1.Common.Extensions;
namespace Cyvinix.Core1.Common.Animations;

/// <summary>
/// Helper for implement animation provide and consume functionality.
/// Variant with animations synchronization. On this level animation versions not synchroniting.<br/>
/// Если передача анимации не используется в точке срабатывания - больше ничего делать не нужно.
/// Однако при необходимости, можно включить автоматический режим разрешения конфликтов. Раздающая и берущая анимацию
/// стороны могут отмечать свой статус одним из предлагаемых в перечислении HidingMode статусов: Original или либо Surrogate.
///		
/// В этой архитектуре ответственность сторон разделена следующим образом:<br/>
/// Вещающий идентификацию:<br/>
/// - Сообщает об изменении идентификации через OnRegistered или OnTrigger.<br/>
/// Вещающий анимации:<br/>
/// - Разрешает отправку анимации через synchronizableAnimationIds. Реакция на изменения идентификации
///    позволяет разрешить/запретить передачу анимации.<br/>
/// - Устанавливает hiddenMode в Surrogate. Реакция на OnRegistered и OnUnregistered позволяет дйостигнуть
///    указанную выше опцию.<br/>
/// Принимающий анимации:<br/>
/// - Устанавливает synchronizableAnimationIds. Реакция на изменения идентификации позволяет разрешить/
///    запретить прием анимации.<br/>
/// - Устанавливает hiddenMode в Original. Реакция на OnRegistered и OnUnregistered позволяет дйостигнуть
///    указанную выше опцию.<br/>
/// <br/>
/// Таким образом, получается что вещатель идентификации должен провоцировать изменения в вещаниях и приемках анимаций.<br/>
/// </summary>
public class BaseAnimationSyncHelper
{
	/// <summary>
	/// Sentinels compared by reference through AnimationState.Reason, so a receiver can tell
	/// whether the state came from an Original or a Surrogate sender.
	/// </summary>
	protected static readonly object AnimationReasonOriginal = new object();
	protected static readonly object AnimationReasonSurrogate = new object();

	public enum HidingMode
	{
		Undefined,
		Original,
		Surrogate
	}
}

public class AnimationSyncHelper<TValue>: BaseAnimationSyncHelper where TValue : Widget, AnimationSyncHelper<TValue>.IEntity<TValue>
{
	private readonly TValue owner;
	private readonly AnimationSyncManagerHelper<TValue> animationSyncManagerHelper;
	/// <summary>
	/// When true, a registered receiver accepts only state whose marker equals the marker it is
	/// already running.
	/// </summary>
	private readonly bool onlySameAnimationsSynced;
	private HashSet<string> synchronizableAnimationIds = new HashSet<string>();
	private bool registered;
	private int appliedEnvironmentId;
	private HidingMode hiddenMode;
	public interface IEntity<TEValue> where TEValue : Widget, AnimationSyncHelper<TEValue>.IEntity<TEValue>
	{
		AnimationSyncHelper<TEValue> AnimationSyncHelper { get; }
	}

	public AnimationSyncHelper(
		TValue owner,
		AnimationSyncManagerHelper<TValue> animationSyncManagerHelper,
		bool onlySameAnimationsSynced = false)
	{
		this.owner = owner;
		this.animationSyncManagerHelper = animationSyncManagerHelper;
		this.onlySameAnimationsSynced = onlySameAnimationsSynced;
	}

	public void OnRegistered(string entityId, int appliedEnvironmentId, HidingMode hiddenMode, IEnumerable<string> synchronizableAnimationIds)
	{
		this.appliedEnvironmentId = appliedEnvironmentId;
		this.hiddenMode = hiddenMode;
		this.synchronizableAnimationIds = new HashSet<string>(synchronizableAnimationIds);
		// The pull happens before registered is set, so ProvideAnimations treats this helper as
		// unregistered and takes the peer's state whatever the mode or marker.
		animationSyncManagerHelper.OnRegistered(owner, entityId, appliedEnvironmentId);
		registered = true;
		TryProvideAnimationToManager();
	}

	public void OnUnregistered()
	{
		registered = false;
		foreach (var node in owner.SelfAndDescendants)
		{
			if (node.Components.TryGet<AnimationBlender>(out var animationBlender))
			{
				animationBlender.ClearBlendings();
			}
		}

		// Forced because registered is now false; the push still happens only in Surrogate mode.
		TryProvideAnimationToManager(true);
	}

	public void OnTrigger() => TryProvideAnimationToManager();

	internal int GetScoreForPossibleProvider(AnimationSyncHelper<TValue> another)
	{
		if(another == this)
		{
			return 0;
		}
		// Same mode means no candidate, except when both are Surrogate and this one is
		// unregistered, which is the case during OnRegistered.
		if (hiddenMode == another.hiddenMode && (hiddenMode != HidingMode.Surrogate || registered))
		{
			return 0;
		}

		// Original peers score 50 and Surrogate peers 100, so a Surrogate wins, while an Undefined
		// peer scores 0 and is never chosen.
		return (another.hiddenMode == HidingMode.Original ? 50 : 0) + (another.hiddenMode == HidingMode.Surrogate ? 100 : 0);
	}

	/// <summary>
	/// Lazy iterator: the environment check and animation times are read on each enumeration, not
	/// at the call. It yields null for an allowed running animation that has no current marker.
	/// </summary>
	internal IEnumerable<AnimationState> GetSynchronizableAnimations(int forEnvironmentId)
	{
		if (appliedEnvironmentId != forEnvironmentId)
		{
			yield break;
		}
		foreach (var animation in owner.Animations)
		{
			if (animation.RunningMarkerId != null && synchronizableAnimationIds.Contains(animation.Id ?? ""))
			{
				var marker = animation.GetCurrentMarker();
				// Offset is time since the marker, clamped at 0. Example: animation time 2.5 with
				// the marker at 2.0 gives 0.5.
				yield return marker == null ? null : new AnimationState(
					animation.Id,
					marker.Id,
					Math.Max(0.0, animation.Time - marker.Time),
					hiddenMode == HidingMode.Original ? AnimationReasonOriginal :
					hiddenMode == HidingMode.Surrogate ? AnimationReasonSurrogate : null);
			}
		}
	}

	internal void ProvideAnimations(IEnumerable<AnimationState> animations, int environmentId)
	{
		if (animations == null || appliedEnvironmentId != environmentId)
		{
			return;
		}
		foreach (var animationState in animations)
		{
			if (animationState == null)
			{
				continue;
			}
			// Accepted when unregistered, or when this is Original and the state did not come from
			// an Original. A registered Surrogate or Undefined helper ignores incoming state.
			if (!registered ||
				hiddenMode == HidingMode.Original && animationState.Reason != AnimationReasonOriginal)
			{
				if (owner.Animations.TryFind(animationState.AnimationId, out var ownerAnimation))
				{
					if (!onlySameAnimationsSynced || !registered || ownerAnimation.RunningMarkerId == animationState.MarkerId)
					{
						var marker = ownerAnimation.Markers.TryFind(animationState.MarkerId);
						if (marker != null)
						{
							// Reached only while unregistered. The marker is restarted and the
							// full offset replayed.
							if (hiddenMode == HidingMode.Surrogate)
							{
								ownerAnimation.TryRun(animationState.MarkerId);
								ownerAnimation.RewindAmount(
									animationState.AnimationTime,
									AnimationExtensions.TriggersInvocationMode.InvokeAlways);
							}
							else
							{
								bool wasRunningChanged = false;
								if (ownerAnimation.RunningMarkerId != animationState.MarkerId)
								{
									ownerAnimation.TryRun(animationState.MarkerId);
									wasRunningChanged = true;
								}

								var ownerMarker = ownerAnimation.GetCurrentMarker();
								if (ownerMarker != null)
								{
									// Example: owner marker at 10.0, sender offset 0.5, owner time
									// 10.2 gives needRewindBy 0.3, so the animation is rewound
									// 0.3.
									double expectedAnimationTime = ownerMarker.Time + animationState.AnimationTime;
									double needRewindBy = expectedAnimationTime - ownerAnimation.Time;

									// Differences within ±0.001 are left alone to avoid constant
									// small corrections.
									if (wasRunningChanged || needRewindBy > 1e-3)
									{
										ownerAnimation.RewindAmount(
											Math.Max(0.0, needRewindBy),
											AnimationExtensions.TriggersInvocationMode.InvokeAlways);
									}
									else if (needRewindBy < -1e-3)
									{
										ownerAnimation.TryRun(animationState.MarkerId);
										ownerAnimation.RewindAmount(
											animationState.AnimationTime,
											AnimationExtensions.TriggersInvocationMode.InvokeAlways);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	private void TryProvideAnimationToManager(bool forced = false)
	{
		if (!registered && !forced)
		{
			return;
		}

		// Only Surrogate helpers broadcast; Original and Undefined helpers only receive.
		if (hiddenMode == HidingMode.Surrogate)
		{
			animationSyncManagerHelper.ProvideAnimation(owner.Id, GetSynchronizableAnimations(appliedEnvironmentId), appliedEnvironmentId);
		}
	}
}

public class AnimationSyncManagerHelper<TValue> where TValue : Widget, AnimationSyncHelper<TValue>.IEntity<TValue>
{
	/// <summary>
	/// Called with an entity id and an action; which widgets the action runs on is decided by that
	/// callback.
	/// </summary>
	private readonly Action<string, Action<TValue>> processValue;

	public AnimationSyncManagerHelper(Action<string, Action<TValue>> processValue)
	{
		this.processValue = processValue;
	}

	public void ProvideAnimation(string id, IEnumerable<AnimationState> animations, int environmentId)
	{
		if (animations == null)
		{
			return;
		}
		// Every receiver gets the same lazy sequence, so each enumeration reads the sender's
		// current animation time.
		processValue(id, item => item.AnimationSyncHelper.ProvideAnimations(animations, environmentId));
	}

	internal void OnRegistered(AnimationSyncHelper<TValue>.IEntity<TValue> entity, string id, int environmentId)
	{
		entity.AnimationSyncHelper.ProvideAnimations(FindBestAnimation(id, environmentId), environmentId);

		// Picks the highest-scoring peer that yields at least one state for the environment. The
		// strict comparison means the first of several equal scores wins, and null is returned
		// when none scores above 0; ProvideAnimations then does nothing.
		IEnumerable<AnimationState> FindBestAnimation(string id, int forEnvironmentId)
		{
			int bestScore = 0;
			IEnumerable<AnimationState> characterAnimation = null;
			processValue(
				id,
				processedEntity =>
				{
					int score = entity.AnimationSyncHelper.GetScoreForPossibleProvider(processedEntity.AnimationSyncHelper);
					if (score <= bestScore)
					{
						return;
					}
					var animations = processedEntity.AnimationSyncHelper.GetSynchronizableAnimations(forEnvironmentId);
					// Any() enumerates the sequence once just to test it, and a null entry still
					// counts as an element.
					if (animations == null || !animations.Any())
					{
						return;
					}
					bestScore = score;
					characterAnimation = animations;
				});
			return characterAnimation;
		}
	}
}
