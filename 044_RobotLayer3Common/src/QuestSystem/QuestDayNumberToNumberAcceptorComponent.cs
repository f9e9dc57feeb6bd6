/*
 * Writes the current quest day number from QuestManager into every INumberAcceptor reached through
 * a reference helper. It keeps those values current while the owner is in game. A fill-state
 * helper, started on build and on owner changes, subscribes to QuestManager, and on each change
 * notification FillStateInner refills the acceptors. Stopping it unsubscribes. The reference
 * helper has to exist before CtorPartial runs, because CtorPartial connects it to the fill
 * helper's change callback.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineRegisterComponent]

	[TangerineMenuPath("Quests/")]
	[TangerineTooltip("Передает номер текущего квестового дня в NumberAcceptor.\n" +
	                  "\n" +
	                  "Passes the number of the current quest day to NumberAcceptor.")]
	public class QuestDayNumberToNumberAcceptorComponent : CitronComponent<QuestDayNumberToNumberAcceptorComponent>
	{
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> _fillStateHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> _numberAcceptorReferenceHelper;

		public QuestDayNumberToNumberAcceptorComponent()
		{
			_numberAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "",
				ReferenceTargetPathTypeEnum.Relative, false, true, "", null, null, null);
			CtorPartial();
		}

		private void CtorPartial()
		{
			// Subscribing and unsubscribing are done only through the start and clean callbacks
			// passed here, so they follow the helper's start and stop calls.
			_fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false,
				FillStateInner, OnStartState, OnCleanState, null, null);
			// The reference helper reports through the fill helper's own change callback, the same
			// one that quest changes use.
			_numberAcceptorReferenceHelper.Resetup(null, null, _fillStateHelper.ModelChangedForSubscription);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			_fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// The helper is stopped when there is no owner or the owner is not in game, so no
			// QuestManager subscription is held then.
			if (Owner?.IsInGame() == true)
			{
				_fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				_fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		private void OnStartState()
		{
			QuestManager.Instance.Subscribe(_fillStateHelper.ModelChangedForSubscription);
		}

		private void OnCleanState()
		{
			QuestManager.Instance.Unsubscribe(_fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// The animated flag is ignored. NumberAcceptorReference returns the same helper instance
		/// as the field, and with no referenced acceptors nothing is written.
		/// </summary>
		private void FillStateInner(bool animated)
		{
			foreach (var acceptor in NumberAcceptorReference.EnumerateReferencedInstances())
			{
				acceptor.Number = QuestManager.Instance.CurrentQuestDayNumber;
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public LimeReferenceHelper<INumberAcceptor> NumberAcceptorReference
		{
			get { return _numberAcceptorReferenceHelper; }
			// SyncSetWith copies the loaded settings into the existing readonly helper, which
			// keeps the Resetup wiring made in the constructor.
			[System.Obsolete("Yuzu Only")]
			set { _numberAcceptorReferenceHelper.SyncSetWith(value); }
		}
	}
}
