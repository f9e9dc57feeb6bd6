/*
 * Single registry of static item widgets keyed by item id, created once through Activate. It keeps
 * a per-id hide counter that LockContext tokens decrement. Two registries, blocked and reserved,
 * together form the busy set. Registration gives a widget its id, the environment id and its
 * current hidden state, and only widgets in Original hiding mode raise the primary register,
 * unregister and tap events.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Animations;
using Cyvinix.Core1.Common.Registrator;
using JetBrains.Annotations;

namespace Robot.Layer3.Common.World.Items
{
	[PublicAPI]
	public class ItemsManager : SimpleGroupRegistrator<string, StaticItemWidget>
	{
		public static ItemsManager Instance { get; private set; }
		
		public readonly AnimationSyncManagerHelper<StaticItemWidget> AnimationSyncManagerHelper;
		
		/// <summary>
		/// Hide count per item id; an item stays hidden while its count is above zero.
		/// </summary>
		private readonly Dictionary<string, int> hiddenItems;
		private readonly StaticItemsRegistry blockedItems;
		private readonly StaticItemsRegistry reservedItems;
		private readonly IStaticItemEnvironment environment;

		public event Action<IStaticItem> PrimaryItemRegistered;
		public event Action<IStaticItem> PrimaryItemUnregistered;
		
		public event Action<IStaticItem> ItemTapped;

		private ItemsManager(IStaticItemEnvironment environment)
		{
			this.environment = environment;
			hiddenItems = new Dictionary<string, int>();
			StaticItemWidget.Tapped += RaiseItemTapped;
			blockedItems = new StaticItemsRegistry();
			reservedItems = new StaticItemsRegistry();
			AnimationSyncManagerHelper 
				= new AnimationSyncManagerHelper<StaticItemWidget>(ProcessValue);
		}

		public class LockContext 
		{
			private readonly string itemId;
			private readonly ItemsManager itemsManager;
			/// <summary>
			/// Makes Free take effect once, so one token releases at most one hide.
			/// </summary>
			private bool used;
			
			public LockContext(string itemId, ItemsManager itemsManager)
			{
				this.itemId = itemId;
				this.itemsManager = itemsManager;
			}
			
			public void Free()
			{
				if (used) return;
				used = true;
				itemsManager.RemoveHiddenItem(itemId);
			}
		}

		public override void Register(string itemId, StaticItemWidget itemWidget)
		{
			base.Register(itemId, itemWidget);
			
			var envId = environment.GetEnvironmentId();
			itemWidget.OnRegistered(itemId, envId);
			
			// A widget registered while its id is hidden starts hidden; it is visible only when
			// the id has no entry or a count of 0.
			var shouldBeVisible = !hiddenItems.TryGetValue(itemId, out var value) || value == 0;
			itemWidget.ProvideHiddenState(shouldBeVisible);
			
			if (itemWidget.ExternalHiddenMode == StaticItemWidget.ExternalHidingMode.Original)
				PrimaryItemRegistered?.Invoke(itemWidget);
		}

		public override void Unregister(string itemId, StaticItemWidget item)
		{
			base.Unregister(itemId, item);
			
			item.OnUnregistered();
			
			if (item.ExternalHiddenMode == StaticItemWidget.ExternalHidingMode.Original)
				PrimaryItemUnregistered?.Invoke(item);
		}

		/// <summary>IStaticItem is supplied instead of StaticItemWidget, because some of those
		/// are added right to root of the scene, and in the case the root only will be stored</summary>
		public IEnumerable<IStaticItem> EnumerateBusyItems()
		{
			foreach (var item in blockedItems.EnumerateItems())
				yield return item;
			foreach (var item in reservedItems.EnumerateItems())
				yield return item;
		}

		public bool IsBlocked(StaticItemWidget item)
		{
			return blockedItems.IsRegistered(item);
		}

		public bool IsBusy(StaticItemWidget item)
		{
			return blockedItems.IsRegistered(item) || reservedItems.IsRegistered(item);
		}

		public void AddHiddenItem(string itemId, ref LockContext lockContext)
		{
			// The caller must pass an empty slot, which receives the token that later undoes this
			// hide.
			if (lockContext != null) 
				throw new InvalidOperationException("Passed lockContext must be null");
			
			hiddenItems.TryGetValue(itemId, out var value);
			hiddenItems[itemId] = value + 1;
			lockContext = new LockContext(itemId, this);
			
			// Pushes the hidden state to the id's widgets on each call, even when the id was
			// already hidden.
			OnHiddenStateChanged(itemId, false);
		}
		
		public void AddBlockedItem(StaticItemWidget item, ref StaticItemsRegistry.BlockContext blockContext)
		{
			blockedItems.AddItem(item, ref blockContext);
		}
		
		public void AddReservedItem(StaticItemWidget item, ref StaticItemsRegistry.BlockContext blockContext)
		{
			reservedItems.AddItem(item, ref blockContext);
		}

		private void RemoveHiddenItem(string itemId)
		{
			if (!hiddenItems.TryGetValue(itemId, out var value)) return;
			// Counts above one are only decremented: after two hides, the first Free leaves 1 and
			// the second makes the item visible.
			if (value > 1)
			{
				hiddenItems[itemId] = value - 1;
				return;
			}

			// The widgets are shown before the entry is removed.
			OnHiddenStateChanged(itemId, true);
			hiddenItems.Remove(itemId);
		}

		private void OnHiddenStateChanged(string itemId, bool newHiddenState)
		{
			ProcessValue(itemId, item => item.ProvideHiddenState(newHiddenState));
		}

		private void RaiseItemTapped(StaticItemWidget itemWidget)
		{
			// Taps on widgets that are not in Original mode are not forwarded.
			if (itemWidget.ExternalHiddenMode == StaticItemWidget.ExternalHidingMode.Original)
				ItemTapped?.Invoke(itemWidget);
		}

		public static void Activate(IStaticItemEnvironment staticItemEnvironment)
		{
			if (Instance != null)
				throw new InvalidOperationException("ItemsManager already activated");

			Instance = new ItemsManager(staticItemEnvironment);
		}
	}
}
