/*
 * Exposes a shop bundle's state as a string, taking the bundle from the nearest ShopItemComponent
 * found through the context seeker. The value is read again each time that component raises
 * ShopBundleChanged. It holds the name of the state, or "Absent" when the manager has no item for
 * the bundle.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.ShopSystem
{
	[TangerineTooltip(@"Нужен для проксирования состояния бандла в магазине.

Needed to proxy the state of the bundle in the store.")]
	public class ShopBundleStateProvider : IStateProvider
	{
		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates => EnumExtensions.EnumToJoinString<ShopManager.ShopBundleState>(", ") + ", Absent";

		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			var node = contextSeeker?.FindContext<ShopItemComponent>();
			// Without a component, subscription stays null and nothing is started, so the caller
			// gets no updates.
			if (node == null)
			{
				subscription = null;
				return;
			}
			
			new DelegatableNaiveResultSubscription<string>(out subscription,
					(holder) => { node.ShopBundleChanged.Subscribe(ref holder.Subscription, null, onChanged); },
					() => ShopManager.Instance.GetBundleItem(node.RealShopBundleId)?.State.ToString("G") ?? "Absent",
					(holder) => { holder.Subscription.Unsubscribe(); }
				)
				.Start();
		}
	}
}
