/*
 * Describes a reward as visible and invisible reward items plus a placeholder id and mode. It can
 * be merged with other reward types and shown as an entity list of its visible items. Instances
 * from the public constructor or deserialization serve as templates. BuildForApplying makes a
 * separate instance from each item's own BuildForApplying result, and only that instance may call
 * TryApply, which applies its items once.
 */
namespace Cyvinix.Core2.Common.RewardSystem
{
	using System;
	using System.Collections.Generic;

	using Yuzu;

	using Lime;

	using Cyvinix.Core1.Common.EntitiesLists;
	using Cyvinix.Core1.Common.Utils;

	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	public sealed partial class RewardType : IMergeableEntity, IEntitiesListProvider, IListEntity
	{
		/// <summary>
		/// Set only through the private constructor used by BuildForApplying; TryApply throws when
		/// it is false.
		/// </summary>
		readonly bool applyAllowed;
		bool applied;
		/// <summary>
		/// Set by MergeWith; tells BuildForApplying to collapse items that can merge with each
		/// other.
		/// </summary>
		bool wasMerged;

		SubscriptionHelper IEntitiesListProvider.Changed { get; }
		string IListEntity.EntityId => Id;

		public RewardType()
		{
			items = new List<IRewardItem>();
			invisibleItems = new List<IRewardItem>();
			mode = new EntityModeDescription();
		}

		RewardType(bool applyAllowed) : this()
		{
			this.applyAllowed = applyAllowed;
		}

		public bool TryApply()
		{
			if (!applyAllowed)
			{
				throw new InvalidOperationException("Can not Apply for RewardType which is not BuildForApplying");
			}
			if (applied)
			{
				return false;
			}

			applied = true;
			// Invisible items are applied before visible ones; a second call returns false without
			// applying anything.
			foreach (IRewardItem invisibleItem in InvisibleItems)
			{
				invisibleItem.Apply();
			}
			foreach (IRewardItem item in Items)
			{
				item.Apply();
			}

			return true;
		}

		public RewardType BuildForApplying()
		{
			if (applyAllowed)
			{
				return this;
			}

			// The copy takes PlaceholderId, Mode and freshly built items but not Id, which stays
			// null on it.
			RewardType applyingRewardType = new RewardType(applyAllowed: true);
			applyingRewardType.PlaceholderId = PlaceholderId;
			applyingRewardType.Mode = Mode;
			foreach (IRewardItem item in Items)
			{
				applyingRewardType.Items.Add(item.BuildForApplying());
			}
			foreach (IRewardItem invisibleItem in InvisibleItems)
			{
				applyingRewardType.InvisibleItems.Add(invisibleItem.BuildForApplying());
			}

			if (wasMerged)
			{
				// Each later item that merges into item i is removed, and j runs from the end so
				// RemoveAt shifts only entries already checked. Example: for [A, B, C] where A
				// accepts C, j = 2 removes C and j = 1 keeps B, giving [A, B].
				for (int i = 0; i < applyingRewardType.Items.Count; ++i)
				{
					IRewardItem item = applyingRewardType.Items[i];
					for (int j = applyingRewardType.Items.Count - 1; j > i; --j)
					{
						IRewardItem anotherItem = applyingRewardType.Items[j];
						if (item.TryMergeWith(anotherItem))
						{
							applyingRewardType.Items.RemoveAt(j);
						}
					}
				}

				for (int i = 0; i < applyingRewardType.InvisibleItems.Count; ++i)
				{
					IRewardItem item = applyingRewardType.InvisibleItems[i];
					for (int j = applyingRewardType.InvisibleItems.Count - 1; j > i; --j)
					{
						IRewardItem anotherItem = applyingRewardType.InvisibleItems[j];
						if (item.TryMergeWith(anotherItem))
						{
							applyingRewardType.InvisibleItems.RemoveAt(j);
						}
					}
				}
			}

			return applyingRewardType;
		}

		void IMergeableEntity.MergeWith(IMergeableEntity entity)
		{
			RewardType mergeTarget = entity as RewardType;
			if (mergeTarget == null)
			{
				return;
			}

			// The existing PlaceholderId wins; the other one is taken only when this one is null.
			if (PlaceholderId == null)
			{
				PlaceholderId = mergeTarget.PlaceholderId;
			}
			EntitiesMerging.MergeEntities(Mode, mergeTarget.Mode);

			// Each incoming item is merged into the first existing item that accepts it; otherwise
			// its CloneForMerge result is appended.
			foreach (IRewardItem item in mergeTarget.Items)
			{
				bool merged = false;
				foreach (IRewardItem anotherItem in Items)
				{
					if (anotherItem.TryMergeWith(item))
					{
						merged = true;
						break;
					}
				}

				if (!merged)
				{
					Items.Add(item.CloneForMerge());
				}
			}

			foreach (IRewardItem invisibleItem in mergeTarget.InvisibleItems)
			{
				//by the way cross-merge mode doesn't work too (Items - InvisibleItems; visibleItems - invisibleItems)
				bool merged = false;
				foreach (IRewardItem anotherItem in InvisibleItems)
				{
					if (anotherItem.TryMergeWith(invisibleItem))
					{
						merged = true;
						break;
					}
				}

				if (!merged)
				{
					InvisibleItems.Add(invisibleItem.CloneForMerge());
				}
			}

			wasMerged = true;
		}

		IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
		{
			// Only visible items are listed; invisible items never reach the entities list.
			return Items;
		}

		IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
		{
			return IListEntity.AfterType.None;
		}

		string id;
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Под этим идентификатором этот RewardType будет сохраняться и идентифицироваться в различных менеджерах\n"
			+ "Under this ID, this RewardType will be stored and identified in various managers")]
		public string Id
		{
			get { return id; }
			[Obsolete("Yuzu Only")] set { id = value; }
		}

		string placeholderId;
		[YuzuMember]
		public string PlaceholderId
		{
			get { return placeholderId; }
			[Obsolete("Yuzu Only")] set { placeholderId = value; }
		}

		EntityModeDescription mode;
		[YuzuMember]
		public EntityModeDescription Mode
		{
			get { return mode; }
			[Obsolete("Yuzu Only")] set { mode = value; }
		}

		List<IRewardItem> items;
		[YuzuMember]
		public List<IRewardItem> Items
		{
			get { return items; }
			[Obsolete("Yuzu Only")] set { items = value; }
		}

		List<IRewardItem> invisibleItems;
		[YuzuMember]
		public List<IRewardItem> InvisibleItems
		{
			get { return invisibleItems; }
			[Obsolete("Yuzu Only")] set { invisibleItems = value; }
		}

		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(RewardType source)
		{
			return source.Id;
		}
	}
}
