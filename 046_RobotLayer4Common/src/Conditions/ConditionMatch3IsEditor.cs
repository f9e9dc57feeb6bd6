/*
 * Availability condition that is true only when a Match 3 level object exists but is not a
 * GameProvider. The level is looked up the same way as in the other Match 3 conditions: the
 * context seeker, then the current activity, then Match3Manager.CurrentLevel at check time.
 * Match3Manager notifications trigger a re-check.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.Match3Game;
using System;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer4.Common.Conditions
{
	[TangerineMenuPath("Match3/")]
	[TangerineTooltip("Нужен для определения, запущен ли матч3 из редактора.\n\nUsed to determine if match3 is started from the editor.")]
	public class ConditionMatch3IsEditor : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			var contextGameProvider = contextSeeker?.FindContext<Match3GameProvider>();
			if (contextGameProvider == null)
			{
				ContextSeeker.AnalyzeObject(ActivityManager.Instance.GetActivity(), null, null, out contextGameProvider);
			}

			new DelegatableNaiveConditionSubscription(
					out subscription,
					holder =>
					{
						Match3Manager.Instance.Subscribe(onChanged);
					},
					(out TimeSpan? leftTime, out int? increment) =>
					{
						increment = null;
						var gameObject = contextGameProvider ?? Match3Manager.Instance.CurrentLevel;
						GameProvider gameProvider = null;
						leftTime = null;
						// There are three outcomes: no level gives false, a GameProvider gives
						// false, and any other level object gives true.
						if (gameObject != null)
						{
							gameProvider = gameObject as GameProvider;
							if (gameProvider != null) return false;
							return true;
						}
						return false;
					},
					holder =>
					{
						Match3Manager.Instance.Unsubscribe(onChanged);
					}).Start();
		}
	}
}
