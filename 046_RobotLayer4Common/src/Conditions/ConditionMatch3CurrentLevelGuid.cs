/*
 * Availability condition that is true when the current Match 3 level's statistics key, converted
 * to a string, equals LevelGuid. The level comes from the context seeker, then the current
 * activity, then Match3Manager.CurrentLevel at check time, and Match3Manager notifications re-run
 * the check.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using System;
using Yuzu;

namespace Robot.Layer4.Common.Conditions
{
	[TangerineMenuPath("Match3 Meta/")]
	[TangerineTooltip("Нужен для проверки GUID уровня.\n\nThe level GUID is needed to check.")]
	public class ConditionMatch3CurrentLevelGuid : AvailabilityConditionBase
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
						leftTime = null;
						var gameObject = contextGameProvider ?? Match3Manager.Instance.CurrentLevel;

						// With no level the left side is null, which never equals a non-null
						// LevelGuid, so the result is false. The comparison is exact string
						// equality, so LevelGuid must use the same text form as the key's
						// ToString.
						return gameObject?.LevelInfo.GetStatisticsKey().ToString() == LevelGuid;
					},
					holder =>
					{
						Match3Manager.Instance.Unsubscribe(onChanged);
					}).Start();
		}

		private string levelGuid;

		[YuzuMember]
		[TangerineStaticProperty]
		public string LevelGuid
		{
			get => levelGuid;
			[Obsolete("Yuzu Only")]
			set => levelGuid = value;
		}

		public ConditionMatch3CurrentLevelGuid()
		{
			// LevelGuid starts as the string form of Guid.Empty rather than null.
			var zero = Guid.Empty;
			levelGuid = zero.ToString();
		}
	}
}
