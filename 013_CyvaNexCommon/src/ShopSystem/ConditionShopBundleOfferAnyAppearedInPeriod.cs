/*
 * Four shop conditions check the premium shop's bundle special offers against a trailing window of
 * PeriodSec seconds that ends at TimeManager's current time. Each Subscribe builds and starts a
 * ScheduledConditionSubscription on Game.Root. Its evaluator asks ShopManager for the last bundle
 * offer item that matches a predicate, returns whether the condition holds, and sets leftTime to
 * the span from the window start to that item's appearance or disappearance date. Every class
 * hooks ShopManager's BundleSpecialOfferChanged through the holder, so any offer change fires the
 * inner callback and then the caller's onChanged. ConditionShopBundleOfferAnyNotAppearedInPeriod
 * is the inverse of ConditionShopBundleOfferAnyAppearedInPeriod.
 */
using System;
using Yuzu;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core2.Common.GameSystem;
using Lime;

namespace CyvaNex.Common.ShopSystem
{
  [TangerineMenuPath("Premium Shop/")]
  [TangerineTooltip("Для того чтобы понять, было ли начало акции в заданном интервале.\nТак же умеет возвращать сколько времени прошло после начала акции до заданного интервала.\n\nIn order to understand whether the start of the offer was in a given interval.\nIt also knows how to return how much time has passed since the start of the offer to the specified interval.")]
  public class ConditionShopBundleOfferAnyAppearedInPeriod : AvailabilityConditionBase
  {
    /// <summary>
    /// Window length in seconds, read through PeriodSec on each evaluation rather than captured
    /// once at Subscribe.
    /// </summary>
    double periodSec;

    /// <summary>
    /// The subscription starts at once; the ScheduledConditionSubscription constructor assigns
    /// subscription through out, and contextSeeker goes unused.
    /// </summary>
    public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
      IContextSeeker contextSeeker = null)
    {
      new ScheduledConditionSubscription(
        out subscription,
        Game.Root,
        onChanged,
        (out TimeSpan? leftTime, out int? increment) => {
          // No branch of this evaluator reports an increment.
          increment = null;

          var dateNow = TimeManager.Instance.Now;
          // The window start: with PeriodSec 3600 and now at 12:00, pointDate is 11:00. A
          // PeriodSec of zero or less leaves the window empty, since no Available can be both
          // above pointDate and at most now.
          var pointDate = dateNow.AddSeconds(-PeriodSec);

          // Matches an item whose Available falls in (pointDate, dateNow]. It skips an item whose
          // Item3 is at or after Available; a null Item3 sets no limit.
          var lastBundleSpecialOfferItem = ShopManager.Instance.GetLastBundleSpecialOfferItem((data) => (
            data.Available > pointDate &&
            data.Available <= dateNow &&
            (data.Item3 == null || data.Available > data.Item3.Value)
          ));
          // No match means the condition is false and there is no leftTime.
          if (lastBundleSpecialOfferItem == null) {
            leftTime = null;
            return false;
          }
          else {
            // With pointDate at 11:00 and LastAppearanceDate at 11:20, leftTime is 20 minutes.
            leftTime = lastBundleSpecialOfferItem.LastAppearanceDate - pointDate;
            return true;
          }
        },
        null,
        () => TimeSpan.FromDays(1).TotalSeconds,
        (holder, onChangedInner) => {
          // The event subscription is stored by ref in holder.Subscription so the teardown lambda
          // can release the same handle.
          ShopManager.Instance.BundleSpecialOfferChanged.Subscribe(
            ref holder.Subscription,
            null,
            (_) => {
              // The inner callback runs before the caller's onChanged, and each is null-checked
              // because either may be absent.
              if (onChangedInner != null) {
                onChangedInner();
              }
              if (onChanged != null) {
                onChanged();
              }
            }
          );
        },
        (holder, onChangedInner) => {
          // Releases the handle stored by the subscribe lambda; onChangedInner plays no part here.
          holder.Subscription.Unsubscribe();
        }
      ).Start();
    }

    /// <summary>
    /// Serialized through Yuzu and shown as a static editor property. The Obsolete setter makes any
    /// direct assignment in code raise a warning, which leaves the value to Yuzu.
    /// </summary>
    [YuzuMember]
    [TangerineStaticProperty]
    [TangerineTooltip("Для того чтобы задать период в котором проверяется начало акции\n\nIn order to set the period in which the start of the offer.")]
    public double PeriodSec {
      [Obsolete("Yuzu Only")]
      set { periodSec = value; }
      get { return periodSec; }
    }
  }

  /// <summary>
  /// Mirrors the appeared check but keys on Dismissed instead of Available, and reports leftTime
  /// from LastDisappearanceDate.
  /// </summary>
  [TangerineMenuPath("Premium Shop/")]
  [TangerineTooltip("Для того чтобы понять, было ли завершение акции в заданном интервале.\nТак же умеет возвращать сколько времени прошло после завершения акции до заданного интервала.\n\nIn order to understand whether the completion of the offer was within a given interval.\nIt also return how much time has passed after the end of the offer to the specified interval.")]
  public class ConditionShopBundleOfferAnyDisappearedInPeriod : AvailabilityConditionBase
  {
    double periodSec;

    public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
      IContextSeeker contextSeeker = null)
    {
      new ScheduledConditionSubscription(
        out subscription,
        Game.Root,
        onChanged,
        (out TimeSpan? leftTime, out int? increment) => {
          increment = null;

          var dateNow = TimeManager.Instance.Now;
          // As in the appeared check, a PeriodSec of zero or less yields no match, because
          // Dismissed cannot be both above pointDate and at most dateNow.
          var pointDate = dateNow.AddSeconds(-PeriodSec);

          // Requires a non-null Dismissed in (pointDate, dateNow]. When Repeated is set, Dismissed
          // must also be later than it, so an item repeated at or after its dismissal is skipped.
          var lastBundleSpecialOfferItem = ShopManager.Instance.GetLastBundleSpecialOfferItem((data) => {
            return (
              data.Dismissed != null &&
              data.Dismissed > pointDate &&
              data.Dismissed <= dateNow &&
              (data.Repeated == null || data.Dismissed > data.Repeated)
            );
          });
          if (lastBundleSpecialOfferItem == null) {
            leftTime = null;
            return false;
          }
          else {
            // With pointDate at 11:00 and LastDisappearanceDate at 11:45, leftTime is 45 minutes.
            leftTime = lastBundleSpecialOfferItem.LastDisappearanceDate - pointDate;
            return true;
          }
        },
        null,
        () => TimeSpan.FromDays(1).TotalSeconds,
        (holder, onChangedInner) => {
          ShopManager.Instance.BundleSpecialOfferChanged.Subscribe(
            ref holder.Subscription,
            null,
            (_) => {
              if (onChangedInner != null) {
                onChangedInner();
              }
              if (onChanged != null) {
                onChanged();
              }
            }
          );
        },
        (holder, onChangedInner) => {
          holder.Subscription.Unsubscribe();
        }
      ).Start();
    }

    [YuzuMember]
    [TangerineStaticProperty]
    [TangerineTooltip("Нужен для того, чтобы задать период, в котором проверять вхождения\n\nIt is needed to set the period in which to check entries")]
    public double PeriodSec {
      [Obsolete("Yuzu Only")]
      set { periodSec = value; }
      get { return periodSec; }
    }
  }

  /// <summary>
  /// Unlike the other three, its search also admits items not yet dismissed, and its Dismissed
  /// lower bound is inclusive (&gt;= pointDate).
  /// </summary>
  [TangerineMenuPath("Premium Shop/")]
  [TangerineTooltip("Для того чтобы понять, активен ли какой нибудь акция в интервале.\nТак же умеет возвращать время при котором будет еще активена.\nПри этом возвращает обратное значение.\n\nIn order to understand if any offer is active in the interval.,\nIt also knows how to return the time at which it will still be active.\nIn this case, it returns the opposite value.")]
  public class ConditionShopBundleOfferAnyNotActiveInPeriod : AvailabilityConditionBase
  {
    double periodSec;

    public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
      IContextSeeker contextSeeker = null)
    {
      new ScheduledConditionSubscription(
        out subscription,
        Game.Root,
        onChanged,
        (out TimeSpan? leftTime, out int? increment) => {
          increment = null;

          var dateNow = TimeManager.Instance.Now;
          var pointDate = dateNow.AddSeconds(-PeriodSec);

          // Selects an item already available by dateNow that is either undismissed, or dismissed
          // at or after pointDate and not repeated at or after that dismissal. An item dismissed
          // before pointDate is left out, and so is one dismissed but later repeated.
          var lastBundleSpecialOfferItem = ShopManager.Instance.GetLastBundleSpecialOfferItem((data) => {
            return (
              data.Available <= dateNow &&
              (data.Dismissed == null || (data.Dismissed >= pointDate &&
              (data.Repeated == null || data.Dismissed > data.Repeated)))
            );
          });
          // If no item is available and undismissed or dismissed inside the window, the condition
          // holds and there is no leftTime.
          if (lastBundleSpecialOfferItem == null) {
            leftTime = null;
            return true;
          }
          else {
            // A null LastDisappearanceDate gives no fixed answer; the result is the negation of
            // AsActiveMarked.
            if (lastBundleSpecialOfferItem.LastDisappearanceDate == null) {
              leftTime = null;
              return !lastBundleSpecialOfferItem.AsActiveMarked;
            }
            else {
              // A dismissal within the window makes the condition false. With pointDate at 11:00
              // and dismissal at 11:45, leftTime is 45 minutes.
              leftTime = lastBundleSpecialOfferItem.LastDisappearanceDate - pointDate;
              return false;
            }
          }
        },
        null,
        () => TimeSpan.FromDays(1).TotalSeconds,
        (holder, onChangedInner) => {
          ShopManager.Instance.BundleSpecialOfferChanged.Subscribe(
            ref holder.Subscription,
            null,
            (_) => {
              if (onChangedInner != null) {
                onChangedInner();
              }
              if (onChanged != null) {
                onChanged();
              }
            }
          );
        },
        (holder, onChangedInner) => {
          holder.Subscription.Unsubscribe();
        }
      ).Start();
    }

    [YuzuMember]
    [TangerineStaticProperty]
    [TangerineTooltip("Для того чтобы задать период в котором проверяется активность акции\n\nIn order to set the period in which the activity of offer is checked")]
    public double PeriodSec {
      [Obsolete("Yuzu Only")]
      set { periodSec = value; }
      get { return periodSec; }
    }
  }

  /// <summary>
  /// Uses the same predicate as ConditionShopBundleOfferAnyAppearedInPeriod with the result
  /// inverted, so leftTime is set only when the condition is false.
  /// </summary>
  [TangerineMenuPath("Premium Shop/")]
  [TangerineTooltip("Для того чтобы понять, было ли начало акции в заданном интервале.\nТак же умеет возвращать сколько времени прошло после начала акции до заданного интервала.\nПри этом возвращает обратное значение.\n\nIn order to understand whether the start of the offer was in a given interval.\nIt also knows how to return how much time has passed since the start of the offer to the specified interval.\nIn this case, it returns the opposite value.")]
  public class ConditionShopBundleOfferAnyNotAppearedInPeriod : AvailabilityConditionBase
  {
    double periodSec;

    public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
      IContextSeeker contextSeeker = null)
    {
      new ScheduledConditionSubscription(
        out subscription,
        Game.Root,
        onChanged,
        (out TimeSpan? leftTime, out int? increment) => {
          increment = null;

          var dateNow = TimeManager.Instance.Now;
          var pointDate = dateNow.AddSeconds(-PeriodSec);

          var lastBundleSpecialOfferItem = ShopManager.Instance.GetLastBundleSpecialOfferItem((data) => (
            data.Available > pointDate &&
            data.Available <= dateNow &&
            (data.Item3 == null || data.Available > data.Item3.Value)
          ));
          // The inversion makes the condition true when no item appeared in the window, including
          // the empty window from a PeriodSec of zero or less.
          if (lastBundleSpecialOfferItem == null) {
            leftTime = null;
            return true;
          }
          else {
            // A match makes the condition false. leftTime still measures from pointDate, so an
            // appearance at 11:20 after a start of 11:00 gives 20 minutes.
            leftTime = lastBundleSpecialOfferItem.LastAppearanceDate - pointDate;
            return false;
          }
        },
        null,
        () => TimeSpan.FromDays(1).TotalSeconds,
        (holder, onChangedInner) => {
          ShopManager.Instance.BundleSpecialOfferChanged.Subscribe(
            ref holder.Subscription,
            null,
            (_) => {
              if (onChangedInner != null) {
                onChangedInner();
              }
              if (onChanged != null) {
                onChanged();
              }
            }
          );
        },
        (holder, onChangedInner) => {
          holder.Subscription.Unsubscribe();
        }
      ).Start();
    }

    [YuzuMember]
    [TangerineStaticProperty]
    [TangerineTooltip("Для того чтобы задать период в котором проверяется активность акцим\n\nIn order to set the period in which the activity of offer is checked")]
    public double PeriodSec {
      [Obsolete("Yuzu Only")]
      set { periodSec = value; }
      get { return periodSec; }
    }
  }
}
