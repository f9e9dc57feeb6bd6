/*
 * Gives item views their quest progress and skin id, read live from the quest manager and player
 * inventory singletons. Callers can also subscribe to changes of either value for a given item id.
 * Each kind of change goes through its own adapter over the matching singleton's change event.
 * Subscribe and unsubscribe calls pass the same item id and delegate.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;
using Robot.Layer3.Common.World.Items;

namespace Robot.Layer4.Common
{
	public class ProgressProvider : IItemDataProvider
	{
		private readonly LegacySubscriptionHelperAdapter<string> skinLegacySubscriptionHelperAdapter;

		private readonly LegacySubscriptionHelperAdapter<string> progressLegacySubscriptionHelperAdapter;

		/// <summary>
		/// Both singletons must already exist here, since their change events are captured once at
		/// construction.
		/// </summary>
		public ProgressProvider()
		{
			this.skinLegacySubscriptionHelperAdapter = new LegacySubscriptionHelperAdapter<string>(PlayerInventory.Instance.ItemSkinChanged);
			this.progressLegacySubscriptionHelperAdapter = new LegacySubscriptionHelperAdapter<string>(QuestManager.Instance.ItemProgressChanged);
		}

		public int GetProgress(string itemId)
		{
			return QuestManager.Instance.GetItemProgress(itemId);
		}

		public string GetSkinId(string itemId)
		{
			return PlayerInventory.Instance.GetItemSkinId(itemId);
		}

		public void SubscribeOnProgress(string itemId, Action<string> onChanged)
		{
			this.progressLegacySubscriptionHelperAdapter.Subscribe(itemId, onChanged);
		}

		public void UnsubscribeOnProgress(string itemId, Action<string> onChanged)
		{
			this.progressLegacySubscriptionHelperAdapter.Unsubscribe(itemId, onChanged);
		}

		public void SubscribeOnSkin(string itemId, Action<string> onChanged)
		{
			this.skinLegacySubscriptionHelperAdapter.Subscribe(itemId, onChanged);
		}

		public void UnsubscribeOnSkin(string itemId, Action<string> onChanged)
		{
			this.skinLegacySubscriptionHelperAdapter.Unsubscribe(itemId, onChanged);
		}
	}
}
