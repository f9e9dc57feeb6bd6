/*
 * Tracks quest progress for the current quest day and derives what the game shows from it. It
 * covers which quests are reachable, purchased, finished or watched, the quest currency and its
 * deficit, owned things and collectable cards, item progress and day rewards. Persistent state
 * lives in the private Storage member of the shared async storage, and the manager writes it only
 * through AsyncStorage2.Change. The DataChanged subscription made in Initialize routes each change
 * to OnStorageChanged, which rebuilds every in-memory cache in RecalculateCache and then raises
 * Changed, and public queries read those caches. Activate must run once to create the singleton;
 * the nested reward items compute a currency amount, freeze it with BuildForApplying and apply it
 * through Instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InGameCollectableCards;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
  public class QuestManager : IRewardsProvider
  {
    /// <summary>
    /// Editor-configured reward that grants quest currency. Apply throws, so the reward system must
    /// call BuildForApplying first, which computes the amount once and returns a
    /// QuestCurrencyRewardItemApplied that carries both the grant and the matching deficit
    /// write-off.
    /// </summary>
    [TangerineTooltip("Set the quest currency.")]
    public class QuestCurrencyRewardItem : IRewardItem, IListEntity
    {
      /// <summary>
      /// The getter always reports 1. The setter appends a piece with RightBorder 0 and the given
      /// degree to DegreeRoundingList, so a single serialized degree becomes one table entry.
      /// </summary>
      [YuzuMember]
      [TangerineIgnore]
      [YuzuSerializeIf(nameof(DisableSerialize))]
      public int DegreeRounding { get { return 1; } [Obsolete("Yuzu Only")]set => DegreeRoundingList.Add(new DegreeRoundingPeace(0, value)); }
      
      /// <summary>
      /// Together with ToCount this picks the base amount when no runtime count is set: FromCount
      /// alone when FromCount &gt;= ToCount (10 and 10 give 10, 10 and 5 give 10), otherwise a
      /// random draw from the range.
      /// </summary>
      [YuzuMember("Count")]
      [TangerineTooltip(@"Сумма, добавляемая к мягким валютам, при условии,
что значение ToCount не указано или меньше, в противном случае
оно будет называться случайным. Значение FromCount включает нижнюю границу
возвращаемого случайного числа, а значение ToCount - исключительную верхнюю границу
возвращаемого случайного числа.

The amount to be added to soft currencies,
provided that the ToCount value is not specified or less,
otherwise it will be called random.
A FromCount value the inclusive lower bound of the random number returned and
a ToCount value the exclusive upper bound of the random number returned.")]
      public int FromCount { get; [Obsolete("Yuzu Only")]set; }
      
      [YuzuMember]
      [TangerineTooltip(@"Сумма, которая будет добавлена к мягкой валюте, будет называться случайной.
Значение FromCount включает нижнюю границу возвращаемого случайного числа,
а значение ToCount - исключительную верхнюю границу возвращаемого случайного числа.

The amount to be added to soft currencies, it will be called random.
A FromCount value the inclusive lower bound of the random number returned and
a ToCount value the exclusive upper bound of the random number returned.")]
      public int ToCount { get; [Obsolete("Yuzu Only")]set; }
      
      /// <summary>
      /// Applied after the deficit compensation is added and before rounding; any negative value
      /// skips the clamp, not only -1.
      /// </summary>
      [YuzuMember]
      [TangerineTooltip(@"Минимальное значение, которое можно получить за вознаграждение.
-1 - не работает.

The minimum value that can be obtained for the reward.
-1 - doesn't work.")]
      public int MinCount { get; [Obsolete("Yuzu Only")]set; } = -1;
      
      /// <summary>
      /// Applied after MinCount, so if MinCount is larger than MaxCount the result is MaxCount.
      /// Rounding runs afterwards and can push the final amount above this cap (cap 15 with degree
      /// 10 gives 20).
      /// </summary>
      [YuzuMember]
      [TangerineTooltip(@"Максимальное значение, которое можно получить за вознаграждение.
-1 - не работает.

The maximum value that can be obtained with a reward.
-1 - doesn't work.")]
      public int MaxCount { get; [Obsolete("Yuzu Only")]set; } = -1;
      
      /// <summary>
      /// Multiplies a positive deficit and rounds up: a deficit of 7 with factor 0.5 gives 3.5,
      /// which becomes 4 extra units. A zero or negative deficit adds nothing.
      /// </summary>
      [YuzuMember]
      [TangerineTooltip(@"Коэффициент, применяемый к дефициту валюты квеста, округляется до целого значения.

The coefficient applied to the quest currency deficit, rounded to the whole value.")]
      public double CompensationFactor { get; [Obsolete("Yuzu Only")]set; } = 1.0f;
      
      /// <summary>
      /// Multiplies the final rounded reward and rounds up, and the negated result is added to the
      /// deficit when applied: a reward of 20 with factor 0.5 lowers the deficit by 10.
      /// </summary>
      [YuzuMember]
      [TangerineTooltip(@"Коэффициент, применяемый к изменению дефицита валюты квеста, округляется до целого значения.

The coefficient applied to the change in the quest currency deficit, rounded to the whole value.")]
      public double WriteOffFactor { get; [Obsolete("Yuzu Only")]set; } = 1.0f;
      
      /// <summary>
      /// A sorted copy of this table is used: the first piece whose RightBorder is at least the
      /// amount supplies the degree; amounts above every border use the last piece's degree, and an
      /// empty table means degree 1.
      /// </summary>
      [YuzuMember]
      [TangerineTooltip(@"Список, в котором хранятся пары значений,
где первое значение больше, чем вы хотите округлить,
второе значение - это степень округления.

A list that stores pairs of values,
where the first value is more than which you want to round up,
the second value is the degree of rounding.")]
      public List<DegreeRoundingPeace> DegreeRoundingList { get; [Obsolete("Yuzu Only")]set; } = new List<DegreeRoundingPeace>();
      
      /// <summary>
      /// Passed as the reason to EarnQuestCurrency and the events consumer, unless a runtime reason
      /// tag was given.
      /// </summary>
      [YuzuMember]
      [TangerineTooltip(@"Тег источника получения монет для аналитики. Например Bank или Sale и т.д.
Analytics reward tag.")]
      public string ReasonTag { get; [Obsolete("Yuzu Only")]set; }

      /// <summary>
      /// When set, this replaces the FromCount/ToCount range entirely, but compensation, clamps and
      /// rounding still apply to it.
      /// </summary>
      [YuzuMember]
      [Obsolete("Yuzu Only")]
      public int? RuntimeCount
      {
        get => runtimeCount;
        set => runtimeCount = value;
      }
      
      /// <summary>
      /// When set, takes precedence over ReasonTag for the applied reward.
      /// </summary>
      [YuzuMember]
      [Obsolete("Yuzu Only")]
      public string RuntimeReasonTag
      {
        get => runtimeReasonTag;
        set => runtimeReasonTag = value;
      }

      private int? runtimeCount;
      private string runtimeReasonTag;
      
      /// <summary>
      /// Null id, so list code cannot tell reward entries of this type apart by id.
      /// </summary>
      string IListEntity.EntityId => null;
      
      [Obsolete("For Yuzu Only", false)]
      public QuestCurrencyRewardItem()
      {
      }
      
      /// <summary>
      /// Used by code that grants a fixed amount; the count still goes through compensation, clamps
      /// and rounding.
      /// </summary>
      public QuestCurrencyRewardItem(int runtimeCount, string runtimeReasonTag)
      {
        this.runtimeCount = runtimeCount;
        this.runtimeReasonTag = runtimeReasonTag;
      }

      /// <summary>
      /// Built on the first CalculateRewardCount and then kept, so changes to DegreeRoundingList
      /// after that are not seen by this instance.
      /// </summary>
      private List<DegreeRoundingPeace> sortedDegreeRoundingList;

      /// <summary>
      /// Computes (reward, write-off). Example: deficit 5, CompensationFactor 1, FromCount 10 =
      /// ToCount 10, no clamps, table [(10,5),(50,10)]: 10+5 = 15; 15 is above 10 but within 50, so
      /// degree 10; ceil(15/10) = 2, giving 20; WriteOffFactor 1 gives -20. Returns (20, -20).
      /// </summary>
      private (int rewardCount, int writeOffCount) CalculateRewardCount()
      {
        if (this.sortedDegreeRoundingList == null)
        {
          this.sortedDegreeRoundingList = new List<DegreeRoundingPeace>(this.DegreeRoundingList);
          // Ascending by RightBorder, which the first-match loop below relies on.
          this.sortedDegreeRoundingList.Sort((v1, v2) => v1.RightBorder - v2.RightBorder);
        }
        // Read from storage at call time, so Fill and BuildForApplying can see different deficits,
        // and each call also draws a fresh random amount.
        var shortageBalance = AsyncStorage2<SharedStorage>.Instance.Get<QuestManager.Storage>().QuestCurrencyShortageBalance;
        int compensated = 0;
        if (shortageBalance > 0)
        {
          compensated = (int) Math.Ceiling(shortageBalance * this.CompensationFactor);
        }
        // A runtime count wins; otherwise the range rule described at FromCount applies.
        var rewardCount = this.runtimeCount ?? (FromCount >= ToCount ? FromCount : Mathf.RandomInt(FromCount, ToCount));
        int finalCount = rewardCount + compensated;
        if (this.MinCount >= 0)
        {
          finalCount = Math.Max(this.MinCount, finalCount);
        }
        if (this.MaxCount >= 0)
        {
          finalCount = Math.Min(this.MaxCount, finalCount);
        }
        double? degreeRounding = null;
        if (this.sortedDegreeRoundingList != null)
        {
          foreach (var item in this.sortedDegreeRoundingList)
          {
            // First border that is not below the amount wins; because the list is ascending, this
            // is the tightest border.
            if (finalCount <= item.RightBorder)
            {
              degreeRounding = item.DegreeRounding;
              break;
            }
          }
        }
        // Amounts above every border fall back to the largest border's degree; with an empty table
        // the degree is 1, which leaves an integer unchanged.
        var roundingDegreeNotNull = degreeRounding ?? (this.sortedDegreeRoundingList.Count == 0 ? 1 : this.sortedDegreeRoundingList[this.sortedDegreeRoundingList.Count - 1].DegreeRounding);
        // Division is done in double, so the ceiling rounds up to the next multiple of the degree:
        // 15 with degree 10 gives 1.5, then 2, then 20; 20 stays 20.
        var degree = Math.Ceiling( finalCount / roundingDegreeNotNull);
        finalCount = (int)(degree * roundingDegreeNotNull);
        // Negative on purpose: ChangeQuestCurrencyShortageBalance adds it, so a positive reward
        // reduces the deficit it compensated for.
        int writeOffCount = -(int)Math.Ceiling(finalCount * WriteOffFactor);
        return (finalCount, writeOffCount);
      }

      string IRewardItem.GetModeMarkerId() => "QuestCurrency";

      /// <summary>
      /// Shows a preview count only; because the base can be random and the deficit can change, the
      /// number shown may differ from the amount later built for applying. The write-off is not
      /// shown.
      /// </summary>
      void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
      {
        if (suggestedNumberAcceptors == null)
        {
          return;
        }
        var (rewardCount, writeOffCount) = this.CalculateRewardCount();
        foreach (var acceptor in suggestedNumberAcceptors)
        {
          acceptor.Number = rewardCount;
        }
      }

      /// <summary>
      /// This type is a template; applying it directly throws, so callers must apply the result of
      /// BuildForApplying.
      /// </summary>
      void IRewardItem.Apply()
      {
        throw new InvalidOperationException();
      }

      /// <summary>
      /// Freezes the amount and write-off at this moment and picks the runtime reason tag over
      /// ReasonTag.
      /// </summary>
      public IRewardItem BuildForApplying()
      {
        var (rewardCount, writeOffCount) = this.CalculateRewardCount();
        return new QuestCurrencyRewardItemApplied(rewardCount, writeOffCount, this.runtimeReasonTag ?? this.ReasonTag);
      }

      /// <summary>
      /// Merges only items with the same MaxCount, both factors and rounding tables; MinCount and
      /// ReasonTag are not compared, so the merged item keeps this item's values for them.
      /// </summary>
      bool IRewardItem.TryMergeWith(IRewardItem another)
      {
        // Order-insensitive check: same length and every piece of the first list has a matching
        // piece in the second, with degrees compared approximately.
        bool SequenceEquals(IReadOnlyList<DegreeRoundingPeace> first, IReadOnlyList<DegreeRoundingPeace> last)
        {
          if (first == null || last == null || first.Count != last.Count)
          {
            return false;
          }
          return first.Select(t1 => last.Any(w => t1.DegreeRounding.EqualsApproximate(w.DegreeRounding) && t1.RightBorder == w.RightBorder)).All(result => result);
        }

        if (!(another is QuestCurrencyRewardItem typedAnother))
        {
          return false;
        }

        if (this.MaxCount != typedAnother.MaxCount ||
            !this.CompensationFactor.EqualsApproximate(typedAnother.CompensationFactor) ||
            !this.WriteOffFactor.EqualsApproximate(typedAnother.WriteOffFactor) ||
            !SequenceEquals(this.DegreeRoundingList, typedAnother.DegreeRoundingList))
        {
          return false;
        }

        // Both runtime counts are set, so they are simply summed: 5 and 7 become 12.
        if (this.runtimeCount.HasValue && typedAnother.runtimeCount.HasValue)
        {
          this.runtimeCount = this.runtimeCount + typedAnother.runtimeCount;
        }
        else if (typedAnother.runtimeCount.HasValue)
        {
          this.FromCount += typedAnother.runtimeCount.Value;
          this.ToCount += typedAnother.runtimeCount.Value;
        }
        else if (this.runtimeCount.HasValue)
        {
          // This item has a runtime count, so the other can be folded in only if its amount is
          // fixed (FromCount >= ToCount); a real random range cannot be added to a fixed number
          // and the merge is refused.
          if (typedAnother.FromCount >= typedAnother.ToCount)
          {
            this.runtimeCount = this.runtimeCount + typedAnother.FromCount;
          }
          else
          {
            return false;
          }
        }
        else
        {
          // Both are ranges, so the bounds are summed: [10,20) and [5,8) become [15,28), which
          // widens the possible spread.
          this.FromCount += typedAnother.FromCount;
          this.ToCount += typedAnother.ToCount;
        }
        return true;
      }

      IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
      {
        return IListEntity.AfterType.None;
      }

      /// <summary>
      /// The runtime fields are copied explicitly after cloning, so the clone carries the runtime
      /// count and tag that TryMergeWith reads and sums.
      /// </summary>
      IRewardItem IRewardItem.CloneForMerge()
      {
        var clone = Cloner.Clone(this);
        clone.runtimeCount = this.runtimeCount;
        clone.runtimeReasonTag = this.runtimeReasonTag;
        return clone;
      }

      /// <summary>
      /// Condition referenced by the YuzuSerializeIf attribute on DegreeRounding; it returns false.
      /// </summary>
      public bool DisableSerialize()
      {
        return false;
      }
    }

    /// <summary>
    /// One row of the rounding table: amounts up to and including RightBorder are rounded up to a
    /// multiple of DegreeRounding.
    /// </summary>
    [TangerineTooltip(@"Для округления значения.

For round the value.")]
    public class DegreeRoundingPeace
    {
      [YuzuMember]
      [TangerineTooltip(@"Граница, после которой нужно начинать округление.

The border after which to start rounding.")]
      public int RightBorder { get; [Obsolete("Yuzu Only")]set; }
      
      [YuzuMember]
      [TangerineTooltip(@"До какого числа округлять.

To what number to round.")]
      public double DegreeRounding { get; [Obsolete("Yuzu Only")]set; } = 1;
      
      [Obsolete("Yuzu Only")]
      public DegreeRoundingPeace()
      {
      }

      public DegreeRoundingPeace(int rightBorder, int degreeRounding)
      {
        RightBorder = rightBorder;
        DegreeRounding = degreeRounding;
      }
    }

    /// <summary>
    /// Frozen quest currency reward. Apply credits RewardCount and adds the negative write-off to
    /// the deficit, as two separate storage changes.
    /// </summary>
    public class QuestCurrencyRewardItemApplied : IRewardItem, IListEntity
    {
      /// <summary>
      /// Mutable only through merging, which sums amounts.
      /// </summary>
      public int RewardCount { get; private set; }
      
      private readonly string reasonTag;
      /// <summary>
      /// Holds the negative write-off from CalculateRewardCount, summed on merge.
      /// </summary>
      private int shortageBalanceChangeCount;
      
      string IListEntity.EntityId => null;
      
      public QuestCurrencyRewardItemApplied(int rewardCount, int shortageBalanceChangeCount, string reasonTag)
      {
        RewardCount = rewardCount;
        this.shortageBalanceChangeCount = shortageBalanceChangeCount;
        this.reasonTag = reasonTag;
      }

      string IRewardItem.GetModeMarkerId() => "QuestCurrency";

      void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
      {
        if (suggestedNumberAcceptors == null)
        {
          return;
        }
        foreach (var acceptor in suggestedNumberAcceptors)
        {
          acceptor.Number = RewardCount;
        }
      }

      /// <summary>
      /// EarnQuestCurrency rejects a negative RewardCount with ArgumentException, in which case the
      /// deficit is not changed.
      /// </summary>
      void IRewardItem.Apply()
      {
        var manager = QuestManager.Instance;
        manager.EarnQuestCurrency(this.RewardCount, this.reasonTag);
        manager.ChangeQuestCurrencyShortageBalance(this.shortageBalanceChangeCount);
      }

      /// <summary>
      /// Already frozen, so the same instance is applied.
      /// </summary>
      public IRewardItem BuildForApplying()
      {
        return this;
      }

      /// <summary>
      /// Merges any two applied items by summing both amounts; this item's reason tag is kept.
      /// </summary>
      bool IRewardItem.TryMergeWith(IRewardItem another)
      {
        if (another is QuestCurrencyRewardItemApplied typedAnother)
        {
          this.RewardCount += typedAnother.RewardCount;
          this.shortageBalanceChangeCount += typedAnother.shortageBalanceChangeCount;
          return true;
        }
        return false;
      }

      IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
      {
        return IListEntity.AfterType.None;
      }

      IRewardItem IRewardItem.CloneForMerge()
      {
        return Cloner.Clone(this);
      }
    }

    /// <summary>
    /// Reward that adjusts the quest currency deficit by Count. A positive Count raises the
    /// compensation later added by QuestCurrencyRewardItem; a negative Count lowers it.
    /// </summary>
    [TangerineTooltip("Set the quest currency deficit.")]
    public class QuestCurrencyShortageBalanceRewardItem : IRewardItem, IListEntity
    {
      [YuzuMember]
      [TangerineTooltip("The quantity to be added to the quest currency deficit.")]
      public int Count { get; [Obsolete("Yuzu Only")]set; }

      string IListEntity.EntityId => null;

      public QuestCurrencyShortageBalanceRewardItem()
      {
      }
      
      public string GetModeMarkerId() => "QuestCurrencyShortageBalance";

      public void Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
      {
        if (suggestedNumberAcceptors != null)
        {
          foreach (var acceptor in suggestedNumberAcceptors)
          {
            acceptor.Number = Count;
          }
        }
      }

      public void Apply()
      {
        // Added without a clamp, so the stored deficit can become negative.
        QuestManager.Instance.ChangeQuestCurrencyShortageBalance(this.Count);
      }

      public IRewardItem BuildForApplying()
      {
        return this;
      }

      /// <summary>
      /// Merges by summing counts; any two items of this type merge.
      /// </summary>
      public bool TryMergeWith(IRewardItem another)
      {
        if (another is QuestCurrencyShortageBalanceRewardItem typedAnother)
        {
          Count += typedAnother.Count;
          return true;
        }
        return false;
      }

      IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
      {
        return IListEntity.AfterType.None;
      }

      IRewardItem IRewardItem.CloneForMerge()
      {
        return Cloner.Clone(this);
      }
    }

    /// <summary>
    /// Keys read from the settings provider; DefaultQuestCurrency is the balance used while storage
    /// holds no currency value.
    /// </summary>
    public enum Setting
    {
      DefaultQuestCurrency
    }

    /// <summary>
    /// Notified once per item id whose progress changed, disappeared or appeared during
    /// RecalculateCache, after all caches are updated.
    /// </summary>
    public readonly SubscriptionHelper<string> ItemProgressChanged;
    /// <summary>
    /// Set once by Activate; the applied reward items reach the manager through it.
    /// </summary>
    public static QuestManager Instance { get; private set; }

    /// <summary>
    /// Format string that receives the current quest day number as its only argument to give the
    /// path loaded into QuestDay.
    /// </summary>
    private readonly string questDaysLocationPathPattern;
    private readonly SettingsProvider<Setting> settings;
    private readonly IQuestManagerEnvironment environment;
    private readonly IEventsConsumer eventsConsumer;
    /// <summary>
    /// Passed to RewardsManager.RegisterProvider in Initialize.
    /// </summary>
    private readonly int rewardSystemPriority;

    /// <summary>
    /// Only allocates the empty caches; storage is first read when RecalculateCache runs on a
    /// storage change, and members that use currentQuestDay depend on that having happened.
    /// </summary>
    private QuestManager(
      string questDaysLocationPathPattern,
      SettingsProvider<Setting> settings,
      IQuestManagerEnvironment environment,
      IEventsConsumer eventsConsumer,
      int rewardSystemPriority,
      string fragmentRewardAssetPath)
    {
      this.questDaysLocationPathPattern = questDaysLocationPathPattern;
      this.settings = settings;
      this.environment = environment;
      this.eventsConsumer = eventsConsumer;
      this.rewardSystemPriority = rewardSystemPriority;
      this.fragmentRewardAssetPath = fragmentRewardAssetPath;
      cachedNotUnavailableQuests = new List<CachedActiveQuest>();
      cachedActiveQuests = new List<CachedActiveQuest>();
      cachedActiveAvailableQuests = new List<CachedActiveQuest>();
      cachedPurchasableQuests = new HashSet<CachedActiveQuest>();
      cachedActiveUnfinishedQuests = new List<CachedActiveQuest>();
      cachedFinishedQuests = new List<CachedActiveQuest>();
      ItemProgressChanged = new BasicSubscriptionHelper<string>("QuestManagerItemProgressChanged", 50);
      cachedCharacterDisabledNavigationPointIds = new Dictionary<string, HashSet<string>>();
      cachedCharacterDisabledNavigationGroupIds = new Dictionary<string, HashSet<string>>();
      cachedCharacterParallelAnimationIds = new Dictionary<string, string>();
      cachedNailedCharacterIds = new HashSet<string>();
      cachedAvailableRoomIds = new HashSet<string>();
      cachedEnabledCharacterIds = new HashSet<string>();
      cachedItemsProgress = new Dictionary<string, int>();
      cachedOwnedThings = new List<QuestDayThingType>();
      cachedOwnedInGameCollectableCardTypes = new List<InGameCollectableCardType>();
      cachedOwnedInGameCollectableCardIndexes = new HashSet<int>();
      ownedInGameCollectableCards = new Dictionary<string, int>();
      forAppearanceWatchQuestsTypes = new List<QuestType>();
      cachedWatchedInReversOrderCutscenes = new List<(string, QuestType)>();
      runtimePurchasingQuestTypes = new List<QuestType>();
    }

    /// <summary>
    /// Snapshot of one reachable quest for a single recalculation; new instances are created each
    /// time, so code that compares across recalculations uses QuestTypeIdComparer.
    /// </summary>
    private class CachedActiveQuest
    {
      public readonly QuestType QuestType;
      public readonly DateTimeOffset? FinishedDate;
      public readonly bool IsFinishWatched;
      /// <summary>
      /// Left mutable because it is filled after the discovery pass, from the required-quests date
      /// when there is one, else from the finish date of the predecessor that revealed the quest.
      /// </summary>
      public DateTimeOffset AvailableDate;

      public CachedActiveQuest(QuestType questType, DateTimeOffset? finishedDate, bool isFinishWatched)
      {
        QuestType = questType;
        FinishedDate = finishedDate;
        IsFinishWatched = isFinishWatched;
      }

      /// <summary>
      /// Compares by quest id so Except can find quests that are new since the previous
      /// recalculation, even though every snapshot object is rebuilt.
      /// </summary>
      public static readonly IEqualityComparer<CachedActiveQuest> QuestTypeIdComparer = new QuestTypeIdEqualityComparer();

      private sealed class QuestTypeIdEqualityComparer : IEqualityComparer<CachedActiveQuest>
      {
        public bool Equals(CachedActiveQuest x, CachedActiveQuest y)
        {
          return string.Equals(x?.QuestType.Id, y?.QuestType.Id);
        }

        public int GetHashCode(CachedActiveQuest obj)
        {
          return obj.QuestType.Id.GetHashCode();
        }
      }
    }

    /// <summary>
    /// Every quest reachable this day, whatever its stored state; the other quest lists and the
    /// purchasable set hold objects from it, and GetQuest takes AvailableDate and FinishedDate from
    /// it.
    /// </summary>
    private readonly List<CachedActiveQuest> cachedNotUnavailableQuests;
    /// <summary>
    /// Reachable quests whose finish has not been watched, kept in on-screen step order by
    /// RecalculateCache.
    /// </summary>
    private readonly List<CachedActiveQuest> cachedActiveQuests;
    /// <summary>
    /// Reachable quests that have no storage entry yet, that is, not yet purchased.
    /// </summary>
    private readonly List<CachedActiveQuest> cachedActiveAvailableQuests;
    /// <summary>
    /// Subset of the not-yet-purchased quests that are not unbeatable and are affordable now; it
    /// holds the same objects GetQuest finds, so reference lookup works.
    /// </summary>
    private readonly HashSet<CachedActiveQuest> cachedPurchasableQuests;
    /// <summary>
    /// Reachable quests without a finish date, which includes quests not yet purchased; rooms,
    /// characters, navigation and world path come from these.
    /// </summary>
    private readonly List<CachedActiveQuest> cachedActiveUnfinishedQuests;
    /// <summary>
    /// Reachable finished quests, sorted by finish time.
    /// </summary>
    private readonly List<CachedActiveQuest> cachedFinishedQuests;
    /// <summary>
    /// Appearance and finish cutscenes of reachable quests, newest first.
    /// </summary>
    private readonly List<(string path, QuestType questType)> cachedWatchedInReversOrderCutscenes;
    private readonly Dictionary<string, int> cachedItemsProgress;
    private readonly HashSet<string> cachedNailedCharacterIds;
    private readonly Dictionary<string, string> cachedCharacterParallelAnimationIds;
    private readonly HashSet<string> cachedEnabledCharacterIds;
    private readonly HashSet<string> cachedAvailableRoomIds;
    private readonly Dictionary<string, HashSet<string>> cachedCharacterDisabledNavigationPointIds;
    private readonly Dictionary<string, HashSet<string>> cachedCharacterDisabledNavigationGroupIds;
    private readonly List<QuestDayThingType> cachedOwnedThings;
    private readonly List<InGameCollectableCardType> cachedOwnedInGameCollectableCardTypes;
    /// <summary>
    /// Collectable card id mapped to the quest day number in which it was obtained.
    /// </summary>
    private readonly Dictionary<string, int> ownedInGameCollectableCards;
    /// <summary>
    /// Distinct day numbers in which owned cards were obtained; used to choose the start page.
    /// </summary>
    private readonly HashSet<int> cachedOwnedInGameCollectableCardIndexes;
    private readonly string fragmentRewardAssetPath;
    /// <summary>
    /// Quests the player started buying; kept only in memory and cleared per quest by
    /// PurchaseQuest.
    /// </summary>
    private readonly List<QuestType> runtimePurchasingQuestTypes;
    private QuestDay currentQuestDay;
    private string cachedActualWorldPath;
    private QuestType cachedPotentialAppearanceQuestType;
    private int? cashedStartPageIndex;
    private QuestType cachedFirstPurchasedQuestType;
    /// <summary>
    /// Counts finished quests whose finish has been watched; GetDayProgress divides this.
    /// </summary>
    private int cachedFinishedQuestsCount;
    /// <summary>
    /// Reachable, unpurchased quests with an appearance cutscene not yet watched, in discovery
    /// order.
    /// </summary>
    private readonly List<QuestType> forAppearanceWatchQuestsTypes;
    /// <summary>
    /// First day reward not yet consumed, or null when all are consumed.
    /// </summary>
    private QuestDayRewardType cachedNextQuestDayRewardType;
    private ISubscription storageSubscription;

    /// <summary>
    /// Raised after each recalculation and by purchase preparation and quest finishing.
    /// </summary>
    private event Action Changed;
    
    public string ActualWorldPath => this.cachedActualWorldPath;

    /// <summary>
    /// Falls back to the DefaultQuestCurrency setting while storage has no stored value.
    /// </summary>
    public int QuestCurrency => GetQuestCurrency(AsyncStorage2<SharedStorage>.Instance);

    public int TotalQuestCurrency => GetTotalQuestCurrency(AsyncStorage2<SharedStorage>.Instance);

    /// <summary>
    /// Taken from the loaded QuestDay, which RecalculateCache keeps in step with the stored day
    /// number.
    /// </summary>
    public int CurrentQuestDayNumber => this.currentQuestDay.Number;

    /// <summary>
    /// Subscribes to changes of the Storage member and registers as a rewards provider at the
    /// configured priority.
    /// </summary>
    private void Initialize()
    {
      AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref this.storageSubscription, null, typeof(Storage), OnStorageChanged);
      RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
    }

    public List<QuestItem> GetActiveQuests()
    {
      // States are recomputed by GetQuest on each call; the order follows the step ordering of
      // cachedActiveQuests.
      return this.cachedActiveQuests.Select(cachedActiveQuest => GetQuest(cachedActiveQuest.QuestType)).ToList();
    }

    public IEnumerable<QuestItem> EnumerateActiveQuests()
    {
      // Lazy: the cache is read when the result is enumerated, not when this is called.
      return this.cachedActiveQuests.Select(cachedActiveQuest => GetQuest(cachedActiveQuest.QuestType));
    }

    public List<QuestItem> GetActiveUnfinishedQuests()
    {
      return this.cachedActiveUnfinishedQuests.Select(cachedActiveQuest => GetQuest(cachedActiveQuest.QuestType)).ToList();
    }

    public List<QuestItem> GetFinishedQuests()
    {
      return this.cachedFinishedQuests.Select(cachedActiveQuest => GetQuest(cachedActiveQuest.QuestType)).ToList();
    }

    public List<(string path, QuestType questType)> GetWatchedInReversOrderCutscenes()
    {
      // Returns the internal list itself, which RecalculateCache clears and refills.
      return this.cachedWatchedInReversOrderCutscenes;
    }

    public float GetDayProgress()
    {
      var questsCount = this.currentQuestDay.GetQuestsCount(true);
      // Watched finishes over the quest count, capped at 1: 3 of 12 gives 0.25; a day reporting
      // zero quests uses 1 as divisor and gives 0.
      return Math.Min(1, cachedFinishedQuestsCount / Math.Max(1f, questsCount));
    }

    public string GetDayIconScene()
    {
      return this.currentQuestDay.IconScenePath;
    }

    public int GetDayNumber()
    {
      return this.currentQuestDay.Number;
    }

    public List<string> GetEnabledCharacterIds()
    {
      return this.cachedEnabledCharacterIds.ToList();
    }

    public bool IsCharacterEnabled(string characterId)
    {
      return this.cachedEnabledCharacterIds.Contains(characterId);
    }

    public bool IsCharacterNailed(string characterId)
    {
      return this.cachedNailedCharacterIds.Contains(characterId);
    }

    public string GetCharacterParallelAnimation(string characterId)
    {
      // Null when no unfinished reachable quest gives this character a parallel animation.
      this.cachedCharacterParallelAnimationIds.TryGetValue(characterId, out var parallelAnimationId);
      return parallelAnimationId;
    }

    public bool IsRoomAvailable(string roomId)
    {
      return this.cachedAvailableRoomIds.Contains(roomId);
    }

    public List<string> GetCharacterDisabledNavigationPoints(string characterId)
    {
      // Returns a copy; characters not enabled by an unfinished quest get an empty list.
      if (this.cachedCharacterDisabledNavigationPointIds.TryGetValue(characterId, out var disabledPointIds))
      {
        return disabledPointIds.ToList();
      }
      return new List<string>();
    }

    public List<string> GetCharacterDisabledNavigationGroups(string characterId)
    {
      if (this.cachedCharacterDisabledNavigationGroupIds.TryGetValue(characterId, out var disabledGroupIds))
      {
        return disabledGroupIds.ToList();
      }
      return new List<string>();
    }

    public QuestType PeekForAppearanceWatchQuestType()
    {
      if (this.forAppearanceWatchQuestsTypes.Count == 0)
      {
        return null;
      }
      // Oldest pending appearance cutscene in discovery order; it stays here until consumed.
      return this.forAppearanceWatchQuestsTypes[0];
    }

    public QuestType PeekForPotentialAppearanceQuestType()
    {
      // Set during discovery for a quest whose requirements are all stored but not all finished,
      // or otherwise not yet shown, and whose appearance cutscene is unwatched; the last such
      // quest met wins.
      return this.cachedPotentialAppearanceQuestType;
    }

    public void ConsumeForAppearanceWatchQuestType(QuestType questType)
    {
      // Only a quest that is still pending is persisted as watched, so repeated calls do nothing.
      if (!this.forAppearanceWatchQuestsTypes.Remove(questType))
      {
        return;
      }

      AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        // Storing the id fires a storage change, and the next recalculation drops the quest from
        // the pending list.
        storage.WatchedAppearanceQuestIds.Add(questType.Id);
      });
    }

    public bool HasFirstPurchasedQuest()
    {
      // Refers to the first unfinished stored quest met while enumerating the stored states.
      return this.cachedFirstPurchasedQuestType != null;
    }

    public QuestItem GetFirstPurchasedQuest()
    {
      if (this.cachedFirstPurchasedQuestType != null)
      {
        return GetQuest(this.cachedFirstPurchasedQuestType);
      }
      return null;
    }

    public bool HasFirstPurchasingQuest()
    {
      return this.runtimePurchasingQuestTypes.Count > 0;
    }

    public QuestItem GetFirstPurchasingQuest()
    {
      // Returns the quest registered first by PreparePurchaseQuest that is still pending.
      if (this.runtimePurchasingQuestTypes.Count >= 1)
      {
        return GetQuest(this.runtimePurchasingQuestTypes[0]);
      }
      return null;
    }

    public QuestItem GetQuest(string questTypeId)
    {
      // Returns null for ids that are not part of the current quest day.
      var questType = this.currentQuestDay.GetQuestType(questTypeId);
      if (questType != null)
      {
        return GetQuest(questType);
      }
      return null;
    }

    public QuestItem GetQuest(QuestType questType)
    {
      // State rule: a storage entry means Purchased, Finished or FinishWatched depending on its
      // fields; without one, a reachable quest is Purchasable or Available and anything else is
      // Unavailable. Example: reachable, affordable, not stored gives Purchasable.
      var activeQuest = this.cachedNotUnavailableQuests.FirstOrDefault(activeQuest => activeQuest.QuestType == questType);
      var questState = Cyvinix.Core1.Common.Store.AsyncStorage2<SharedStorage>.Instance.Get<Storage>().QuestStateById.TryGetValue(questType.Id, out var storageQuestState)
        ? (storageQuestState.FinishedDate != null ? (storageQuestState.IsFinishWatched ? QuestItem.QuestState.FinishWatched : QuestItem.QuestState.Finished) : QuestItem.QuestState.Purchased)
        : (activeQuest != null ? (cachedPurchasableQuests.Contains(activeQuest) ? QuestItem.QuestState.Purchasable : QuestItem.QuestState.Available) : QuestItem.QuestState.Unavailable);
      return new QuestItem(questType, questState, activeQuest?.AvailableDate, activeQuest?.FinishedDate);
    }

    private bool CheckSolvency(QuestType questType)
    {
      // Uses the current balance, including the default from settings when nothing is stored.
      return this.QuestCurrency >= questType.StarsCost;
    }

    /// <summary>
    /// Rejects negative counts; credits both the spendable balance and the lifetime total, which
    /// spending never lowers.
    /// </summary>
    private void EarnQuestCurrency(int count, string reason)
    {
      if (count < 0)
      {
        throw new ArgumentException();
      }
      Cyvinix.Core1.Common.Store.AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        // Based on QuestCurrency, so the first earning turns the settings default into a stored
        // value: default 5 plus 3 stores 8.
        storage.QuestCurrency = this.QuestCurrency + count;
        storage.TotalQuestCurrency = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().TotalQuestCurrency.GetValueOrDefault() + count;
      });
      this.eventsConsumer?.OnQuestCurrencyEarned(count, reason);
    }

    /// <summary>
    /// Rejects negative counts; the balance is floored at 0 instead of going negative.
    /// PurchaseQuest calls it from inside its own Change callback.
    /// </summary>
    private void SpendQuestCurrency(int count, string reason)
    {
      if (count < 0)
      {
        throw new ArgumentException();
      }
      Cyvinix.Core1.Common.Store.AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.QuestCurrency = this.QuestCurrency - count;
        if (storage.QuestCurrency < 0)
        {
          storage.QuestCurrency = 0;
        }
      });
      this.eventsConsumer?.OnQuestCurrencySpent(count, reason);
    }

    /// <summary>
    /// Adds the signed count with no clamp; reward items pass negative write-offs here.
    /// </summary>
    public void ChangeQuestCurrencyShortageBalance(int count)
    {
      Cyvinix.Core1.Common.Store.AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.QuestCurrencyShortageBalance += count;
      });
    }

    public int GetQuestCurrencyShortageBalance()
    {
      return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().QuestCurrencyShortageBalance;
    }

    /// <summary>
    /// In-memory only, so Changed is raised directly because no storage change will trigger it.
    /// </summary>
    public void PreparePurchaseQuest(QuestType questType)
    {
      this.runtimePurchasingQuestTypes.Add(questType);
      this.Changed?.Invoke();
    }

    /// <summary>
    /// Buys a quest only in the Purchasable state. An Available quest the player cannot afford
    /// reports the shortfall to the environment; other states, including an affordable but
    /// unbeatable quest, return silently.
    /// </summary>
    public void PurchaseQuest(QuestType questType)
    {
      // Removed first, so a failed attempt also ends the pending purchase.
      this.runtimePurchasingQuestTypes.Remove(questType);
      var quest = GetQuest(questType);
      if (quest.State != QuestItem.QuestState.Purchasable)
      {
        if (quest.State == QuestItem.QuestState.Available && !CheckSolvency(questType))
        {
          this.environment.OnNotEnoughQuestCurrency(questType);
        }
        return;
      }
      Cyvinix.Core1.Common.Store.AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.WatchedAppearanceQuestIds.Remove(questType.Id);
        // An entry with no finish date is what GetQuest reads as Purchased.
        storage.QuestStateById[questType.Id] = new StorageQuestState(false, null);
        this.SpendQuestCurrency(questType.StarsCost, "PurchaseQuest");
      });
    }

    /// <summary>
    /// Only a Purchased quest can be finished. OnQuestCompleted fires before the finish is stored.
    /// </summary>
    public void FinishQuest(QuestType questType)
    {
      var quest = GetQuest(questType);
      if (quest.State != QuestItem.QuestState.Purchased)
      {
        return;
      }
      this.eventsConsumer?.OnQuestCompleted(questType, this.currentQuestDay);
      Cyvinix.Core1.Common.Store.AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.QuestStateById[questType.Id] = new StorageQuestState(false, DateTime.UtcNow);
        // Counts every stored entry, purchased or finished, against the day's quest count;
        // reaching it advances the day.
        if (storage.QuestStateById.Count >= this.currentQuestDay.GetQuestsCount(false))
        {
          storage.CurrentQuestDayNumber++;
          this.eventsConsumer?.OnQuestDayCompleted(this.currentQuestDay);
          // Clears the day's per-quest data; the next recalculation sees a different day number
          // and loads the new day.
          ResetOnCurrentQuestDayNumberChanged();
        }
      });
      Changed?.Invoke();
    }

    public bool HasPurchasableQuests()
    {
      return cachedPurchasableQuests.Count > 0;
    }
    
    /// <summary>
    /// Currency, deficit, opened thing ids and the last watched date are not touched here except
    /// where listed; only per-day quest data is cleared.
    /// </summary>
    private void ResetOnCurrentQuestDayNumberChanged()
    {
      AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.QuestStateById.Clear();
        storage.WatchedAppearanceQuestIds.Clear();
        storage.ConsumedQuestDayRewardTypeIds.Clear();
        storage.LastWatchedQuestDate = null;
      });
    }

    /// <summary>
    /// Only a Finished quest moves to FinishWatched; its finish date is kept.
    /// </summary>
    public void WatchFinishedQuest(QuestType questType)
    {
      var quest = GetQuest(questType);
      if (quest.State != QuestItem.QuestState.Finished)
      {
        return;
      }
      AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.QuestStateById[questType.Id] = new StorageQuestState(true,
          storage.QuestStateById[questType.Id].FinishedDate);
      });
    }

    public DateTimeOffset? GetLastWatchedQuestDate()
    {
      return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().LastWatchedQuestDate;
    }

    public void SetLastWatchedQuestDate(DateTimeOffset date)
    {
      var currentDateValue = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().LastWatchedQuestDate;
      // Only moves forward: an equal or earlier date is ignored.
      if (currentDateValue != null && date <= currentDateValue.Value)
      {
        return;
      }
      AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.LastWatchedQuestDate = date;
      });
    }

    public IEnumerable<RewardItem> EnumerateRewardItems()
    {
      // One entry per day reward, each with its state and timeline position computed now.
      return this.currentQuestDay.EnumerateDayRewards().Select(GetRewardItem);
    }

    public bool HasPotentialReward()
    {
      if (this.cachedNextQuestDayRewardType == null)
      {
        return false;
      }
      var item = GetRewardItem(this.cachedNextQuestDayRewardType);
      if (item == null || item.State == RewardItem.ItemState.Consumed)
      {
        return false;
      }
      // Counts reachable finished quests whether or not watched, while availability uses watched
      // progress, so a reward can be potential before it becomes Available.
      return cachedFinishedQuests.Count >= item.Type.GetPassedQuestsRequirement(currentQuestDay.GetQuestsCount(false));
    }

    public int GetItemProgress(string itemId)
    {
      // Items with no known progress report 1.
      const int defaultProgress = 1;
      if (!this.cachedItemsProgress.TryGetValue(itemId, out var progress))
      {
        return defaultProgress;
      }
      return progress;
    }

    public IEnumerable<ThingItem> EnumerateOwnedThings()
    {
      return this.cachedOwnedThings.Select(GetThingItem);
    }

    public IEnumerable<InGameCollectableCardType> EnumerateOwnedMemories()
    {
      // Returns the internal list, which RecalculateCache rebuilds.
      return this.cachedOwnedInGameCollectableCardTypes;
    }

    public ThingItem GetThingItem(string thingTypeId)
    {
      var thingType = this.currentQuestDay.GetThingType(thingTypeId);
      if (thingType != null)
      {
        return GetThingItem(thingType);
      }
      return null;
    }

    /// <summary>
    /// Not owned gives Unavailable; owned items are Opened once their id is stored as opened,
    /// otherwise Owned.
    /// </summary>
    private ThingItem GetThingItem(QuestDayThingType thingType)
    {
      if (!this.cachedOwnedThings.Contains(thingType))
      {
        return new ThingItem(this, thingType, ThingItem.ThingState.Unavailable);
      }
      var isOpened = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().OpenedQuestThingIds.Contains(thingType.Id);
      return new ThingItem(this, thingType, !isOpened ? ThingItem.ThingState.Owned : ThingItem.ThingState.Opened);
    }

    public int GetQuestCurrency(SharedStorage storage)
    {
      // A null stored value means no currency has been stored yet, so the settings default is
      // used.
      return storage.Get<Storage>().QuestCurrency ?? this.settings.GetValue<int>(Setting.DefaultQuestCurrency);
    }

    public int GetTotalQuestCurrency(SharedStorage storage)
    {
      // Returns 0 when no total has been stored.
      return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().TotalQuestCurrency.GetValueOrDefault();
    }

    public void Subscribe(Action onChanged)
    {
      this.Changed += onChanged;
      // Calls the handler at once so the subscriber starts from the current state.
      onChanged();
    }

    public void Unsubscribe(Action onChanged)
    {
      this.Changed -= onChanged;
    }

    /// <summary>
    /// Looks only at the first unconsumed reward; returns it only if it is Available now.
    /// </summary>
    public RewardItem FindNextAvailableRewardItem()
    {
      if (this.cachedNextQuestDayRewardType == null)
      {
        return null;
      }
      var item = GetRewardItem(this.cachedNextQuestDayRewardType);
      if (item.State == RewardItem.ItemState.Available)
      {
        return item;
      }
      return null;
    }

    public int GetStartPageIndex()
    {
      // Recomputed on every call; a null result means no card manager and falls back to the
      // current day's page index.
      this.cashedStartPageIndex = RecalculateStartPageIndex();
      if (this.cashedStartPageIndex.HasValue)
      {
        return this.cashedStartPageIndex.Value;
      }

      return this.CurrentQuestDayNumber - 1;
    }

    /// <summary>
    /// Индексы карточек, которые есть у игрока
    /// </summary>
    public IEnumerable<int> GetOwnedInGameCollectableCardIndexes()
    {
      return this.cachedOwnedInGameCollectableCardIndexes;
    }

    /// <summary>
    /// Only an Owned thing is marked; Unavailable and already Opened things are left alone.
    /// </summary>
    private void MarkThingAsOpened(QuestDayThingType thingType)
    {
      var thing = GetThingItem(thingType);
      if (thing.State != ThingItem.ThingState.Owned)
      {
        return;
      }
      AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        storage.OpenedQuestThingIds.Add(thingType.Id);
      });
    }

    /// <summary>
    /// Order matters: caches first, then pruning of opened ids, which may cause one more storage
    /// change and pass, then subscriber notification.
    /// </summary>
    private void OnStorageChanged(Type type)
    {
      this.RecalculateCache();
      this.OnCacheRecalculatedOnStorageChange();
      this.Changed?.Invoke();
    }

    /// <summary>
    /// Rebuilds all caches from storage and the current QuestDay: discover reachable quests, date
    /// and order them, replay things, cards and item progress, then derive purchasable, cutscene,
    /// room, character and reward data and send notifications.
    /// </summary>
    private void RecalculateCache()
    {
      var isFirstCalculation = this.currentQuestDay == null;
      // The day data is loaded only on the first run or when the stored day number differs from
      // the loaded one.
      if (this.currentQuestDay == null || this.currentQuestDay.Number != AsyncStorage2<SharedStorage>.Instance.Get<Storage>().CurrentQuestDayNumber)
      {
        this.currentQuestDay = new QuestDay(AsyncStorage2<SharedStorage>.Instance.Get<Storage>().CurrentQuestDayNumber);
        Node.Load(string.Format(this.questDaysLocationPathPattern, AsyncStorage2<SharedStorage>.Instance.Get<Storage>().CurrentQuestDayNumber), this.currentQuestDay);
      }

      var appearanceDateByPreviousQuest = new Dictionary<QuestType, DateTimeOffset>();
      var appearanceDateByRequiredQuests = new Dictionary<QuestType, DateTimeOffset>();

      var finishedQuestTypes = new List<(QuestType, StorageQuestState)>();
      // Starts from the progress left by previous days; finished quests of this day overwrite it
      // later.
      var itemsProgress =
        this.currentQuestDay.EnumeratePreviousItemsProgress().ToDictionary(pair => pair.Item1, pair => pair.Item2);
      // Kept to report quests that newly appear at the end.
      var oldCachedActiveQuests = new List<CachedActiveQuest>(this.cachedActiveQuests);
      this.cachedNotUnavailableQuests.Clear();
      this.cachedActiveQuests.Clear();
      this.cachedActiveAvailableQuests.Clear();
      this.cachedActiveUnfinishedQuests.Clear();
      this.cachedFinishedQuests.Clear();
      this.cachedFinishedQuestsCount = 0;
      this.cachedFirstPurchasedQuestType = null;
      this.cachedPotentialAppearanceQuestType = null;

      // Marks a quest reachable through a finished predecessor, once per recalculation. Its
      // requirements must all be finished; then its dates are recorded and it is sorted into the
      // status lists.
      void TryAddNextQuestType(string nextQuestId, KeyValuePair<string, StorageQuestState> questById)
      {
        var nextQuestType = this.currentQuestDay.GetQuestType(nextQuestId);
        if (nextQuestType == null || this.cachedNotUnavailableQuests.Any(cachedActiveQuest => cachedActiveQuest.QuestType == nextQuestType))
        {
          return;
        }
        // True whenever the quest has any storage entry, purchased or finished.
        bool nextQuestWatched = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().QuestStateById.TryGetValue(nextQuestId, out var nextQuestState);
        // Обработка предзаготовленного события открытия для квеста
        var allRequiredQuestsAreFinished = true;
        var allRequiredQuestsAreStored = true;
        // A missing requirement entry means not even purchased, and stops the check early; an
        // entry without finish date only fails the finished test.
        foreach (var requiredQuestId in nextQuestType.RequiredFinishedQuestIds)
        {
          if (!AsyncStorage2<SharedStorage>.Instance.Get<Storage>().QuestStateById.TryGetValue(requiredQuestId, out var requiredQuestState))
          {
            allRequiredQuestsAreFinished = false;
            allRequiredQuestsAreStored = false;
            break;
          }
          if (requiredQuestState.FinishedDate == null)
          {
            allRequiredQuestsAreFinished = false;
          }
        }
        // A quest whose requirements are stored but maybe unfinished can already be announced as a
        // potential appearance, provided it is not stored and its appearance was not watched.
        if (!string.IsNullOrEmpty(nextQuestType.AppearanceCutscenePath) && allRequiredQuestsAreStored &&
            !nextQuestWatched && !AsyncStorage2<SharedStorage>.Instance.Get<Storage>().WatchedAppearanceQuestIds.Contains(nextQuestType.Id))
        {
          this.cachedPotentialAppearanceQuestType = nextQuestType;
        }
        // Quests with unfinished requirements stay unreachable this pass.
        if (!allRequiredQuestsAreFinished)
        {
          return;
        }
        if (appearanceDateByPreviousQuest.TryGetValue(nextQuestType, out var date))
        {
          if (questById.Value.FinishedDate < date)
          {
            appearanceDateByPreviousQuest[nextQuestType] = questById.Value.FinishedDate.Value;
          }
        }
        else
        {
          appearanceDateByPreviousQuest[nextQuestType] = questById.Value.FinishedDate.Value;
        }
        // Latest finish among the required quests; it takes precedence as the appearance date.
        if (nextQuestType.RequiredFinishedQuestIds.Count > 0 && !appearanceDateByRequiredQuests.ContainsKey(nextQuestType))
        {
          appearanceDateByRequiredQuests[nextQuestType] = nextQuestType.RequiredFinishedQuestIds.Max(requiredQuestId =>
          {
            var storageQuestState = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().QuestStateById[requiredQuestId];
            return storageQuestState.FinishedDate.Value;
          });
        }
        // A quest without storage entry gets the default state: no finish date and not watched.
        var cachedActiveQuest = new CachedActiveQuest(nextQuestType, nextQuestState.FinishedDate, nextQuestState.IsFinishWatched);
        cachedNotUnavailableQuests.Add(cachedActiveQuest);
        if (!nextQuestWatched)
        {
          cachedActiveAvailableQuests.Add(cachedActiveQuest);
        }
        if (nextQuestState.FinishedDate == null)
        {
          cachedActiveUnfinishedQuests.Add(cachedActiveQuest);
        }
        else
        {
          cachedFinishedQuests.Add(cachedActiveQuest);
        }
        if (!nextQuestState.IsFinishWatched)
        {
          cachedActiveQuests.Add(cachedActiveQuest);
        }
      }

      // The first quest is seeded as if revealed by a virtual predecessor finished at
      // DateTimeOffset.MinValue, so it is reachable from the start.
      TryAddNextQuestType(this.currentQuestDay.GetFirstQuestType().Id, new KeyValuePair<string, StorageQuestState>("EntryPointQuest", new StorageQuestState(true, DateTimeOffset.MinValue)));
      // Stored ids unknown to the current day are skipped; each finished quest reveals its next
      // quests.
      foreach (var questById in AsyncStorage2<SharedStorage>.Instance.Get<Storage>().QuestStateById)
      {
        var questType = this.currentQuestDay.GetQuestType(questById.Key);
        if (questType == null)
        {
          continue;
        }
        if (questById.Value.FinishedDate != null)
        {
          finishedQuestTypes.Add((questType, questById.Value));
        }
        if (questById.Value.FinishedDate == null)
        {
          if (this.cachedFirstPurchasedQuestType == null)
          {
            this.cachedFirstPurchasedQuestType = questType;
          }
        }
        else
        {
          if (questById.Value.IsFinishWatched)
          {
            this.cachedFinishedQuestsCount++;
          }
          foreach (var nextQuestId in questType.NextQuestIds)
          {
            TryAddNextQuestType(nextQuestId, questById);
          }
        }
      }
      // Every reachable quest has a predecessor date, so the fallback lookup finds an entry.
      foreach (var cachedActiveQuest in this.cachedNotUnavailableQuests)
      {
        if (!appearanceDateByRequiredQuests.TryGetValue(cachedActiveQuest.QuestType, out cachedActiveQuest.AvailableDate))
        {
          cachedActiveQuest.AvailableDate = appearanceDateByPreviousQuest[cachedActiveQuest.QuestType];
        }
      }
      this.cachedNotUnavailableQuests.Sort((quest1, quest2) =>
      {
        // Unfinished quests sort one millisecond after they appeared, so a quest revealed by a
        // finish sorts just after that finish; ties fall back to ordinal id order.
        var compareDates = DateTimeOffset.Compare(quest1.FinishedDate ?? quest1.AvailableDate.AddMilliseconds(1), quest2.FinishedDate ?? quest2.AvailableDate.AddMilliseconds(1));
        if (compareDates != 0)
        {
          return compareDates;
        }
        return string.CompareOrdinal(quest1.QuestType.Id, quest2.QuestType.Id);
      });
      // Chronological order of finishes, used to replay item progress and thing and card changes
      // in the order they happened.
      finishedQuestTypes.Sort((quest1, quest2) => DateTimeOffset.Compare(quest1.Item2.FinishedDate.Value, quest2.Item2.FinishedDate.Value));
      // Builds the display order. Walking quests chronologically, each finished quest already
      // placed is removed if watched, or else kept with the insertion point just past it. The
      // quests it revealed then follow; a next-phase quest takes the slot, the rest go to the end
      // by id. Example: byStep [A], A watched, B and C revealed with C the next phase of A: [C,
      // B].
      var byStepPositions = new List<CachedActiveQuest>();
      var byAvailabilityPositions = new List<CachedActiveQuest>();
      if (cachedNotUnavailableQuests.Count > 0)
      {
        byStepPositions.Add(cachedNotUnavailableQuests[0]);
        for (var j = 0; j < cachedNotUnavailableQuests.Count; j++)
        {
          var cachedActiveQuest = cachedNotUnavailableQuests[j];
          if (cachedActiveQuest.FinishedDate != null)
          {
            var index = byStepPositions.IndexOf(cachedActiveQuest);
            if (index >= 0)
            {
              if (cachedActiveQuest.IsFinishWatched)
              {
                byStepPositions.RemoveAt(index);
              }
              else
              {
                ++index;
              }
              byAvailabilityPositions.Clear();
              CachedActiveQuest nextCachedActiveQuest = null;
              for (var k = j + 1; k < cachedNotUnavailableQuests.Count; k++)
              {
                var other = cachedNotUnavailableQuests[k];
                // Same instant means this quest was revealed by the finish being processed.
                if (cachedActiveQuest.FinishedDate == other.AvailableDate)
                {
                  byAvailabilityPositions.Add(other);
                  if (other.QuestType.IsNextPhaseOf(cachedActiveQuest.QuestType))
                  {
                    nextCachedActiveQuest = other;
                  }
                }
              }
              byAvailabilityPositions.Sort((quest1, quest2) => string.CompareOrdinal(quest1.QuestType.Id, quest2.QuestType.Id));
              var isFirst = true;
              if (nextCachedActiveQuest != null)
              {
                isFirst = false;
                byAvailabilityPositions.Remove(nextCachedActiveQuest);
                byAvailabilityPositions.Insert(0, nextCachedActiveQuest);
              }
              foreach (var cachedOtherActiveQuest in byAvailabilityPositions)
              {
                if (!isFirst)
                {
                  isFirst = true;
                  byStepPositions.Insert(index, cachedOtherActiveQuest);
                }
                else
                {
                  byStepPositions.Add(cachedOtherActiveQuest);
                }
              }
            }
          }
        }
      }
      // Сориторки по порядку
      this.cachedActiveQuests.Sort((lsh, rsh) =>
      {
        // Quests absent from the step list get position 100, so they sort after placed quests.
        var lshIndex = byStepPositions.IndexOf(lsh);
        var rshIndex = byStepPositions.IndexOf(rsh);
        if (lshIndex < 0)
        {
          lshIndex = 100;
        }
        if (rshIndex < 0)
        {
          rshIndex = 100;
        }
        return (lshIndex - rshIndex);
      });
      this.cachedFinishedQuests.Sort((lsh, rsh) => DateTimeOffset.Compare(lsh.FinishedDate.Value, rsh.FinishedDate.Value));
      // Добавляет итоговый прогресс по квестам
      foreach (var finishedQuestType in finishedQuestTypes)
      {
        // Later finishes overwrite progress set by earlier ones for the same item.
        foreach (var itemProgress in finishedQuestType.Item1.ItemsProgress)
        {
          itemsProgress[itemProgress.Key] = itemProgress.Value;
        }
      }
      // Добавляет вещи полученные на предыдущих сценах
      this.cachedOwnedThings.Clear();
      // Owned things and cards are rebuilt from previous days first, then current-day finishes are
      // replayed on top.
      this.cachedOwnedInGameCollectableCardTypes.Clear();
      this.ownedInGameCollectableCards.Clear();
      this.cachedOwnedInGameCollectableCardIndexes.Clear();
      foreach (var previousDayPair in this.currentQuestDay.PreviousDaysData)
      {
        this.cachedOwnedThings.AddRange(previousDayPair.Value.ThingTypes);
        foreach (var memoryType in previousDayPair.Value.MemoryTypes)
        {
          this.cachedOwnedInGameCollectableCardTypes.Add(memoryType);
          this.ownedInGameCollectableCards[memoryType.Id] = previousDayPair.Key;
        }
      }
      // Добавляет вещи полученные на этой сцене и удаляет вещи, которые больше не будут нужны
      foreach (var finishedQuestType in finishedQuestTypes)
      {
        // Per finished quest, additions come before removals, so a thing that quest both adds and
        // removes ends up removed; a later quest can add it again.
        this.cachedOwnedThings.AddRange(finishedQuestType.Item1.AddThingTypes);
        this.cachedOwnedThings.RemoveAll(thingType => finishedQuestType.Item1.RemoveThingIds.Contains(thingType.Id));
      }
      // Reversed so the most recently gained things come first.
      this.cachedOwnedThings.Reverse();

      foreach (var finishedQuestType in finishedQuestTypes)
      {
        foreach (var memoryType in finishedQuestType.Item1.AddMemoryTypes)
        {
          this.cachedOwnedInGameCollectableCardTypes.Add(memoryType);
          // Cards gained this day are tagged with the current day number, which feeds the start
          // page index.
          this.ownedInGameCollectableCards[memoryType.Id] = this.CurrentQuestDayNumber;
        }
        for (int i = this.cachedOwnedInGameCollectableCardTypes.Count - 1; i >= 0; --i)
        {
          var memoryTypeId = this.cachedOwnedInGameCollectableCardTypes[i].Id;
          if (finishedQuestType.Item1.RemoveMemoryIds.Contains(memoryTypeId))
          {
            this.cachedOwnedInGameCollectableCardTypes.RemoveAt(i);
            this.ownedInGameCollectableCards.Remove(memoryTypeId);
          }
        }
        this.cachedOwnedInGameCollectableCardTypes.RemoveAll(memoryType => finishedQuestType.Item1.RemoveMemoryIds.Contains(memoryType.Id));
      }
      foreach (var ownedInGameCollectableCardById in this.ownedInGameCollectableCards)
      {
        // Several cards from one day collapse into one index.
        this.cachedOwnedInGameCollectableCardIndexes.Add(ownedInGameCollectableCardById.Value);
      }
      // Needs the card indexes just rebuilt.
      this.cashedStartPageIndex = RecalculateStartPageIndex();
      this.cachedPurchasableQuests.Clear();
      // Only quests not yet purchased can be purchasable; unbeatable quests never are.
      foreach (var cachedActiveQuest in this.cachedActiveAvailableQuests)
      {
        if (!cachedActiveQuest.QuestType.IsUnbeatable && this.CheckSolvency(cachedActiveQuest.QuestType))
        {
          this.cachedPurchasableQuests.Add(cachedActiveQuest);
        }
      }
      this.forAppearanceWatchQuestsTypes.Clear();
      // Unpurchased quests whose appearance cutscene is still unwatched queue up for viewing.
      foreach (var cachedActiveQuest in cachedActiveAvailableQuests)
      {
        if (!string.IsNullOrEmpty(cachedActiveQuest.QuestType.AppearanceCutscenePath) &&
            !AsyncStorage2<SharedStorage>.Instance.Get<Storage>().WatchedAppearanceQuestIds.Contains(cachedActiveQuest.QuestType.Id))
        {
          this.forAppearanceWatchQuestsTypes.Add(cachedActiveQuest.QuestType);
        }
      }
      this.cachedWatchedInReversOrderCutscenes.Clear();
      // Each unfinished or finished quest contributes its appearance cutscene, timed one
      // millisecond after it appeared and only if not pending viewing, and its finish cutscene at
      // the finish time; the result is sorted newest first.
      var addingList = cachedActiveUnfinishedQuests.Concat(cachedFinishedQuests).SelectMany(cachedActiveQuest =>
      {
        IEnumerable<(DateTimeOffset time, string path, QuestType questType)> Iterator()
        {
          if (!string.IsNullOrEmpty(cachedActiveQuest.QuestType.AppearanceCutscenePath) &&
              !this.forAppearanceWatchQuestsTypes.Contains(cachedActiveQuest.QuestType))
          {
            yield return (cachedActiveQuest.AvailableDate.AddMilliseconds(1), cachedActiveQuest.QuestType.AppearanceCutscenePath, cachedActiveQuest.QuestType);
          }
          if (cachedActiveQuest.FinishedDate != null)
          {
            yield return (cachedActiveQuest.FinishedDate.Value, cachedActiveQuest.QuestType.CutscenePath, cachedActiveQuest.QuestType);
          }
        }
        return Iterator();
      }).ToList();
      addingList.Sort((first, second) => -DateTimeOffset.Compare(first.time, second.time));
      cachedWatchedInReversOrderCutscenes.AddRange(addingList.Select(tuple => (tuple.path, tuple.questType)));
      // Diff against the previous progress: changed and removed ids are collected here, new ids
      // below; notifications wait until all caches are consistent.
      List<string> changedItemsProgressIds = null;
      foreach (var cachedItemProgress in cachedItemsProgress.ToList())
      {
        if (itemsProgress.TryGetValue(cachedItemProgress.Key, out var newProgress))
        {
          itemsProgress.Remove(cachedItemProgress.Key);
          if (newProgress != cachedItemProgress.Value)
          {
            cachedItemsProgress[cachedItemProgress.Key] = newProgress;
            if (changedItemsProgressIds == null)
            {
              changedItemsProgressIds = new List<string>();
            }
            changedItemsProgressIds.Add(cachedItemProgress.Key);
          }
        }
        else
        {
          cachedItemsProgress.Remove(cachedItemProgress.Key);
          if (changedItemsProgressIds == null)
          {
            changedItemsProgressIds = new List<string>();
          }
          changedItemsProgressIds.Add(cachedItemProgress.Key);
        }
      }
      foreach (var itemProgress in itemsProgress)
      {
        cachedItemsProgress[itemProgress.Key] = itemProgress.Value;
        if (changedItemsProgressIds == null)
        {
          changedItemsProgressIds = new List<string>();
        }
        changedItemsProgressIds.Add(itemProgress.Key);
      }
      var newAvailableRoomIds =
        this.cachedActiveUnfinishedQuests.SelectMany(cachedActiveQuest => cachedActiveQuest.QuestType.AvailableRoomIds);
      this.cachedAvailableRoomIds.Clear();
      foreach (var newAvailableRoomId in newAvailableRoomIds)
      {
        this.cachedAvailableRoomIds.Add(newAvailableRoomId);
      }
      var newNailedEnabledCharacterIds = this.cachedActiveUnfinishedQuests.SelectMany(cachedActiveQuest => cachedActiveQuest.QuestType.Characters.Where(characterPair => characterPair.Value.IsNailed).Select(characterPair => characterPair.Key));
      this.cachedNailedCharacterIds.Clear();
      foreach (var newNailedCharacterId in newNailedEnabledCharacterIds)
      {
        this.cachedNailedCharacterIds.Add(newNailedCharacterId);
      }
      var newEnabledCharacterIds = this.cachedActiveUnfinishedQuests.SelectMany(cachedActiveQuest => cachedActiveQuest.QuestType.Characters.Keys);
      this.cachedEnabledCharacterIds.Clear();
      foreach (var newEnabledCharacterId in newEnabledCharacterIds)
      {
        this.cachedEnabledCharacterIds.Add(newEnabledCharacterId);
      }
      this.cachedCharacterDisabledNavigationPointIds.Clear();
      this.cachedCharacterDisabledNavigationGroupIds.Clear();
      // Each enabled character gets the shared disabled points and groups of every unfinished
      // quest, plus those its own entry in any unfinished quest lists.
      foreach (var enabledCharacterId in this.cachedEnabledCharacterIds)
      {
        if (!this.cachedCharacterDisabledNavigationPointIds.TryGetValue(enabledCharacterId, out var disabledNavPointIds))
        {
          disabledNavPointIds = new HashSet<string>();
          this.cachedCharacterDisabledNavigationPointIds[enabledCharacterId] = disabledNavPointIds;
        }
        if (!this.cachedCharacterDisabledNavigationGroupIds.TryGetValue(enabledCharacterId, out var disabledNavGroupsIds))
        {
          disabledNavGroupsIds = new HashSet<string>();
          this.cachedCharacterDisabledNavigationGroupIds[enabledCharacterId] = disabledNavGroupsIds;
        }
        foreach (var cachedActiveQuest in this.cachedActiveUnfinishedQuests)
        {
          foreach (var disabledNavPointId in cachedActiveQuest.QuestType.SharedDisabledNavigationPointIds)
          {
            disabledNavPointIds.Add(disabledNavPointId);
          }
          foreach (var disabledNavGroupsId in cachedActiveQuest.QuestType.SharedDisabledNavigationPointGroupIds)
          {
            disabledNavGroupsIds.Add(disabledNavGroupsId);
          }
          if (cachedActiveQuest.QuestType.Characters.TryGetValue(enabledCharacterId, out var character))
          {
            foreach (var disabledNavPointId in character.DisabledNavigationPointIds)
            {
              disabledNavPointIds.Add(disabledNavPointId);
            }
            foreach (var disabledNavGroupsId in character.DisabledNavigationPointGroupIds)
            {
              disabledNavGroupsIds.Add(disabledNavGroupsId);
            }
          }
        }
      }
      this.cachedCharacterParallelAnimationIds.Clear();
      foreach (var cachedActiveQuest in this.cachedActiveUnfinishedQuests)
      {
        foreach (var character in cachedActiveQuest.QuestType.Characters)
        {
          if (!string.IsNullOrEmpty(character.Value.ParallelAnimationId))
          {
            // When several unfinished quests set one for the same character, the last one
            // enumerated wins.
            this.cachedCharacterParallelAnimationIds[character.Key] = character.Value.ParallelAnimationId;
          }
        }
      }
      // The first unfinished quest in discovery order decides the world; null when none remain.
      this.cachedActualWorldPath = cachedActiveUnfinishedQuests != null && cachedActiveUnfinishedQuests.Count > 0
        ? cachedActiveUnfinishedQuests[0].QuestType.WorldPath
        : null;
      // Relies on the finished counts computed above, since reward state depends on day progress.
      this.cachedNextQuestDayRewardType = this.currentQuestDay.EnumerateDayRewards().FirstOrDefault(type => GetRewardItem(type).State != RewardItem.ItemState.Consumed);
      if (changedItemsProgressIds != null)
      {
        foreach (var changedItemId in changedItemsProgressIds)
        {
          this.ItemProgressChanged.Notify(changedItemId);
        }
      }
      // On the first calculation every quest would look new, so appearance events are skipped.
      if (!isFirstCalculation)
      {
        foreach (var thingtype in this.cachedActiveQuests.Except(oldCachedActiveQuests, CachedActiveQuest.QuestTypeIdComparer))
        {
          this.eventsConsumer?.OnQuestAppeared(thingtype.QuestType, this.currentQuestDay);
        }
      }
    }

    /// <summary>
    /// Removes opened marks of things no longer owned. The storage change triggers another
    /// recalculation, where nothing remains to prune, so it does not repeat.
    /// </summary>
    private void OnCacheRecalculatedOnStorageChange()
    {
      var openedIdsSet = new HashSet<string>(AsyncStorage2<SharedStorage>.Instance.Get<Storage>().OpenedQuestThingIds);
      var availableIdsSet = new HashSet<string>(this.cachedOwnedThings.Select(thingType => thingType.Id));
      openedIdsSet.RemoveWhere(availableIdsSet.Contains);
      if (openedIdsSet.Count > 0)
      {
        AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
        {
          storage.OpenedQuestThingIds.RemoveAll(openedIdsSet.Contains);
        });
      }
    }

    private RewardItem GetRewardItem(QuestDayRewardType rewardType)
    {
      // Quest count requirement over the quest count: requirement 6 of 12 gives 0.5, and the
      // reward is Available once GetDayProgress reaches 0.5 unless already consumed.
      var timelinePosition = rewardType.GetPassedQuestsRequirement(this.currentQuestDay.GetQuestsCount(false)) / Math.Max(1f, this.currentQuestDay.GetQuestsCount(true));
      RewardItem.ItemState state;
      if (this.currentQuestDay.EnumerateDayRewards().All(type => type != rewardType))
      {
        state = RewardItem.ItemState.Unavailable;
      }
      else if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().ConsumedQuestDayRewardTypeIds.Contains(rewardType.RewardType.PlaceholderId))
      {
        state = RewardItem.ItemState.Consumed;
      }
      else if (this.GetDayProgress() >= timelinePosition)
      {
        state = RewardItem.ItemState.Available;
      }
      else
      {
        state = RewardItem.ItemState.Unavailable;
      }
      return new RewardItem(rewardType, state, timelinePosition);
    }

    /// <summary>
    /// Marks the reward consumed by its placeholder id; only an Available reward is recorded, and
    /// duplicates are not added.
    /// </summary>
    private void ApplyReward(QuestDayRewardType rewardType)
    {
      var item = GetRewardItem(rewardType);
      if (item.State != RewardItem.ItemState.Available)
      {
        return;
      }
      Cyvinix.Core1.Common.Store.AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
      {
        if (!storage.ConsumedQuestDayRewardTypeIds.Contains(rewardType.RewardType.PlaceholderId))
        {
          storage.ConsumedQuestDayRewardTypeIds.Add(rewardType.RewardType.PlaceholderId);
        }
      });
    }

    /// <summary>
    /// Picks the page to open in the card collection. Without a card manager it returns null. An
    /// owned card from a finished quest of this day selects this day's page; otherwise the latest
    /// previous day with an owned card gives that day minus one.
    /// </summary>
    [return: MaybeNull]
    private int? RecalculateStartPageIndex()
    {
      if (InGameCollectableCardsManager.Instance == null)
      {
        return null;
      }

      int defaultStartPageIndex = this.CurrentQuestDayNumber - 1;
      var ownedIndexes = new List<int>();
      ownedIndexes.AddRange(this.cachedOwnedInGameCollectableCardIndexes);
      // Descending, so the most recent day with owned cards is checked first.
      ownedIndexes.Sort((v1, v2) => v2 - v1);

      bool CheckOwnedCards(List<InGameCollectableCardType> memoryTypes)
      {
        foreach (var memoryType in memoryTypes)
        {
          if (this.ownedInGameCollectableCards.ContainsKey(memoryType.Id))
          {
            var item = InGameCollectableCardsManager.Instance.GetItem(memoryType);
            if (item?.State == InGameCollectableCardsManager.ItemState.Owned)
            {
              return true;
            }
          }
        }
        return false;
      }
      
      foreach (var questById in AsyncStorage2<SharedStorage>.Instance.Get<Storage>().QuestStateById)
      {
        var questType = this.currentQuestDay.GetQuestType(questById.Key);
        if (questType == null) continue;
        var day = questById.Value;
        if (day.FinishedDate != null && CheckOwnedCards(questType.AddMemoryTypes))
        {
          return this.CurrentQuestDayNumber - 1;
        }
      }
      
      foreach (var previousDayIndex in ownedIndexes)
      {
        if (this.currentQuestDay.PreviousDaysData.TryGetValue(previousDayIndex, out var previousDayData) &&
            CheckOwnedCards(previousDayData.MemoryTypes))
        {
          return previousDayIndex - 1;
        }
      }

      return defaultStartPageIndex;
    }

    Cyvinix.Core2.Common.RewardSystem.Reward IRewardsProvider.ConsumeReward(
      Type rewardConsumerIdType,
      IEnumerable<IRewardConsumerId> rewardConsumerIds,
      Type activityType)
    {
      // Provides rewards only to requests without a consumer id type and never during an activity
      // transition.
      if (rewardConsumerIdType != null || ActivityManager.Instance.HasTransition())
      {
        return null;
      }
      var rewardItem = this.FindNextAvailableRewardItem();
      if (rewardItem == null)
      {
        return null;
      }
      // The presenter asset path is shared by every day reward.
      return new RewardImpl(this, rewardItem.Type, this.fragmentRewardAssetPath);
    }

    Cyvinix.Core2.Common.RewardSystem.Reward IRewardsProvider.ConsumeConcurrentReward(
      Type rewardConsumerIdType,
      IEnumerable<IRewardConsumerId> rewardConsumerIds,
      Type activityType,
      Cyvinix.Core2.Common.RewardSystem.Reward activeReward)
    {
      // This provider never supplies concurrent rewards.
      return null;
    }

    /// <summary>
    /// Creates the singleton, subscribes it and registers it, and returns cheat actions that can
    /// reach the private currency methods. A second call throws.
    /// </summary>
    public static void Activate(
      string questDaysLocationPath,
      SettingsProvider<Setting> settings,
      IQuestManagerEnvironment environment,
      IEventsConsumer eventsConsumer,
      int rewardSystemPriority,
      string fragmentRewardAssetPath,
      out ICheatActions cheatActions)
    {
      if (Instance != null)
      {
        throw new InvalidOperationException("QuestManager already activated");
      }
      Instance = new QuestManager(questDaysLocationPath, settings, environment, eventsConsumer, rewardSystemPriority, fragmentRewardAssetPath);
      Instance.Initialize();
      cheatActions = new PrivateCheatActionsImpl(Instance);
    }

    /// <summary>
    /// Reward-system wrapper for a day reward; applying it records the reward as consumed in the
    /// manager.
    /// </summary>
    public class RewardImpl : Cyvinix.Core2.Common.RewardSystem.Reward
    {
      private readonly QuestManager questManager;
      private readonly QuestDayRewardType questDayRewardType;
      private readonly string fragmentAssetPath;

      public RewardImpl(QuestManager questManager, QuestDayRewardType questDayRewardType, string fragmentAssetPath)
        : base(questDayRewardType.RewardType)
      {
        this.questManager = questManager;
        this.questDayRewardType = questDayRewardType;
        this.fragmentAssetPath = fragmentAssetPath;
      }

      protected override void OnApplied()
      {
        // ApplyReward checks availability again, so an already consumed reward is not recorded
        // twice.
        this.questManager.ApplyReward(this.questDayRewardType);
      }

      public override Fragment CreatePresenter()
      {
        return AssetsManager.Instance.GetSimpleSync<Fragment>(this.fragmentAssetPath,
          AssetsManager.PreloadAssetsType.Always, AssetsManager.CachePolicy.Mutable).Value;
      }
    }

    /// <summary>
    /// Persisted state of one stored quest: an entry means purchased, a finish date means finished,
    /// and IsFinishWatched means its finish has been viewed.
    /// </summary>
    public struct StorageQuestState
    {
      [YuzuMember]
      public bool IsFinishWatched;
      [YuzuMember]
      public DateTimeOffset? FinishedDate;

      public StorageQuestState(bool isFinishWatched, DateTimeOffset? finishedDate)
      {
        this.IsFinishWatched = isFinishWatched;
        this.FinishedDate = finishedDate;
      }

      public StorageQuestState Clone()
      {
        return (StorageQuestState)MemberwiseClone();
      }
    }

    /// <summary>
    /// Persisted quest data; a fresh store starts at day 1 with no stored currency, so the settings
    /// default applies.
    /// </summary>
    private class Storage : IAsyncStorage2Member
    {
      [YuzuMember]
      public int CurrentQuestDayNumber = 1;
      [YuzuMember]
      public Dictionary<string, StorageQuestState> QuestStateById = new Dictionary<string, StorageQuestState>();
      [YuzuMember]
      public List<string> WatchedAppearanceQuestIds = new List<string>();
      [YuzuMember]
      public List<string> ConsumedQuestDayRewardTypeIds = new List<string>();
      [YuzuMember]
      public List<string> OpenedQuestThingIds = new List<string>();
      [YuzuMember]
      public int? QuestCurrency;
      [YuzuMember]
      public int? TotalQuestCurrency;
      [YuzuMember]
      public DateTimeOffset? LastWatchedQuestDate;
      [YuzuMember]
      public int QuestCurrencyShortageBalance;

      void IAsyncStorage2Member.OnChanged()
      {
      }

      /// <summary>
      /// Copies each collection so that changes made to a clone do not alter the collections of the
      /// original.
      /// </summary>
      IAsyncStorage2Member IAsyncStorage2Member.Clone()
      {
        var clone = (Storage) MemberwiseClone();
        clone.QuestStateById = new Dictionary<string, StorageQuestState>();
        foreach (var pair in this.QuestStateById)
        {
          clone.QuestStateById[pair.Key] = pair.Value.Clone();
        }
        clone.WatchedAppearanceQuestIds = new List<string>(this.WatchedAppearanceQuestIds);
        clone.ConsumedQuestDayRewardTypeIds = new List<string>(this.ConsumedQuestDayRewardTypeIds);
        clone.OpenedQuestThingIds = new List<string>(this.OpenedQuestThingIds);
        return clone;
      }
    }

    public interface ICheatActions
    {
      void EarnQuestCurrency(int value, string reason);

      void SpendQuestCurrency(int value, string reason);
    }

    /// <summary>
    /// Gives cheat tools access to the private earn and spend methods with the same checks.
    /// </summary>
    private class PrivateCheatActionsImpl : ICheatActions
    {
      private readonly QuestManager manager;

      public PrivateCheatActionsImpl(QuestManager manager)
      {
        this.manager = manager;
      }

      void ICheatActions.EarnQuestCurrency(int value, string reason)
      {
        this.manager.EarnQuestCurrency(value, reason);
      }

      void ICheatActions.SpendQuestCurrency(int value, string reason)
      {
        this.manager.SpendQuestCurrency(value, reason);
      }
    }

    /// <summary>
    /// Optional receiver for progress and currency events; the manager calls it only if it is not
    /// null.
    /// </summary>
    public interface IEventsConsumer
    {
      void OnQuestCompleted(QuestType questType, QuestDay currentQuestDay);

      void OnQuestDayCompleted(QuestDay passedQuestDay);
      
      void OnQuestAppeared(QuestType questType, QuestDay currentQuestDay);
      
      void OnQuestCurrencyEarned(int count, string reason);
      
      void OnQuestCurrencySpent(int count, string reason);
    }

    /// <summary>
    /// Snapshot of one day reward with its state and the day-progress fraction at which it unlocks.
    /// </summary>
    public class RewardItem : IListEntity
    {
      public readonly QuestDayRewardType Type;
      public enum ItemState
      {
        Unavailable,
        Available,
        Consumed
      }

      public readonly ItemState State;
      public readonly float TimelinePosition;

      public RewardItem(QuestDayRewardType type, ItemState state, float timelinePosition)
      {
        this.Type = type;
        this.State = state;
        this.TimelinePosition = timelinePosition;
      }

      string IListEntity.EntityId => null;

      IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
      {
        return IListEntity.AfterType.None;
      }
    }
    
    /// <summary>
    /// Snapshot of a thing with its ownership state; MarkAsOpened goes back to the manager, which
    /// changes storage only for owned, unopened things.
    /// </summary>
    public class ThingItem : IListEntity
    {
      private readonly QuestManager manager;
      public readonly QuestDayThingType Type;
      public enum ThingState
      {
        Unavailable,
        Owned,
        Opened
      }

      public readonly ThingState State;

      public ThingItem(QuestManager manager, QuestDayThingType type, ThingState state)
      {
        this.manager = manager;
        this.Type = type;
        State = state;
      }
      
      string IListEntity.EntityId => this.Type.Id;

      public void MarkAsOpened()
      {
        this.manager.MarkThingAsOpened(this.Type);
      }

      IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
      {
        return IListEntity.AfterType.None;
      }
    }
  }
}
