/*
 * Writes the player's current quest currency into every INumberAcceptor found through a reference
 * helper. It keeps those values current while the owner is in game. A fill-state helper drives the
 * cycle: starting it subscribes to QuestManager, and each change notification refills the
 * acceptors through FillStateInner. Stopping it, when the owner leaves the game, runs OnCleanState
 * and unsubscribes. The constructor must create the reference helper before CtorPartial, because
 * CtorPartial wires that helper to the fill helper's change callback.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Quests/")]
	[TangerineTooltip("Передает текущее количество квестовой валюты у игрока в NumberAcceptor.\n" +
	                  "\n" +
	                  "Sends the current amount of the player's quest currency to NumberAcceptor.")]
	public class QuestCurrencyToNumberAcceptorComponent : CitronComponent<QuestCurrencyToNumberAcceptorComponent>
	{
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> _fillStateHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> _numberAcceptorReferenceHelper;

		public QuestCurrencyToNumberAcceptorComponent()
		{
			_numberAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "",
				ReferenceTargetPathTypeEnum.Relative, false, true, "", null, null, null);
			CtorPartial();
		}

		private void CtorPartial()
		{
			// The fill, start and clean callbacks handed over here are the methods below.
			// Subscribing and unsubscribing therefore happen only when the helper decides to start
			// or clean its state.
			_fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false,
				FillStateInner, OnStartState, OnCleanState, null, null);
			// Passing the fill helper's change callback to the reference helper connects the
			// reference helper to the same refresh path that quest changes use.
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

			// Being owned is not enough: an owner that is not in game, or no owner at all, stops
			// the helper. This drops the QuestManager subscription.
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
		/// The animated flag is not used. Every referenced acceptor gets the same value, and with
		/// no acceptors nothing is written.
		/// </summary>
		private void FillStateInner(bool animated)
		{
			foreach (var acceptor in _numberAcceptorReferenceHelper.EnumerateReferencedInstances())
			{
				acceptor.Number = QuestManager.Instance.QuestCurrency;
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> NumberAcceptorReference
		{
			get { return _numberAcceptorReferenceHelper; }
			// SyncSetWith copies into the existing helper, so the Resetup wiring made in the
			// constructor stays on the instance in use.
			set { _numberAcceptorReferenceHelper.SyncSetWith(value); }
		}
	}
}
