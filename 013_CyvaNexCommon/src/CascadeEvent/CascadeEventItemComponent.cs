/*
 * Binds a UI node to the current cascade event item from CascadeEventManager, pushing its score,
 * stage target, stage and total rewards, and stage type animation into the nodes named by the
 * reference helpers. Refreshing runs through FillState, which also decides whether per-frame timer
 * updates are needed; OnUpdate then refreshes only the timer while that flag is set.
 * fillStateHelper is started or stopped as the owner enters or leaves the game. Editor-facing
 * properties wrap private helpers, and IPropertyLocker locks them against external edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineRegisterComponent, TangerineMenuPath("CascadeEvent/")]
	[TangerineTooltip("Компонент, отображающий текущее состояния Каскадного ивента.\nA component that displays the current state of the Cascading Event.")]
	public partial class CascadeEventItemComponent : CitronComponent<CascadeEventItemComponent>, IPropertyLocker
	{
		[YuzuMember]
		[TangerineTooltip("Использовать ли CommonTransitionId в отображении данных о ивенте.\n\nWhether to use CommonTransitionId in displaying event data.")]
		public bool IsForView
		{
			get => _isForView;
			[System.Obsolete("Yuzu Only")] set => _isForView = value;
		}
		/// <summary>
		/// Defaults to true, so a freshly created component passes true to
		/// CascadeEventManager.GetItem unless the serialized value says otherwise.
		/// </summary>
		private bool _isForView = true;
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на NumberAcceptor, отображающий время до конца события.\nA reference to a NumberAcceptor that displays the time until the end of the event.")]
		[Obsolete("Yuzu Only") ]
		public LimeReferenceHelper<INumberAcceptor> TimerReference
		{
			get => timerReferenceHelper;
			// Copies the incoming helper's reference into the readonly helper created in the
			// constructor rather than replacing it, so the field keeps its owner binding; the
			// other reference properties do the same.
			set => timerReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на NumberAcceptor, отображающий количество собранных очков.\nA reference to a NumberAcceptor displaying the number of points collected.")]
		[Obsolete("Yuzu Only") ]
		public LimeReferenceHelper<INumberAcceptor> ScoreReference
		{
			get => scoreReferenceHelper;
			set => scoreReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на NumberAcceptor, отображающий целевое количество очков.\nA reference to a NumberAcceptor displaying the number of target points.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> TargetScoreReference
		{
			get => targetScoreReferenceHelper;
			set => targetScoreReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на RewardComponent, отображающий награды за текущий этап.\nA reference to a RewardComponent displaying the rewards for the current stage.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IRewardComponent> CurrentStageRewardReference
		{
			get => currentStageRewardReferenceHelper;
			set => currentStageRewardReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на RewardComponent, отображающий награды за всю секвенцию.\nA reference to a RewardComponent displaying the rewards for the sequence.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IRewardComponent> SequenceRewardReference
		{
			get => sequenceRewardReferenceHelper;
			set => sequenceRewardReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineTooltip("Имя анимации, в которой запустится маркер со значением TypeName из стратегии этапа\nкаскадного ивента.\n\nThe name of the animation that will run the marker with the TypeName value from the strategy for\nthe cascade event stage.")]
		[Obsolete("Yuzu Only")]
		public string TypeAnimationHelper
		{
			get => selectTypeAnimationHelper.DisplayAnimationId;
			set => selectTypeAnimationHelper.DisplayAnimationId = value;
		}
		
		private FillStateHelper fillStateHelper;
		private ISubscription managerSubscription;
		/// <summary>
		/// Set by FillState only when at least one timer node is referenced, so OnUpdate does no
		/// work for components without a timer.
		/// </summary>
		private bool updateRequired;
		/// <summary>
		/// The last item returned by the manager, passed back into each GetItem call and
		/// overwritten with the result; null means no current event.
		/// </summary>
		private CascadeEventManager.Item reusableItem;

		private readonly LimeReferenceHelper<INumberAcceptor> timerReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> scoreReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> targetScoreReferenceHelper;
		private readonly LimeReferenceHelper<IRewardComponent> currentStageRewardReferenceHelper;
		private readonly LimeReferenceHelper<IRewardComponent> sequenceRewardReferenceHelper;
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectTypeAnimationHelper;

		public CascadeEventItemComponent()
		{
			timerReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Timer");
			scoreReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "CurrentScore");
			targetScoreReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "TargetScore");
			
			currentStageRewardReferenceHelper = new LimeReferenceHelper<IRewardComponent>(this, "CurrentReward");
			sequenceRewardReferenceHelper = new LimeReferenceHelper<IRewardComponent>(this, "TotalReward");
			// Owner may not be set yet at construction, which is why OnOwnerChanged hands the real
			// owner to this helper later.
			selectTypeAnimationHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(Owner, "CascadeEventType");
			
			// Partial hook for initialization defined elsewhere in this partial class.
			CtorPartial();
		}

		public IEnumerable<(string key, object val)> TangerineListAnimationIds() =>
			selectTypeAnimationHelper.TangerineListAnimationIds();
		
		public IEnumerable<(string key, object val)> TangerineListMarkerIds() =>
			selectTypeAnimationHelper.TangerineListMarkerIds();
		
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// Comparing to true treats a null Owner the same as an owner that is not in game, so
			// the helper is stopped.
			if(Owner?.IsInGame() == true)
				fillStateHelper.Start();
			else
				fillStateHelper.Stop();
		}

		protected override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);
			
			if(!updateRequired)
				return;
			
			// The item is re-fetched every frame so the remaining time stays current, not just the
			// value captured by the last FillState.
			reusableItem = CascadeEventManager.Instance.GetItem(IsForView, reusableItem);
			
			foreach(var timer in timerReferenceHelper.EnumerateReferencedInstances())
				timer.Number = reusableItem?.AvailabilityLeftTime?.TotalSeconds ?? -1;
		}

		void FillState(bool animated)
		{
			// Cleared first so an early return on a missing item also stops the per-frame timer
			// refresh.
			updateRequired = false;
			
			reusableItem = CascadeEventManager.Instance.GetItem(IsForView, reusableItem);

			if(reusableItem == null)
				return;

			foreach(var scoreReference in scoreReferenceHelper.EnumerateReferencedInstances())
				scoreReference.Number = reusableItem.CurrentScore;

			foreach(var targetScoreReference in targetScoreReferenceHelper.EnumerateReferencedInstances())
				targetScoreReference.Number = reusableItem.CurrentStage?.TargetScore ?? 0;

			foreach(var stageReward in currentStageRewardReferenceHelper.EnumerateReferencedInstances())
				stageReward.ProvideType(reusableItem.CurrentStage?.RewardType);
			
			foreach(var sequenceReward in sequenceRewardReferenceHelper.EnumerateReferencedInstances())
				sequenceReward.ProvideType(reusableItem.TotalRewardType);
			
			// Runs the marker named by the stage target's Id in the animation chosen through
			// TypeAnimationHelper; a null stage passes null.
			selectTypeAnimationHelper.TryRunAnimation(reusableItem.CurrentStage?.TargetDescription.Id);
			
			// Timer updates are enabled only when a current item exists and at least one timer
			// node is referenced.
			updateRequired = timerReferenceHelper.EnumerateReferencedInstances().Any();
		}
		
		private void OnCleanState()
		{
			// Safe on repeated calls: the null check and reset make a second call a no-op.
			managerSubscription?.Unsubscribe();
			managerSubscription = null;
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			selectTypeAnimationHelper.OnOwnerChanged(Owner);
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Internal edits are never locked; only external ones reach the list below.
			if(!isExternal)
				return false;
			switch(propertyName)
			{
				case nameof(TimerReference):
				case nameof(ScoreReference):
				case nameof(TargetScoreReference):
					
				case nameof(CurrentStageRewardReference):
				case nameof(SequenceRewardReference):
					
				case nameof(TypeAnimationHelper):
					// All six editor-facing properties fall through to this shared return, so each
					// is locked for external edits.
					return true;
				default:
					return false;
			}
		}
	}
}
