/*
 * Keeps the player's soft currency, item skins, pre-level boosters and power-ups in one Storage
 * record inside the shared async storage, and exposes the single instance that reads and changes
 * it. Activate must run once before anything touches Instance, because every reward item's Apply
 * and the soft currency reward's count calculation go through Instance. Every write goes through
 * CommonSharedStorage.Change. Initialize listens to that storage's DataChanged and turns stored
 * differences into ItemSkinChanged and PowerUpCountChanged notifications. The nested reward item
 * types let reward lists grant these resources and merge like entries, with soft currency first
 * turned into a fixed applied item by BuildForApplying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.World.Items;
using Cyvinix.Core2.Common.RewardSystem;
using Math = System.Math;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Yuzu;
using CommonSharedStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace Robot.Layer3.Common.Player
{
	/// <summary>
	/// Only one instance exists once Activate has run; the constructor is private, so Activate is
	/// the only way to create it.
	/// </summary>
	public class PlayerInventory
	{
		/// <summary>
		/// Set only by Activate and null until then; a second Activate throws instead of replacing
		/// it.
		/// </summary>
		public static PlayerInventory Instance { get; private set; }

		/// <summary>
		/// The spending and earning callbacks run before the storage write, so they observe the old
		/// counts; OnAnySkinChanging runs before a purchase and OnAnySkinChanged after it.
		/// </summary>
		public interface IEventsConsumer
		{
			void OnAnySkinChanging();
			void OnPowerUpSpending(string id);
			void OnPowerUpEarning(string id, int count, int reasonTag);
			void OnBoosterSpending(string id);
			void OnBoosterEarning(string id, int count, int reasonTag);
			void OnAnySkinChanged(string itemId, ItemSkinPurchaseInfo skinPurchaseInfo);
		}

		/// <summary>
		/// DefaultSoftCurrencyCount is the balance a player has before any soft currency has been
		/// earned or spent.
		/// </summary>
		public enum Setting
		{
			DefaultSoftCurrencyCount
		}

		/// <summary>
		/// Raised from the storage change handler in Initialize with the type of each power-up
		/// whose stored count appeared, changed or disappeared.
		/// </summary>
		public event Action<Match3PowerUpType> PowerUpCountChanged;

		/// <summary>
		/// Sum over all reason buckets, read from the shared storage instance on each access.
		/// </summary>
		public int SoftCurrency => GetSoftCurrency(CommonSharedStorage.Instance);

		private readonly SettingsProvider<Setting> settings;
		private readonly IPlayerInventoryEnvironment environment;
		private readonly IEventsConsumer eventsConsumer;
		/// <summary>
		/// Notified with a single item id by Purchase, and with NotifyAll when the stored skin
		/// selection Guid changes without this instance having written it.
		/// </summary>
		public readonly SubscriptionHelper<string> ItemSkinChanged;
		/// <summary>
		/// Guid of the last skin selection change this instance wrote or saw; comparing it with the
		/// stored Guid lets the change handler tell its own writes from others.
		/// </summary>
		private Guid skinByItemIdChangeGuid;
		private readonly LegacySubscriptionHelperAdapter storageChangedAdapter;
		private ISubscription storageSubscription;
		/// <summary>
		/// Copy of the stored power-up counts as of the last storage change, used to diff the next
		/// one; empty until the first change arrives.
		/// </summary>
		private Dictionary<string, int> savedPowerUpCountById = new Dictionary<string, int>();

		/// <summary>
		/// SoftCurrencyByReason stays null until the first earn or spend, which is how the default
		/// balance is told apart from a stored one.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public Dictionary<string, List<string>> ItemSkins = new Dictionary<string, List<string>>();
			[YuzuMember]
			public Dictionary<string, string> SkinByItemId = new Dictionary<string, string>();
			[YuzuMember]
			public Dictionary<string, int> PrelevelBoosters = new Dictionary<string, int>();
			[YuzuMember]
			public Dictionary<string, int> PowerUps = new Dictionary<string, int>();
			[YuzuMember]
			public SortedDictionary<int, int> SoftCurrencyByReason;
			[YuzuMember]
			public int SoftCurrencyShortageBalance;
			/// <summary>
			/// Not a Yuzu member, so it is not among the persisted fields; each new Storage starts
			/// with a fresh Guid.
			/// </summary>
			public Guid SkinByItemIdChangeGuid = Guid.NewGuid();

			void IAsyncStorage2Member.OnChanged()
			{
			}

			/// <summary>
			/// MemberwiseClone alone would share the dictionaries, so each collection and each skin
			/// list is copied, and edits to the clone don't reach the original.
			/// </summary>
			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var cloned = (Storage)base.MemberwiseClone();
				cloned.ItemSkins = new Dictionary<string, List<string>>();
				foreach (var kvp in ItemSkins)
				{
					cloned.ItemSkins[kvp.Key] = new List<string>(kvp.Value);
				}
				cloned.SkinByItemId = new Dictionary<string, string>(SkinByItemId);
				cloned.PrelevelBoosters = new Dictionary<string, int>(PrelevelBoosters);
				cloned.PowerUps = new Dictionary<string, int>(PowerUps);
				cloned.SoftCurrencyByReason = SoftCurrencyByReason == null ? null : new SortedDictionary<int, int>(SoftCurrencyByReason);
				return cloned;
			}
		}

		/// <summary>
		/// Grants Count power-ups of the type named by TypeId; the id is resolved through
		/// Match3PowerUpTypesManager only when the reward is applied.
		/// </summary>
		public class PowerUpRewardItem : IRewardItem
		{
			[YuzuMember]
			public string TypeId { get; [System.Obsolete("Yuzu Only")] set; }
			[YuzuMember]
			public int Count { get; [System.Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Тег источника получения бустера для аналитики. См. Data/Master/SoftCurrencyReasons.txt\n\nAnalytics reward tag. See Data/Master/SoftCurrencyReasons.txt")]
			public int ReasonTag { get; [System.Obsolete("Yuzu Only")] set; }

			string IListEntity.EntityId => null;

#pragma warning disable RECS0034, RECS0165
			[System.Obsolete("For Yuzu Only", true)]
			public PowerUpRewardItem()
			{
			}
#pragma warning restore RECS0034, RECS0165

			string IRewardItem.GetModeMarkerId()
			{
				return "PowerUp_" + TypeId;
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var numberAcceptor in suggestedNumberAcceptors)
					{
						numberAcceptor.Number = Count;
					}
				}
			}

			void IRewardItem.Apply()
			{
				// Goes through the singleton, so Activate must already have run.
				Instance.IncreasePowerUps(Match3PowerUpTypesManager.Instance.GetPowerUpType(TypeId), Count, ReasonTag);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				// Merges only with a power-up reward of the same TypeId: 2 and 3 of one type
				// become one entry of 5, and this entry's ReasonTag is kept.
				var t = another as PowerUpRewardItem;
				if (t != null && TypeId == t.TypeId)
				{
					Count += t.Count;
					return true;
				}

				return false;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}
		}

		/// <summary>
		/// Same shape as the power-up reward, but it adds pre-level boosters through
		/// IncreasePrelevelBoosters.
		/// </summary>
		public class PrelevelBoosterRewardItem : IRewardItem
		{
			[YuzuMember]
			public string TypeId { get; [System.Obsolete("Yuzu Only")] set; }
			[YuzuMember]
			public int Count { get; [System.Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Тег источника получения бустера для аналитики. См. Data/Master/SoftCurrencyReasons.txt\n\nAnalytics reward tag. See Data/Master/SoftCurrencyReasons.txt")]
			public int ReasonTag { get; [System.Obsolete("Yuzu Only")] set; }

			string IListEntity.EntityId => null;

#pragma warning disable RECS0034, RECS0165
			[System.Obsolete("For Yuzu Only", true)]
			public PrelevelBoosterRewardItem()
			{
			}
#pragma warning restore RECS0034, RECS0165

			string IRewardItem.GetModeMarkerId()
			{
				return "PrelevelBooster_" + TypeId;
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var numberAcceptor in suggestedNumberAcceptors)
					{
						numberAcceptor.Number = Count;
					}
				}
			}

			void IRewardItem.Apply()
			{
				Instance.IncreasePrelevelBoosters(Match3PrelevelBoosterTypesManager.Instance.GetPrelevelBoosterType(TypeId), Count, ReasonTag);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				var t = another as PrelevelBoosterRewardItem;
				// Merges only with a booster reward of the same TypeId, summing counts and keeping
				// this entry's ReasonTag.
				if (t != null && TypeId == t.TypeId)
				{
					Count += t.Count;
					return true;
				}

				return false;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}
		}

		/// <summary>
		/// A template for a soft currency reward. The amount is worked out when it is shown or
		/// built, from a fixed or random base plus shortage compensation, then clamped and rounded.
		/// Apply refuses to run, so callers must apply the item returned by BuildForApplying.
		/// </summary>
		[TangerineTooltip("Установите мягкую валюту.\n\nSet the soft currency.")]
		public class SoftCurrencyRewardItem : IRewardItem
		{
			/// <summary>
			/// When set, it replaces the FromCount/ToCount range as the base amount; the runtime
			/// constructor sets it.
			/// </summary>
			[YuzuMember]
			[System.Obsolete("Yuzu Only")]
			public int? RuntimeCount
			{
				get { return runtimeCount; }
				set { runtimeCount = value; }
			}

			[YuzuMember]
			[System.Obsolete("Yuzu Only")]
			public int? RuntimeReasonTag
			{
				get { return runtimeReasonTag; }
				set { runtimeReasonTag = value; }
			}

			[YuzuMember("Count")]
			[TangerineTooltip("Сумма, добавляемая к мягким валютам, при условии,\n" +
				"что значение ToCount не указано или меньше, в противном случае\n" +
				"оно будет называться случайным. Значение FromCount включает нижнюю границу\n" +
				"возвращаемого случайного числа, а значение ToCount - исключительную верхнюю границу\n" +
				"возвращаемого случайного числа.\n\n" +
				"The amount to be added to soft currencies,\n" +
				"provided that the ToCount value is not specified or less,\n" +
				"otherwise it will be called random.\n" +
				"A FromCount value the inclusive lower bound of the random number returned and\n" +
				"a ToCount value the exclusive upper bound of the random number returned.")]
			public int FromCount { get; [System.Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Сумма, которая будет добавлена к мягкой валюте, будет называться случайной.\n" +
				"Значение FromCount включает нижнюю границу возвращаемого случайного числа,\n" +
				"а значение ToCount - исключительную верхнюю границу возвращаемого случайного числа.\n\n" +
				"The amount to be added to soft currencies, it will be called random.\n" +
				"A FromCount value the inclusive lower bound of the random number returned and\n" +
				"a ToCount value the exclusive upper bound of the random number returned.")]
			public int ToCount { get; [System.Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Минимальное значение, которое можно получить за вознаграждение.\n-1 - не работает.\n\n" +
				"The minimum value that can be obtained for the reward.\n-1 - doesn't work.")]
			public int MinCount { get; [System.Obsolete("Yuzu Only")] set; } = -1;

			[YuzuMember]
			[TangerineTooltip("Максимальное значение, которое можно получить за вознаграждение.\n-1 - не работает.\n\n" +
				"The maximum value that can be obtained with a reward.\n-1 - doesn't work.")]
			public int MaxCount { get; [System.Obsolete("Yuzu Only")] set; } = -1;

			[YuzuMember]
			[TangerineTooltip("Коэффициент, применяемый к дефициту валюты квеста, округляется до целого значения.\n\n" +
				"The coefficient applied to the quest currency deficit, rounded to the whole value.")]
			public double CompensationFactor { get; [System.Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Коэффициент, применяемый к изменению дефицита валюты квеста, округляется до целого значения.\n\n" +
				"The coefficient applied to the change in the quest currency deficit, rounded to the whole value.")]
			public double WriteOffFactor { get; [System.Obsolete("Yuzu Only")] set; } = 1f;

			[YuzuMember]
			[TangerineTooltip("Тег источника получения монет для аналитики. См. Data/Master/SoftCurrencyReasons.txt\n\n" +
				"Analytics reward tag. See Data/Master/SoftCurrencyReasons.txt")]
			public int ReasonTag { get; [System.Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Список, в котором хранятся пары значений,\n" +
				"где первое значение больше, чем вы хотите округлить,\n" +
				"второе значение - это степень округления.\n\n" +
				"A list that stores pairs of values,\n" +
				"where the first value is more than which you want to round up,\n" +
				"the second value is the degree of rounding.")]
			public List<DegreeRoundingPeace> DegreeRoundingList { get; [System.Obsolete("Yuzu Only")] set; } = new List<DegreeRoundingPeace>();

			/// <summary>
			/// Reads old single-value data. The setter turns the value into one DegreeRoundingPeace
			/// with RightBorder 0, and writing is gated by DisableSerialize, which returns false.
			/// For a legacy value of 10, a reward of 37 finds no border at or above it and falls
			/// back to the last entry, which gives 40.
			/// </summary>
			[YuzuMember]
			[TangerineIgnore]
			[YuzuSerializeIf(nameof(DisableSerialize))]
			[System.Obsolete("Migration only", true)]
			public int DegreeRounding
			{
				get
				{
					return 1;
				}
				[System.Obsolete("Yuzu Only")]
				set
				{
					DegreeRoundingList.Add(
						new DegreeRoundingPeace(0, value)
					);
				}
			}

			private int? runtimeCount;
			private int? runtimeReasonTag;
			/// <summary>
			/// An ascending copy of DegreeRoundingList, built on the first CalculateRewardCount and
			/// reused afterwards, so later changes to DegreeRoundingList don't reach it.
			/// </summary>
			private List<DegreeRoundingPeace> sortedDegreeRoundingList;

			string IListEntity.EntityId => null;

			public bool DisableSerialize() { return false; }

			/// <summary>
			/// For Yuzu Only
			/// </summary>
#pragma warning disable RECS0034, RECS0165
			[System.Obsolete("For Yuzu Only", true)]
			public SoftCurrencyRewardItem()
			{
			}
#pragma warning restore RECS0034, RECS0165

			/// <summary>
			/// A fixed amount and reason that take precedence over the serialized count range and
			/// ReasonTag.
			/// </summary>
			public SoftCurrencyRewardItem(int runtimeCount, int runtimeReasonTag)
			{
				this.runtimeCount = runtimeCount;
				this.runtimeReasonTag = runtimeReasonTag;
			}

			/// <summary>
			/// Returns the amount to grant and the matching negative change to the shortage
			/// balance. Example: a shortage of 30 with CompensationFactor 0.5 adds 15, and
			/// FromCount 100 with ToCount 0 gives a fixed 100. The total of 115 passes clamping.
			/// With the pieces (100, 5) and (1000, 50), the first border not below 115 is 1000, so
			/// the amount rounds up to 150. With WriteOffFactor 1, the write-off is -150.
			/// </summary>
			private (int, int) CalculateRewardCount()
			{
				if (sortedDegreeRoundingList == null)
				{
					sortedDegreeRoundingList = new List<DegreeRoundingPeace>(DegreeRoundingList);
					sortedDegreeRoundingList.Sort((v1, v2) => v1.RightBorder - v2.RightBorder);
				}

				// Read on every call, so Fill and BuildForApplying each see the balance as it is
				// when they run.
				int shortageBalance = PlayerInventory.Instance.GetSoftCurrencyShortageBalance();
				int compensation = 0;
				if (shortageBalance > 0)
				{
					compensation = (int)Math.Ceiling(shortageBalance * CompensationFactor);
				}

				// An unset ToCount of 0 is not above FromCount, so the base is simply FromCount;
				// otherwise a new random value between them is drawn on each call.
				var count = runtimeCount ?? ((FromCount >= ToCount) ? FromCount : Mathf.RandomInt(FromCount, ToCount));
				var rewardCount = count + compensation;
				// The default bound of -1 turns a bound off. MinCount applies before MaxCount, so
				// when MinCount exceeds MaxCount the result is MaxCount.
				if (MinCount >= 0)
				{
					rewardCount = Math.Max(MinCount, rewardCount);
				}

				if (MaxCount >= 0)
				{
					rewardCount = Math.Min(MaxCount, rewardCount);
				}

				double? degreeRounding = null;
				if (sortedDegreeRoundingList != null)
				{
					// The pieces are in ascending RightBorder order, so the first whose border is
					// at least the amount wins.
					foreach (var degreeR in sortedDegreeRoundingList)
					{
						if (rewardCount <= degreeR.RightBorder)
						{
							degreeRounding = degreeR.DegreeRounding;
							break;
						}
					}
				}

				// When no piece matched, the degree of the largest border is used; an empty list
				// gives 1, which means no rounding.
				degreeRounding = degreeRounding ?? ((sortedDegreeRoundingList.Count == 0) ? 1f : sortedDegreeRoundingList[sortedDegreeRoundingList.Count - 1].DegreeRounding);
				// Rounds up to a multiple of the degree: 37 with degree 10 becomes 40. A
				// fractional degree goes through the int cast: 6 with 2.5 gives ceil(2.4)=3, then
				// 7.5, stored as 7.
				rewardCount = (int)(Math.Ceiling(rewardCount / degreeRounding.Value) * degreeRounding.Value);
				// Negative, so adding it to the shortage balance lowers the deficit by the granted
				// amount times WriteOffFactor.
				var writeOffCount = -(int)Math.Ceiling(rewardCount * WriteOffFactor);
				return (rewardCount, writeOffCount);
			}

			string IRewardItem.GetModeMarkerId()
			{
				return "SoftCurrency";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors == null)
				{
					return;
				}

				// Only the amount is shown; the write-off part of the result isn't used here.
				int rewardCount = CalculateRewardCount().Item1;
				foreach (INumberAcceptor numberAcceptor in suggestedNumberAcceptors)
				{
					numberAcceptor.Number = rewardCount;
				}
			}

			void IRewardItem.Apply()
			{
				// Templates are not applied directly; BuildForApplying turns them into a
				// SoftCurrencyRewardItemApplied with fixed numbers.
				throw new InvalidOperationException();
			}

			public IRewardItem BuildForApplying()
			{
				var countValues = CalculateRewardCount();
				// A runtime reason tag, when present, overrides the serialized ReasonTag.
				return new SoftCurrencyRewardItemApplied(countValues.Item1, countValues.Item2, runtimeReasonTag ?? ReasonTag);
			}

			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				// The order of pieces doesn't matter. Both lists must have the same length, and
				// each piece in the first must have an equal piece somewhere in the second, with
				// degrees compared approximately.
				bool SequenceEquals(IReadOnlyList<DegreeRoundingPeace> first, IReadOnlyList<DegreeRoundingPeace> last)
				{
					if (first == null || last == null || first.Count != last.Count)
					{
						return false;
					}

					return first.Select(t1 => last.Any(r =>
						(Matrix32Extensions.EqualsApproximate(t1.DegreeRounding, r.DegreeRounding) && t1.RightBorder == r.RightBorder)
					)).All(result => result);
				}

				var anotherRewardItem = another as SoftCurrencyRewardItem;
				if (anotherRewardItem == null)
				{
					return false;
				}

				// Merging requires the same effective reason tag, MaxCount, both factors and
				// rounding pieces.
				if ((runtimeReasonTag ?? ReasonTag) != (anotherRewardItem.runtimeReasonTag ?? anotherRewardItem.ReasonTag)
					|| MaxCount != anotherRewardItem.MaxCount
					|| !Matrix32Extensions.EqualsApproximate(CompensationFactor, anotherRewardItem.CompensationFactor)
					|| !Matrix32Extensions.EqualsApproximate(WriteOffFactor, anotherRewardItem.WriteOffFactor)
					|| !(SequenceEquals(DegreeRoundingList, anotherRewardItem.DegreeRoundingList)))
				{
					return false;
				}

				// How the bases combine depends on which sides have a runtime amount. Two runtime
				// amounts add. A runtime amount merged into a range shifts both bounds, so 10..20
				// plus 5 becomes 15..25. A range merged into a runtime amount works only when that
				// range is fixed (FromCount >= ToCount). Two ranges add bound by bound, so 10..20
				// with 5..8 gives 15..28.
				if (runtimeCount != null && anotherRewardItem.runtimeCount != null)
				{
					runtimeCount += anotherRewardItem.runtimeCount;
				}
				else if (anotherRewardItem.runtimeCount != null)
				{
					FromCount += anotherRewardItem.runtimeCount.Value;
					ToCount += anotherRewardItem.runtimeCount.Value;
				}
				else if (runtimeCount != null)
				{
					if (anotherRewardItem.FromCount >= anotherRewardItem.ToCount)
					{
						runtimeCount = runtimeCount + anotherRewardItem.FromCount;
					}
					else return false;
				}
				else
				{
					FromCount += anotherRewardItem.FromCount;
					ToCount += anotherRewardItem.ToCount;
				}

				return true;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				// The runtime fields are assigned after cloning, so the copy keeps them whatever
				// the clone step carries.
				var clone = Cloner.Clone(this);
				clone.runtimeCount = this.runtimeCount;
				clone.runtimeReasonTag = this.runtimeReasonTag;
				return clone;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}
		}

		/// <summary>
		/// One rounding step: amounts up to RightBorder round up to a multiple of DegreeRounding.
		/// </summary>
		[TangerineTooltip("Для округления значения.\n\nFor round the value.")]
		public class DegreeRoundingPeace
		{
			[YuzuMember]
			[TangerineTooltip("Граница, после которой нужно начинать округление.\n\nThe border after which to start rounding.")]
			public int RightBorder { get; [System.Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("До какого числа округлять.\n\nTo what number to round.")]
			public double DegreeRounding { get; [System.Obsolete("Yuzu Only")] set; } = 1;

			/// <summary>
			/// Yuzu Only
			/// </summary>
#pragma warning disable RECS0034, RECS0165
			[System.Obsolete("Yuzu Only")]
			public DegreeRoundingPeace()
			{
			}
#pragma warning restore RECS0034, RECS0165

			public DegreeRoundingPeace(int rightBorder, int degreeRounding)
			{
				RightBorder = rightBorder;
				DegreeRounding = degreeRounding;
			}
		}

		/// <summary>
		/// A soft currency reward whose amount and shortage change are already fixed; only
		/// BuildForApplying creates it.
		/// </summary>
		public class SoftCurrencyRewardItemApplied : IRewardItem
		{
			public int RewardCount { get; private set; }
			private int shortageBalanceChangeCount;
			private readonly int reason;

			string IListEntity.EntityId => null;

			public SoftCurrencyRewardItemApplied(int rewardCount, int shortageBalanceChangeCount, int reason)
			{
				RewardCount = rewardCount;
				this.shortageBalanceChangeCount = shortageBalanceChangeCount;
				this.reason = reason;
			}

			string IRewardItem.GetModeMarkerId()
			{
				return "SoftCurrency";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors == null)
				{
					return;
				}

				foreach (INumberAcceptor numberAcceptor in suggestedNumberAcceptors)
				{
					numberAcceptor.Number = RewardCount;
				}
			}

			void IRewardItem.Apply()
			{
				// Two separate storage writes: the currency is earned first, then the shortage
				// balance moves by the stored change, which is negative when the amount and
				// WriteOffFactor are positive.
				PlayerInventory.Instance.EarnSoftCurrency(RewardCount, reason);
				PlayerInventory.Instance.ChangeSoftCurrencyShortageBalance(shortageBalanceChangeCount);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				var appliedAnother = another as SoftCurrencyRewardItemApplied;
				if (appliedAnother != null)
				{
					RewardCount += appliedAnother.RewardCount;
					shortageBalanceChangeCount += appliedAnother.shortageBalanceChangeCount;
					return true;
				}

				return false;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}
		}

		/// <summary>
		/// Moves the shortage balance by Count only; a positive Count raises the deficit that later
		/// soft currency rewards compensate through CompensationFactor.
		/// </summary>
		[TangerineTooltip("Установите дефицит мягкой валюты.\n\nSet the soft currency deficit.")]
		public class SoftCurrencyShortageBalanceRewardItem : IRewardItem
		{
			[YuzuMember]
			[TangerineTooltip("Сумма, которая будет добавлена к дефициту мягкой валюты.\n\nThe quantity to be added to the soft currency deficit.")]
			public int Count { get; [System.Obsolete("Yuzu Only")] set; }

			string IListEntity.EntityId => null;

			public string GetModeMarkerId()
			{
				return "SoftCurrencyShortageBalance";
			}

			public void Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var numberAcceptor in suggestedNumberAcceptors)
					{
						numberAcceptor.Number = Count;
					}
				}
			}

			public void Apply()
			{
				PlayerInventory.Instance.ChangeSoftCurrencyShortageBalance(Count);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			public bool TryMergeWith(IRewardItem another)
			{
				var t = another as SoftCurrencyShortageBalanceRewardItem;
				if (t == null)
				{
					return false;
				}

				// Any two such items merge by adding their counts.
				Count += t.Count;
				return true;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}
		}

		/// <summary>
		/// Stores the dependencies and creates the subscription helpers; the storage listener is
		/// attached later by Initialize.
		/// </summary>
		private PlayerInventory(
			SettingsProvider<Setting> settings,
			IPlayerInventoryEnvironment environment,
			IEventsConsumer eventsConsumer)
		{
			this.settings = settings;
			this.environment = environment;
			this.eventsConsumer = eventsConsumer;
			this.ItemSkinChanged = new BasicSubscriptionHelper<string>("PlayerInventoryItemSkinChanged", 50);
			// The helper is created for the Storage type, so callbacks passed to Subscribe are
			// tied to changes of this record.
			this.storageChangedAdapter = new LegacySubscriptionHelperAdapter(CommonSharedStorage.Instance.CreateSubscriptionHelperForType<Storage>(nameof(PlayerInventory), 50));
		}

		public void Subscribe(Action onChanged)
		{
			storageChangedAdapter.Subscribe(onChanged);
		}

		public void Unsubscribe(Action onChanged)
		{
			storageChangedAdapter.Unsubscribe(onChanged);
		}
		/// <summary>
		/// Compares against the total balance across all reason buckets.
		/// </summary>
		public bool CheckSolvency(ItemSkinPurchaseInfo skinPurchaseInfo)
		{
			return SoftCurrency >= skinPurchaseInfo.Cost;
		}

		/// <summary>
		/// Takes the amount out of the reason buckets, starting from the highest reason key.
		/// Example: with buckets {0: 100, 5: 30}, spending 50 empties bucket 5 and leaves 80 in
		/// bucket 0. Returns false and changes nothing when the total is short; a negative amount
		/// throws.
		/// </summary>
		public bool SpendSoftCurrency(int amount)
		{
			if (amount < 0)
			{
				throw new ArgumentException();
			}

			if (SoftCurrency < amount)
			{
				return false;
			}

			CommonSharedStorage.Change<Storage>((ref Storage storage) =>
			{
				// On the first write, the default balance is put under reason 0, so the total
				// matches what GetSoftCurrency reported before.
				if (storage.SoftCurrencyByReason == null)
				{
					storage.SoftCurrencyByReason = new SortedDictionary<int, int>()
					{
						[0] = settings.GetValue<int>(Setting.DefaultSoftCurrencyCount)
					};
				}

				// SortedDictionary keys come in ascending order, so Reverse walks from the highest
				// reason down; empty buckets are skipped.
				foreach (int key in storage.SoftCurrencyByReason.Keys.Reverse())
				{
					int value = storage.SoftCurrencyByReason[key];
					if (value != 0)
					{
						if (value >= amount)
						{
							value -= amount;
							storage.SoftCurrencyByReason[key] = value;
							break;
						}
						else
						{
							// This bucket isn't enough, so it is emptied and the rest carries to
							// the next lower key.
							amount -= value;
							value = 0;
							storage.SoftCurrencyByReason[key] = value;
						}
					}
				}
			}, true);
			return true;
		}

		public void EarnSoftCurrency(int amount, int reasonId)
		{
			if (amount < 0)
			{
				throw new ArgumentException();
			}

			// Zero returns before any write, so the bucket structure isn't created for it.
			if (amount == 0)
			{
				return;
			}

			CommonSharedStorage.Change<Storage>((ref Storage storage) =>
			{
				if (storage.SoftCurrencyByReason == null)
				{
					storage.SoftCurrencyByReason = new SortedDictionary<int, int>()
					{
						[0] = settings.GetValue<int>(Setting.DefaultSoftCurrencyCount)
					};
				}
				// A missing bucket reads as 0, so the amount starts a new bucket for this reason.
				storage.SoftCurrencyByReason.TryGetValue(reasonId, out int value);
				storage.SoftCurrencyByReason[reasonId] = value + amount;
			}, true);
		}

		public void ShowCurrencyPurchasing(Action onDone)
		{
			environment.ShowCurrencyPurchasing(onDone);
		}

		/// <summary>
		/// Adds the value as given, positive or negative.
		/// </summary>
		public void ChangeSoftCurrencyShortageBalance(int value)
		{
			CommonSharedStorage.Change<Storage>((ref Storage storage) =>
			{
				storage.SoftCurrencyShortageBalance += value;
			}, true);
		}

		public int GetSoftCurrencyShortageBalance()
		{
			return CommonSharedStorage.Instance.Get<Storage>().SoftCurrencyShortageBalance;
		}

		/// <summary>
		/// Selects or buys a skin for an item and reports the outcome through onSucceed or
		/// onFailed. An owned skin is only selected. An item's first skin is granted without
		/// charge, and later skins need enough soft currency.
		/// </summary>
		public void Purchase(string itemId, ItemSkinPurchaseInfo skinPurchaseInfo, Action onSucceed, Action onFailed = null)
		{
			eventsConsumer?.OnAnySkinChanging();
			switch (GetSkinAvailability(itemId, skinPurchaseInfo.Id))
			{
			case ItemSkinAvailability.Unavailable:
				onFailed?.Invoke();
				break;
			case ItemSkinAvailability.AlreadyOwned:
				CommonSharedStorage.Change<Storage>((ref Storage storage) =>
				{
					// Keeping the same Guid locally lets the change handler in Initialize treat
					// this as its own write and skip NotifyAll, since Purchase notifies
					// ItemSkinChanged itself below.
					skinByItemIdChangeGuid = Guid.NewGuid();
					storage.SkinByItemIdChangeGuid = skinByItemIdChangeGuid;
					storage.SkinByItemId[itemId] = skinPurchaseInfo.Id;
				}, true);
				onSucceed?.Invoke();
				break;
			case ItemSkinAvailability.AvailableForPurchase:
				// An item with no skin entry yet gets this skin free, and the entry created here
				// makes its later skins paid.
				if (!AlreadyCustomized(itemId))//free skin
				{
					bool isFreeSkin = true;
					CommonSharedStorage.Change<Storage>((ref Storage storage) =>
					{
						if (storage.ItemSkins.TryGetValue(itemId, out var skins))
						{
							skins.Add(skinPurchaseInfo.Id);
						}
						else
						{
							storage.ItemSkins[itemId] = new List<string>() { skinPurchaseInfo.Id };
						}

						if (!isFreeSkin)
						{
							SpendSoftCurrency(skinPurchaseInfo.Cost);
						}
						skinByItemIdChangeGuid = Guid.NewGuid();
						storage.SkinByItemIdChangeGuid = skinByItemIdChangeGuid;
						storage.SkinByItemId[itemId] = skinPurchaseInfo.Id;
					}, true);
					onSucceed?.Invoke();
				}
				else if (CheckSolvency(skinPurchaseInfo))
				{
					bool isFreeSkin = false;
					CommonSharedStorage.Change<Storage>((ref Storage storage) =>
					{
						if (storage.ItemSkins.TryGetValue(itemId, out var skins))
						{
							skins.Add(skinPurchaseInfo.Id);
						}
						else
						{
							storage.ItemSkins[itemId] = new List<string>() { skinPurchaseInfo.Id };
						}

						if (!isFreeSkin)
						{
							// Spends through SpendSoftCurrency inside this Change call, after
							// CheckSolvency has confirmed the balance.
							SpendSoftCurrency(skinPurchaseInfo.Cost);
						}
						skinByItemIdChangeGuid = Guid.NewGuid();
						storage.SkinByItemIdChangeGuid = skinByItemIdChangeGuid;
						storage.SkinByItemId[itemId] = skinPurchaseInfo.Id;
					}, true);
					onSucceed?.Invoke();
				}
				else
				{
					onFailed?.Invoke();
				}
				break;
			}
			// Runs for every outcome, including Unavailable and failed purchases.
			ItemSkinChanged.Notify(itemId);
			eventsConsumer?.OnAnySkinChanged(itemId, skinPurchaseInfo);
		}

		/// <summary>
		/// Fails without writing when fewer than count boosters remain or the type's conditions
		/// aren't met. The new count comes from the value read before the write. A type that was
		/// never stored counts from its StartCount, so the first use of a booster starting at 3
		/// stores 2.
		/// </summary>
		public bool ConsumeBooster(Match3PrelevelBoosterType boosterType, int count = 1)
		{
			var prelevelBoosterItem = GetPrelevelBoosterItem(boosterType);
			if (prelevelBoosterItem.Count < count || !prelevelBoosterItem.Available)
			{
				return false;
			}

			eventsConsumer?.OnBoosterSpending(boosterType.Id);
			CommonSharedStorage.Change<Storage>((ref Storage storage) =>
			{
				storage.PrelevelBoosters[boosterType.Id] = prelevelBoosterItem.Count - count;
			}, true);

			return true;
		}

		public bool ConsumePowerUp(Match3PowerUpType powerUpType, int count = 1)
		{
			var powerUpItem = GetPowerUpItem(powerUpType);
			if (powerUpItem.Count < count || !powerUpItem.Available)
			{
				return false;
			}

			eventsConsumer?.OnPowerUpSpending(powerUpType.Id);
			CommonSharedStorage.Change<Storage>((ref Storage storage) =>
			{
				storage.PowerUps[powerUpType.Id] = powerUpItem.Count - count;
			}, true);
			return true;
		}

		public Match3PrelevelBoosterItem GetPrelevelBoosterItem(Match3PrelevelBoosterType boosterType)
		{
			if (!CommonSharedStorage.Instance.Get<Storage>().PrelevelBoosters.TryGetValue(boosterType.Id, out int count))
			{
				count = boosterType.StartCount;
			}
			// A type without AvailableConditions is reported unavailable; the callback shows the
			// failed conditions on the node it is given.
			return new Match3PrelevelBoosterItem(
				count,
				boosterType.AvailableConditions?.CheckImmediately(null) ?? false,
				boosterType,
				skinnedNode =>
				{
					boosterType.AvailableConditions?.ShowAnyFailedInfoImmediately(skinnedNode, null);
				});
		}

		/// <summary>
		/// A missing entry counts as the type's StartCount, and a type without AvailableConditions
		/// is reported unavailable.
		/// </summary>
		public Match3PowerUpItem GetPowerUpItem(Match3PowerUpType powerUpType)
		{
			if (!CommonSharedStorage.Instance.Get<Storage>().PowerUps.TryGetValue(powerUpType.Id, out int count))
			{
				count = powerUpType.StartCount;
			}
			return new Match3PowerUpItem(
				count,
				powerUpType.AvailableConditions?.CheckImmediately(null) ?? false,
				powerUpType,
				skinnedNode =>
				{
					powerUpType.AvailableConditions?.ShowAnyFailedInfoImmediately(skinnedNode, null);
				});
		}

		/// <summary>
		/// Lazy: each item is built as it is enumerated, so it reflects storage at that moment.
		/// </summary>
		public IEnumerable<Match3PrelevelBoosterItem> EnumeratePrelevelBoosterItems(IEnumerable<Match3PrelevelBoosterType> boosterTypes)
		{
			return boosterTypes.Select(GetPrelevelBoosterItem);
		}

		public IEnumerable<Match3PowerUpItem> EnumeratePowerUpItems(IEnumerable<Match3PowerUpType> powerUpTypes)
		{
			return powerUpTypes.Select(GetPowerUpItem);
		}

		/// <summary>
		/// Returns an empty string when no skin has been selected for the item.
		/// </summary>
		public string GetItemSkinId(string itemId)
		{
			var skins = CommonSharedStorage.Instance.Get<Storage>().SkinByItemId;
			if (!skins.TryGetValue(itemId, out var skinId))
			{
				return string.Empty;
			}
			return skinId;
		}

		/// <summary>
		/// Called by PrelevelBoosterRewardItem.Apply. The earning event fires before the write, and
		/// the reward adds to the current count, which defaults to StartCount: a StartCount of 1
		/// plus a reward of 2 stores 3.
		/// </summary>
		private void IncreasePrelevelBoosters(Match3PrelevelBoosterType boosterType, int count, int reasonTag)
		{
			Instance.eventsConsumer.OnBoosterEarning(boosterType.Id, count, reasonTag);
			CommonSharedStorage.Change<Storage>((ref Storage storage) =>
			{
				Match3PrelevelBoosterItem item = Instance.GetPrelevelBoosterItem(boosterType);
				storage.PrelevelBoosters[boosterType.Id] = item.Count + count;
			}, true);
		}

		/// <summary>
		/// Called by PowerUpRewardItem.Apply; it works the same way as IncreasePrelevelBoosters,
		/// but on the PowerUps dictionary.
		/// </summary>
		private void IncreasePowerUps(Match3PowerUpType powerUpType, int count, int reasonTag)
		{
			Instance.eventsConsumer.OnPowerUpEarning(powerUpType.Id, count, reasonTag);
			CommonSharedStorage.Change<Storage>((ref Storage storage) =>
			{
				Match3PowerUpItem item = Instance.GetPowerUpItem(powerUpType);
				storage.PowerUps[powerUpType.Id] = item.Count + count;
			}, true);
		}

		/// <summary>
		/// Reads the storage it is given, not the shared instance. Before any earn or spend, the
		/// total is the configured default.
		/// </summary>
		public int GetSoftCurrency(SharedStorage storage)
		{
			if (storage.Get<Storage>().SoftCurrencyByReason == null)
			{
				return settings.GetValue<int>(Setting.DefaultSoftCurrencyCount);
			}

			return storage.Get<Storage>().SoftCurrencyByReason
				.Values
				.Sum(i => i);
		}

		/// <summary>
		/// Matches the lazy initialization: before any write, the default balance belongs to reason
		/// 0 and every other reason has 0.
		/// </summary>
		public int GetSoftCurrency(SharedStorage storage, int reasonId)
		{
			if (storage.Get<Storage>().SoftCurrencyByReason == null)
			{
				return (reasonId == 0) ? settings.GetValue<int>(Setting.DefaultSoftCurrencyCount) : 0;
			}
			storage.Get<Storage>().SoftCurrencyByReason.TryGetValue(reasonId, out var value);
			return value;
		}

		public int GetSoftCurrency(int reasonId)
		{
			return GetSoftCurrency(CommonSharedStorage.Instance, reasonId);
		}

		/// <summary>
		/// True once any skin has been recorded for the item; Purchase uses this to grant the first
		/// skin free.
		/// </summary>
		public bool AlreadyCustomized(string itemId)
		{
			return CommonSharedStorage.Instance.Get<Storage>().ItemSkins.ContainsKey(itemId);
		}

		/// <summary>
		/// Ownership is checked before the environment, so an owned skin stays AlreadyOwned even
		/// when the environment reports it unavailable.
		/// </summary>
		public ItemSkinAvailability GetSkinAvailability(string itemId, string skinId)
		{
			var itemSkins = CommonSharedStorage.Instance.Get<Storage>().ItemSkins;
			if (itemSkins.TryGetValue(itemId, out var skins) && skins.Contains(skinId))
			{
				return ItemSkinAvailability.AlreadyOwned;
			}

			if (!environment.IsSkinAvailable(skinId))
			{
				return ItemSkinAvailability.Unavailable;
			}

			return ItemSkinAvailability.AvailableForPurchase;
		}

		/// <summary>
		/// Attaches the handler that runs on each change to the Storage record. It calls NotifyAll
		/// only when the stored skin Guid differs from the one this instance last wrote or saw. It
		/// then diffs power-up counts against the previous snapshot.
		/// </summary>
		private void Initialize()
		{
			CommonSharedStorage.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ =>
			{
				if (skinByItemIdChangeGuid != CommonSharedStorage.Instance.Get<Storage>().SkinByItemIdChangeGuid)
				{
					skinByItemIdChangeGuid = CommonSharedStorage.Instance.Get<Storage>().SkinByItemIdChangeGuid;
					ItemSkinChanged.NotifyAll();
				}

				// Each stored key is new, changed or unchanged compared with the snapshot. Visited
				// keys are removed from the snapshot, so the keys left afterwards are those that
				// left storage. On the first change the snapshot is empty, so every stored
				// power-up is reported.
				foreach (var kvp in CommonSharedStorage.Instance.Get<Storage>().PowerUps)
				{
					if (!savedPowerUpCountById.TryGetValue(kvp.Key, out var previousPowerUpCount))
					{
						PowerUpCountChanged?.Invoke(Match3PowerUpTypesManager.Instance.GetPowerUpType(kvp.Key));
						continue;
					}

					if (previousPowerUpCount != kvp.Value)
					{
						PowerUpCountChanged?.Invoke(Match3PowerUpTypesManager.Instance.GetPowerUpType(kvp.Key));
					}

					savedPowerUpCountById.Remove(kvp.Key);
				}

				foreach (var kvp in savedPowerUpCountById)
				{
					PowerUpCountChanged?.Invoke(Match3PowerUpTypesManager.Instance.GetPowerUpType(kvp.Key));
				}

				// The snapshot is a copy, so later edits to the stored dictionary can't alter it.
				savedPowerUpCountById = new Dictionary<string, int>(CommonSharedStorage.Instance.Get<Storage>().PowerUps);
			});
		}

		/// <summary>
		/// Must be called once before any use of Instance; it constructs the instance, then
		/// attaches the storage listener through Initialize.
		/// </summary>
		public static void Activate(
			SettingsProvider<Setting> settings,
			IPlayerInventoryEnvironment playerInventoryEnvironment,
			IEventsConsumer eventsConsumer)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException($"{nameof(PlayerInventory)} already activated");
			}

			Instance = new PlayerInventory(settings, playerInventoryEnvironment, eventsConsumer);
			Instance.Initialize();
		}

		/// <summary>
		/// Opens the shop scene in the current activity and calls onDone once no fragment matching
		/// the shop remains in front. onDone runs at once when the scene can't be loaded or there
		/// is no activity. The subscription is kept in subscriptionHolder so the handler can remove
		/// itself.
		/// </summary>
		public static void StartDefaultShowCurrencyPurchasingLogic(ValueHolderClass<ISubscription> subscriptionHolder, string shopFragmentPath, Action onDone)
		{
			var shopFragment = shopFragmentPath.LoadOrDefault<Fragment>(null, false);
			if (shopFragment == null)
			{
				onDone?.Invoke();
				return;
			}

			var activity = ActivityManager.Instance.GetActivity();
			if (activity == null)
			{
				onDone?.Invoke();
				return;
			}

			var shopType = shopFragment.GetType();
			// A shop scene whose root is a plain Fragment (as a blank placeholder's is) is waited
			// for by itself: every fragment is a Fragment, so its type would never leave.
			Func<Fragment, bool> isShop = shopType == typeof(Fragment) ? fragment => fragment == shopFragment : shopType.IsInstanceOfType;
			activity.AddFragment(shopFragment, Activity.AddMode.Normal);
			// Runs on every fragment change and keeps waiting while a shop fragment is still
			// found.
			activity.FragmentsChanged.Subscribe(ref subscriptionHolder.Value, null, () =>
			{
				var frontFragment = activity.GetFrontFragment(isShop);
				if (frontFragment != null)
				{
					return;
				}

				subscriptionHolder.Value.Unsubscribe();
				onDone?.Invoke();
			});
		}
	}
}
