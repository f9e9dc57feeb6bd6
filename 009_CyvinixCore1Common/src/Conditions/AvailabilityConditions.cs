/*
 * Evaluates an OR of AND groups of availability conditions. Subscribe opens one subscription per
 * condition, mirroring OrConditions into a list of lists owned by a private
 * ConditionsSubscriptionImpl, which combines them for checks, spending, cost info and display.
 * Each ...Immediately helper opens a throwaway subscription, makes one call on it and unsubscribes
 * it. Several queries (cost info, valueness, full info) read only the first group. A subscription
 * holds every per-condition subscription until Unsubscribe, or until the finalizer unsubscribes it
 * on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Exception = System.Exception;
using Yuzu;

namespace Cyvinix.Core1.Common.Conditions
{
	/// <summary>
	/// CNF conditions used to display in UI (price info, for example). Be aware that it can contain redundant or just badly formed values and you need to handle this situation.
	/// </summary>
	/// <remarks>By default it is empty, majority of the time means "it is constantly available"!</remarks>
	public class AvailabilityConditions
	{
		/// <summary>
		/// Subscribes every condition of every group and hands out the combined subscription before
		/// any condition is subscribed. The caller's onChanged fires exactly once at the end of
		/// setup, then again on each later change reported by any condition.
		/// </summary>
		public void Subscribe(out IConditionsSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// The impl keeps this same list instance, so the groups added below become visible to
			// it as they are filled in.
			var result = new List<List<IConditionSubscription>>();
			var subscriptionImpl = new ConditionsSubscriptionImpl(result);
			subscription = subscriptionImpl;

			foreach (var list in OrConditions)
			{
				var innerResult = new List<IConditionSubscription>();
				result.Add(innerResult);

				foreach (var condition in list.List)
				{
					condition.Subscribe(out var localSubscription, () =>
					{
						// Conditions may report a change while they are still subscribing
						// (ConditionAlways calls onChanged synchronously); those calls are dropped
						// until every condition is in place.
						if (!subscriptionImpl.IsReady)
							return;
						onChanged?.Invoke();
					}, contextSeeker);
					innerResult.Add(localSubscription);
				}
			}

			// Readiness is set before the final notification, so callbacks arriving from now on
			// are forwarded.
			subscriptionImpl.IsReady = true;
			onChanged?.Invoke();
		}

		/// <summary>
		/// Uses a no-op callback because the subscription only lives for this one call.
		/// </summary>
		public bool CheckImmediately(IContextSeeker contextSeeker = null)
		{
			Subscribe(out var localSubscription, () => { }, contextSeeker);

			var status = localSubscription.Check();

			localSubscription.Unsubscribe();

			return status;
		}

		public bool CheckImmediately(out TimeSpan? leftTime, IContextSeeker contextSeeker = null)
		{
			Subscribe(out var localSubscription, () => { }, contextSeeker);

			var status = localSubscription.Check(out leftTime, out _);

			localSubscription.Unsubscribe();

			return status;
		}

		public void ShowAnyFailedInfoImmediately(Node skinnedNode, IContextSeeker contextSeeker = null)
		{
			Subscribe(out var localSubscription, () => { }, contextSeeker);

			localSubscription.ShowInfoOfAnyFailed(skinnedNode);

			localSubscription.Unsubscribe();
		}

		public void ShowFullInfoOfFirstImmediately(Node skinnedNode, IContextSeeker contextSeeker = null)
		{
			Subscribe(out var localSubscription, () => { }, contextSeeker);

			localSubscription.ShowFullInfoOfFirst(skinnedNode);

			localSubscription.Unsubscribe();
		}

		public Dictionary<string, object> GetCostInfoJsonImmediately(IContextSeeker contextSeeker = null)
		{
			Subscribe(out var localSubscription, () => { }, contextSeeker);

			var value = localSubscription.GetCostInfoJson();

			localSubscription.Unsubscribe();

			return value;
		}

		public int GetValuenessImmediately(IContextSeeker contextSeeker = null)
		{
			Subscribe(out var localSubscription, () => { }, contextSeeker);

			var value = localSubscription.GetValueness();

			localSubscription.Unsubscribe();

			return value;
		}

		public bool AddConditionToDefaultList(AvailabilityConditionBase condition)
		{
			// With no groups there is no default list to add to; an already present condition (by
			// Equals) is not added twice, but true is still returned.
			if (OrConditions.Count == 0)
				return false;

			if (!OrConditions[0].List.Contains(condition))
			{
				OrConditions[0].List.Add(condition);
			}

			return true;
		}

		/// <summary>
		/// The one-shot subscription receives the caller's replenishment context; see TrySpend in
		/// the impl for which group is spent.
		/// </summary>
		public bool TrySpendImmediately(ReplenishmentContext replenishmentContext, IContextSeeker contextSeeker = null)
		{
			Subscribe(out var localSubscription, () => { }, contextSeeker);

			var status = localSubscription.TrySpend(replenishmentContext);

			localSubscription.Unsubscribe();

			return status;
		}

		private class ConditionsSubscriptionImpl : IConditionsSubscription
		{
			private readonly List<List<IConditionSubscription>> subscriptions;
			/// <summary>
			/// Set by Subscribe once all condition subscriptions exist; gates forwarding of change
			/// notifications.
			/// </summary>
			public bool IsReady;

			bool IConditionsSubscription.IsSubscribed => isSubscribed;

			/// <summary>
			/// Starts true because the impl is only created inside Subscribe, which subscribes the
			/// conditions straight away.
			/// </summary>
			private bool isSubscribed = true;

			public ConditionsSubscriptionImpl(List<List<IConditionSubscription>> subscriptions)
			{
				this.subscriptions = subscriptions;
			}

			/// <summary>
			/// Result is true if any group has all of its conditions passing; an empty group counts
			/// as passing, while with no groups the result stays false. Every condition is checked,
			/// with no short-circuit, so leftTime and increment see all of them.
			/// </summary>
			private bool Check(out TimeSpan? leftTime, out int? increment)
			{
				leftTime = null;
				increment = null;

				if (!isSubscribed)
					return false;

				var result = false;
				TimeSpan? nearestToTrue = null;
				TimeSpan? nearestToFalse = null;

				foreach (var list in subscriptions)
				{
					// Per group, the passing members' times are combined by minimum and the
					// failing members' times by maximum; conditions that report no time are
					// ignored.
					var innerResult = true;
					TimeSpan? nearestToTrueInnerMin = null;
					TimeSpan? nearestToFalseMax = null;
					
					foreach (var localSubscription in list)
					{
						var status = localSubscription.Check(out var innerLeftTime, out var localIncrement);

						innerResult = status && innerResult;

						// Keeps the first non-null increment met in group order, across all
						// groups, whether that condition passed or not.
						if (increment == null)
							increment = localIncrement;

						if (innerLeftTime != null)
						{
							if (status)
							{
								//in
								nearestToTrueInnerMin = nearestToTrueInnerMin != null
									? (innerLeftTime < nearestToTrueInnerMin ? innerLeftTime : nearestToTrueInnerMin)
									: innerLeftTime;
							}
							else
							{
								//out
								nearestToFalseMax = nearestToFalseMax != null
									? (innerLeftTime > nearestToFalseMax ? innerLeftTime : nearestToFalseMax)
									: innerLeftTime;
							}
						}
					}

					// Across groups, passing groups combine their minimums by maximum, failing
					// groups combine their maximums by minimum. Example: passing groups with times
					// {5,10} and {3} give min 5 and 3, so leftTime is 5.
					result |= innerResult;

					if (innerResult)
					{
						if (nearestToTrueInnerMin != null)
							nearestToTrue = nearestToTrue != null
								? (nearestToTrueInnerMin > nearestToTrue ? nearestToTrueInnerMin : nearestToTrue)
								: nearestToTrueInnerMin;
					}
					else
					{
						if (nearestToFalseMax != null)
							nearestToFalse = nearestToFalse != null
								? (nearestToFalseMax < nearestToFalse ? nearestToFalseMax : nearestToFalse)
								: nearestToFalseMax;
					}
				}

				// Only the side matching the overall result is reported; failing groups' times are
				// discarded when any group passes.
				leftTime = result ? nearestToTrue : nearestToFalse;
				return result;
			}

			bool IConditionsSubscription.Check()
			{
				return Check(out var leftTime, out var increment);
			}

			bool IConditionsSubscription.Check(out TimeSpan? leftTime, out int? increment)
			{
				return Check(out leftTime, out increment);
			}

			bool IConditionsSubscription.Check(out TimeSpan? leftTime)
			{
				return Check(out leftTime, out var _);
			}

			bool IConditionsSubscription.Check(out int? increment)
			{
				return Check(out var _, out increment);
			}

			bool IConditionsSubscription.TrySpend(ReplenishmentContext replenishmentContext)
			{
				// An unsubscribed or empty set still notifies the context, with null, before
				// failing.
				if (!isSubscribed || subscriptions.Count == 0)
				{
					replenishmentContext.NotifyReplenishDone(null);
					return false;
				}

				// Picks the first group whose conditions all pass; an empty group qualifies
				// because TrueForAll is true for an empty list.
				var specialCaseFirstNonEmptyByVectorSubscriptions =
					subscriptions.FirstOrDefault(list => list.TrueForAll(subscription => subscription.Check(out var _, out var _)));

				if (specialCaseFirstNonEmptyByVectorSubscriptions != null)
				{
					foreach (var localSubscription in specialCaseFirstNonEmptyByVectorSubscriptions)
					{
						// Each member of the passing group spends with a fresh empty context
						// rather than the caller's; a refusal after a passing Check throws.
						if (!localSubscription.TrySpend(ReplenishmentContext.BuildEmpty()))
						{
							throw new Exception("Inconsistent data");
						}
					}

					return true;
				}

				// No group passes, so only the first failing condition of the first group gets the
				// caller's context; succeeding there contradicts its failed Check and throws.
				var subscription = subscriptions[0];

				foreach (var localSubscription in subscription)
				{
					if (!localSubscription.Check(out var _, out var _))
					{
						if (localSubscription.TrySpend(replenishmentContext))
						{
							throw new Exception("Inconsistent Check and TrySpend behaviour");
						}

						return false;
					}
				}

				// Reached only if every member of the first group now passes although no group
				// passed a moment ago.
				throw new Exception("Inconsistent data");
			}

			Dictionary<string, object> IConditionsSubscription.GetCostInfoJson()
			{
				var infoJson = new Dictionary<string, object>();

				if (!isSubscribed || subscriptions.Count == 0)
					return infoJson;

				var subscription = subscriptions[0];

				foreach (var localSubscription in subscription)
				{
					var localInfoJson = localSubscription.GetCostInfoJson();

					if (localInfoJson == null)
						continue;

					foreach (var (key, value) in localInfoJson)
					{
						// Keys merge from the first group in member order, so on a duplicate the
						// later condition's value wins after the error is logged.
						if (infoJson.ContainsKey(key))
						{
							Log.Instance.Error($"Duplicate CostInfoJson key \"{key}\" for costInfo:\n{PersistenceLibrary.ForCommon.WriteToString(infoJson, Persistence.Format.Json)}");
						}
						infoJson[key] = value;
					}
				}

				return infoJson;
			}

			int IConditionsSubscription.GetValueness()
			{
				if (!isSubscribed || subscriptions.Count == 0)
					return 0;

				var subscription = subscriptions[0];
				// Sums the first group only; other groups never contribute.
				return subscription.Sum(localSubscription => localSubscription.GetValueness());
			}

			void IConditionsSubscription.Unsubscribe()
			{
				if (!isSubscribed)
					return;
				// Cleared before the inner calls so a re-entrant Unsubscribe returns at once.
				isSubscribed = false;

				foreach (var list in subscriptions)
				{
					foreach (var localSubscription in list)
					{
						localSubscription.Unsubscribe();
					}
				}

			}

			IEnumerable<IConditionSubscription> IConditionsSubscription.GetFailedConditions()
			{
				// Deferred query over all groups: conditions are checked when the result is
				// enumerated, not when this returns.
				return from subscription in subscriptions.SelectMany(list => list) where !subscription.Check(out _, out _) select subscription;
			}

			IConditionSubscription IConditionsSubscription.GetAnyFailedCondition()
			{
				// Returns null when nothing fails.
				return subscriptions.SelectMany(list => list).FirstOrDefault(subscription => !subscription.Check(out _, out _));
			}

			/// <summary>
			/// Shows only the first failing condition, the same as ShowInfoOfAnyFailed; nothing is
			/// shown when all pass.
			/// </summary>
			void IConditionsSubscription.ShowInfoOfAllFailed(Node skinnedNode)
			{
				(this as IConditionsSubscription).GetAnyFailedCondition()?.ShowInfo(skinnedNode);
			}

			void IConditionsSubscription.ShowInfoOfAnyFailed(Node skinnedNode)
			{
				(this as IConditionsSubscription).GetAnyFailedCondition()?.ShowInfo(skinnedNode);
			}

			void IConditionsSubscription.ShowFullInfoOfFirst(Node skinnedNode)
			{
				if (!isSubscribed || subscriptions.Count == 0)
					return;

				var subscription = subscriptions[0];

				// Shows every member of the first group whether it passes or not.
				foreach (var localSubscription in subscription)
				{
					localSubscription.ShowInfo(skinnedNode);
				}
			}

			string IConditionsSubscription.BuildFailedConditionsToDebugInfo()
			{
				// Each failed subscription is turned into text by its ToString.
				return string.Join("\n", (this as IConditionsSubscription).GetFailedConditions());
			}
			
			#region IDisposable Support

			/// <summary>
			/// Finalizers run on the finalizer thread, so the unsubscribe is posted to the main
			/// thread, where subscriptions are made.
			/// </summary>
			~ConditionsSubscriptionImpl()
			{
				if (isSubscribed)
					ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
					{
						(this as IConditionsSubscription).Unsubscribe();
					});
			}

			#endregion
		}

		/// <summary>
		/// One group of the OR: passes only when all of its conditions pass at once.
		/// </summary>
		public sealed class AndConditions
		{
			/// <summary>
			/// Conditions that must be met at the same time.
			/// </summary>
			[YuzuMember("And")]
			[TangerineDisplayName(nameof(AndConditions))]
			public List<AvailabilityConditionBase> List { get; [Obsolete("Yuzu Only")] set; } = new List<AvailabilityConditionBase>();
		}

		/// <summary>
		/// Conditions that must be met at least one time (first that suites).
		/// </summary>
		[YuzuMember("Or")]
		[TangerineDisplayName(nameof(OrConditions))]
		[Obsolete]
		public List<AndConditions> OrConditions { get; [Obsolete("Yuzu Only")] set; } = new List<AndConditions>();
	}
}
