/*
 * Passes when the chosen entities-list provider is missing or yields no entities. The provider set
 * in the property is used first; failing that, the context seeker is asked for one. The
 * subscription re-checks the condition each time the provider's Changed helper fires. The check
 * counts the provider's entities on every evaluation.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using System;
using System.Linq;

namespace Cyvinix.Core1.Common.EntitiesLists
{
	[TangerineMenuPath("Entities List/")]
	[TangerineTooltip(@"Условие проходит, если EntitiesListProvider не найден или
в списке его сущностей ничего нет. Полезно, чтобы показывать
уникальное стостояние окна, когда в нем ничего нет.
Если EntitiesListProvider, то будет задействован поиск
ближайшего возможного источника EntitiesListProvider рядом и
вверх по иерархии.

The condition is passed if the EntitiesListProvider
is not specified or there is nothing in the list of its entities.
Useful to show the unique state of a window when there is nothing in it.
If EntitiesListProvider, then search for the closest possible source
of EntitiesListProvider near and up the hierarchy will be used.")]
	public class ConditionEmptyEntitiesList : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// The provider is resolved once, at subscribe time. A provider assigned or found later
			// is not picked up until Subscribe is called again.
			var useProvider = EntitiesListProvider ?? contextSeeker?.FindContext<IEntitiesListProvider>();
			new DelegatableNaiveConditionSubscription(out subscription,
				holder => { useProvider?.Changed.Subscribe(ref holder.Subscription, null, onChanged); },
				 (out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					// With no provider, the count falls back to 0 and the condition passes.
					// Otherwise Count() walks the whole enumeration, so a provider that yields 3
					// entities fails the check.
					return (useProvider?.EnumerateEntities().Count() ?? 0) == 0;
				},
				holder => { holder.Subscription?.Unsubscribe(); }
			).Start();
		}

		/// <summary>
		/// Backing field for the serialized provider; it is read on each Subscribe call.
		/// </summary>
		private IEntitiesListProvider entitiesListProvider;
		[YuzuMember, TangerineStaticProperty]
		[TangerineTooltip(@"Источник списка сущностей.

Entity list source.")]
		public IEntitiesListProvider EntitiesListProvider
		{
			get { return entitiesListProvider; }
			[Obsolete("Yuzu Only")] set { entitiesListProvider = value; }
		}
	}
}
