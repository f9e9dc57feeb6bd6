using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	///  <usage language="ru">
	///	Добавьте компонент CloseFragmentOnConditionComponent к любому виджету в составе фрагмента, на закрытие которого любого из родительских фрагментов нужно наложить условия.
	///	В панели свойств компонента во вкладке Conditions нужно выбрать расширения условия и указать их настройки.
	///	
	///	Расширения условия, готовые для использования в системе: JamAvailabilityCondition, ParameterThresholdCondition, RandomCondition
	///  </usage>
	///  
	///  <usage language="en">
	///	Add the CloseFragmentOnConditionComponent comonent to any widget within a fragment on the closure of which any of the parent fragments should be subjected to conditions.
	///	In the properties panel of the component, in the Conditions tab, select condition extensions and specify their settings.
	///	
	///	Condition extensions that are ready to be used in the system: JamAvailabilityCondition, ParameterThresholdCondition, RandomCondition
	///  </usage>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Input/")]
    [TangerineTooltip(
		"Закрыть первый попавшийся вверх по иерархии фрагмент в зависимости от условия."
		+ "\n\nClose the first fragment up the hierarchy, depending on the condition."
		)]
    public partial class CloseFragmentOnConditionComponent: CitronComponent<CloseFragmentOnConditionComponent>
	{
		private readonly FillStateHelper fillStateHelper;
		private IConditionsSubscription subscription;

		[YuzuMember]
		[TangerineStaticProperty]
		public AvailabilityConditions CloseConditions { get => closeConditions; [Obsolete("Yuzu Only")] set => closeConditions = value; }
		private AvailabilityConditions closeConditions = new AvailabilityConditions();

		public CloseFragmentOnConditionComponent() :
			base()
		{
			fillStateHelper = new FillStateHelper(false, true, false,
												FillState,
												OnStartState,
												OnCleanState
												);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// The helper runs only while the owner is in the game. It is stopped when the owner is
			// gone or out of the game.
			if(Owner is {} && IsInGamePattern.IsInGame(Owner))
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		private void FillState(bool animated)
		{
			// The fragment closes only when a subscription exists and its conditions pass. Without
			// a subscription, nothing ever closes.
			if(subscription is {} && subscription.Check())
			{
				// Only the nearest enclosing fragment is removed. If there is none, nothing
				// happens.
				Fragment.FindClosestFragmentFor(Owner)?.RemoveFromActivity();
			}
		}

		/// <summary>
		/// The conditions are looked up from the owner, and every change of them refills.
		/// </summary>
		private void OnStartState()
		{
			CloseConditions.Subscribe(out subscription, () => fillStateHelper.ModelChanged(), new DefaultNodesContextSeeker(Owner));
		}

		private void OnCleanState()
		{
			// Cleanup unsubscribes from the conditions, so they stop being tracked after the
			// helper stops.
			subscription?.Unsubscribe();
		}
	}
}
