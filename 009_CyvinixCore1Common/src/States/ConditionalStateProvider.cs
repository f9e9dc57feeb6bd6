/*
 * Reports a state id chosen from an ordered list of state descriptions, each with optional
 * availability conditions. Subscribe hands three delegates to DelegatableNaiveResultSubscription:
 * the first subscribes to every description's conditions, the second returns the id of the first
 * description whose conditions are absent or pass, falling back to DefaultStateId, and the third
 * unsubscribes them all. Condition changes are forwarded to onChanged only after setup has
 * finished, and one notification follows setup so the caller can read an initial value.
 */
namespace Cyvinix.Core1.Common.States
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using global::Yuzu;

	[TangerineTooltip("Позволяет задать свой список состяний, где каждое состояние\nможет стать активным только в случае прохождения заданных условий.\nПри этом в случае, если несколько состояний проходят по условиям,\nто активным считается первое в списке.\nAllows you to set your own list of states, where each state can\nbecome active only if the specified conditions are met. In this case,\nif several states pass according to the conditions, then the first\nin the list is considered active.")]
	public class ConditionalStateProvider : IStateProvider
	{
		/// <summary>
		/// The attribute names GetIdForTangerine, which supplies each item's StateId as its text.
		/// </summary>
		[TangerineToStringUsingMethod("GetIdForTangerine")]
		public sealed class ConditionalStateDescription
		{
			private string stateId;
			private AvailabilityConditions conditions;

			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineTooltip("Идентификатор состояния\nState id")]
			public string StateId
			{
				get { return stateId; }
				[Obsolete("Yuzu Only")]
				set { stateId = value; }
			}

			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineTooltip("Условия, которые должны проходить, чтобы состояние\nмогло считаться активным. Если null - то проходят.\nConditions that must pass for the state to be considered\nactive. If null then pass.")]
			public AvailabilityConditions Conditions
			{
				get { return conditions; }
				[Obsolete("Yuzu Only")]
				set { conditions = value; }
			}

			[Obsolete("Tangerine Only")]
			public static string GetIdForTangerine(ConditionalStateDescription source)
			{
				return source.StateId;
			}
		}

		/// <summary>
		/// The subscription stays null when the description has no conditions, and such an entry
		/// always counts as passing.
		/// </summary>
		private class StateSubscription
		{
			public readonly ConditionalStateDescription StateDescription;
			public IConditionsSubscription Subscription;

			public StateSubscription(ConditionalStateDescription stateDescription)
			{
				StateDescription = stateDescription;
			}
		}

		private List<ConditionalStateDescription> statesList = new List<ConditionalStateDescription>();
		private string defaultStateId = "Undefined";

		void IStateProvider.Subscribe(
			out IResultSubscription<string> subscription,
			Action onChanged,
			IContextSeeker contextSeeker)
		{
			// The three delegates share this list, and each Subscribe call builds its own.
			List<StateSubscription> subscriptions = new List<StateSubscription>();

			// Condition callbacks raised while the subscriptions are being set up are not
			// forwarded, because this flag is set only after Start returns.
			bool created = false;

			new DelegatableNaiveResultSubscription<string>(out subscription,
				_ =>
				{
					foreach (ConditionalStateDescription stateDescription in StatesList)
					{
						StateSubscription stateSubscription = new StateSubscription(stateDescription);
						subscriptions.Add(stateSubscription);

						stateDescription.Conditions?.Subscribe(
							out stateSubscription.Subscription,
							() =>
							{
								if (created)
								{
									onChanged?.Invoke();
								}
							},
							contextSeeker);
					}
				},
				() => subscriptions.FirstOrDefault(stateSubscription =>
				                                   stateSubscription.Subscription == null ||
				                                   stateSubscription.Subscription.Check())?.StateDescription.StateId ??
				      DefaultStateId,
				_ =>
				{
					foreach (StateSubscription stateSubscription in subscriptions)
					{
						stateSubscription.Subscription?.Unsubscribe();
					}
					
					// After clearing, the result delegate finds no entries and falls back to
					// DefaultStateId.
					subscriptions.Clear();
				})
			.Start();

			created = true;
			// One notification after setup covers any changes that were suppressed during it.
			onChanged?.Invoke();
		}
		
		[TangerineStaticProperty]
		[TangerineInspect]
		[TangerineReadOnly]
		public string AvailableStates => "<see StatesList>";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Список идентификаторов состояний и соответствующих условий, которые и будет отдавать этот StateProvider.\nA list of state identifiers and corresponding conditions that this StateProvider will return.")]
		public List<ConditionalStateDescription> StatesList
		{
			get { return statesList; }
			[Obsolete("Yuzu Only")]
			private set { statesList = value; }
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Идентификатор состояния, когда ни одно условие из списка StatesList не проходит.\nState identifier when no condition in the StatesList passes.")]
		public string DefaultStateId
		{
			get { return defaultStateId; }
			[Obsolete("Yuzu Only")]
			set { defaultStateId = value; }
		}
	}
}
