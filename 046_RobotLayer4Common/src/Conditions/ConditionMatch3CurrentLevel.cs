/*
 * Availability condition that checks whether the Match 3 level being played has the configured
 * LevelNumber and CityId. When no meta level info is available, it checks the next level in the
 * meta sequence instead. The game provider comes from the context seeker if one is found,
 * otherwise from analyzing the current activity, and at check time otherwise from
 * Match3Manager.CurrentLevel. Notifications from both Match3Manager and Match3MetaManager re-run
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
	[TangerineTooltip("Нужен для проверки номер уровня.\n\nThe level number is needed to check.")]
	public class ConditionMatch3CurrentLevel : AvailabilityConditionBase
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
						Match3MetaManager.Instance.Subscribe(onChanged);
					},
					(out TimeSpan? leftTime, out int? increment) =>
					{
						increment = null;
						var gameObject = contextGameProvider ?? Match3Manager.Instance.CurrentLevel;
						GameProvider gameProvider = null;
						leftTime = null;
						if (gameObject != null)
						{
							gameProvider = gameObject as GameProvider;
							// A current level that is not a GameProvider makes the condition false
							// at once, without falling back to the next-level preview.
							if (gameProvider == null) return false;
						}
						int? currentLevelNumber = gameProvider?.MetaLevelInfo?.LevelNumber;
						string currentCityId = gameProvider?.MetaLevelInfo?.LevelId.CityId ?? null;
						// With no provider or no meta level info, only the next level's number is
						// compared and CityId is ignored. For example, a next preview of 3 with
						// LevelNumber 3 gives true.
						if (currentLevelNumber == null)
						{
							int? nextLevelNumber = Match3MetaManager.Instance.GetNextLevelPreview()?.LevelNumber;
							return nextLevelNumber == LevelNumber;
						}
						// Both values must match, so level 3 of "MainSequence" fails when CityId
						// names a different city.
						return currentLevelNumber == LevelNumber && currentCityId == CityId;
					},
					holder =>
					{
						Match3Manager.Instance.Unsubscribe(onChanged);
						Match3MetaManager.Instance.Unsubscribe(onChanged);
					}).Start();
		}

		private int levelNumber = 1;

		[YuzuMember]
		[TangerineStaticProperty]
		public int LevelNumber
		{
			get => levelNumber;
			[Obsolete("Yuzu Only")]
			set => levelNumber = value;
		}

		private string cityId = "MainSequence";

		[YuzuMember]
		[TangerineStaticProperty]
		public string CityId
		{
			get => cityId;
			[Obsolete("Yuzu Only")]
			set => cityId = value;
		}
	}
}
