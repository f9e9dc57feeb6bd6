/*
 * Level play summary that stores statistics in plain auto-properties with no validation or side
 * effects. The only exception is RewardPoints, whose setter notifies RuntimeChanged subscribers.
 * The three Inc methods keep per-key usage counts in dictionaries that start out empty. ClearStats
 * and Flush do nothing, so recorded values stay until a caller overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cyvinix.Core1.Common.Utils;
using Match3.Game;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3DummyLevelPlaySummary : ILevelPlaySummary
	{
		private int rewardPoints;

		/// <summary>
		/// Subscription point for runtime changes; in this class only the RewardPoints setter calls
		/// Notify on it.
		/// </summary>
		public SubscriptionHelper RuntimeChanged
		{
			get;
		} = new BasicSubscriptionHelper("Match3DummyLevelPlaySummary", 50, null, null, null, null);

		public Match3FinishReasonFlags FinishReasonsDescription
		{
			get;
			set;
		}

		public int FinishReasons
		{
			get;
			set;
		}

		/// <summary>
		/// Collections start empty rather than null, so the Inc trackers work on a fresh instance.
		/// </summary>
		public Dictionary<string, int> RemainingGoalsCollection
		{
			get;
			set;
		} = new Dictionary<string, int>();


		public Dictionary<(ItemKind, ItemKind), int> UsedBonusesComboCollection
		{
			get;
			set;
		} = new Dictionary<(ItemKind, ItemKind), int>();


		public Dictionary<PowerUpType, int> UsedPowerUpCollection
		{
			get;
			set;
		} = new Dictionary<PowerUpType, int>();


		public Dictionary<string, int> UsedPrelevelBoostersCollection
		{
			get;
			set;
		} = new Dictionary<string, int>();


		public int Score
		{
			get;
			set;
		}

		public int OneTurnOrHammerToWin
		{
			get;
			set;
		}

		public int Resource1Score
		{
			get;
			set;
		}

		public int Resource2Score
		{
			get;
			set;
		}

		public int Resource3Score
		{
			get;
			set;
		}

		public int Marble1Score
		{
			get;
			set;
		}

		public int Marble2Score
		{
			get;
			set;
		}

		public int Marble3Score
		{
			get;
			set;
		}

		public int Marble4Score
		{
			get;
			set;
		}

		public int Marble5Score
		{
			get;
			set;
		}

		public int CornerstoneScore
		{
			get;
			set;
		}

		public int TileScore
		{
			get;
			set;
		}

		public int TilesGoal
		{
			get;
			set;
		}

		public int TurnsLeft
		{
			get;
			set;
		}

		public int TotalMoves
		{
			get;
			set;
		}

		public int TotalTime
		{
			get;
			set;
		}

		public int TurnsUsed
		{
			get;
			set;
		}

		public int AvailableMatchesAtStart
		{
			get;
			set;
		}

		public int ElapsedTime
		{
			get;
			set;
		}

		public int ShufflesCount
		{
			get;
			set;
		}

		public int EarnedLinearBonuses
		{
			get;
			set;
		}

		public int TotalSeenBonuses
		{
			get;
			set;
		}

		public int UsedLineBonuses
		{
			get;
			set;
		}

		public int UsedKiteBonuses
		{
			get;
			set;
		}

		public int UsedBombBonuses
		{
			get;
			set;
		}

		public int UsedLightningBonuses
		{
			get;
			set;
		}

		public int EarnedBomb3x3Bonuses
		{
			get;
			set;
		}

		public int EarnedLightningBonuses
		{
			get;
			set;
		}

		public int UsedLightningOnLightningBonus
		{
			get;
			set;
		}

		public int UsedLightningOnBonus
		{
			get;
			set;
		}

		public int UsedBonusOnMarble
		{
			get;
			set;
		}

		public int UsedBonusOnBonus
		{
			get;
			set;
		}

		public int CheatsUsed
		{
			get;
			set;
		}

		public string BoardState
		{
			get;
			set;
		}

		public DateTimeOffset Timestamp
		{
			get;
			set;
		}

		public int Influence
		{
			get;
			set;
		}

		public int SummaryCounter
		{
			get;
			set;
		}

		public int CurrentAttemptAdditionalMovesPurchased
		{
			get;
			set;
		}

		public int Attempt
		{
			get;
			set;
		}

		public int Difficulty
		{
			get;
			set;
		}

		public string LevelTitle
		{
			get;
			set;
		}

		public int LevelTier
		{
			get;
			set;
		}

		public Match3Result LevelResult
		{
			get;
			set;
		}

		public int MovesScore
		{
			get;
			set;
		}

		public string RemainingGoals
		{
			get;
			set;
		}

		public int EmergedHintsCount
		{
			get;
			set;
		}

		public int UsedHintsCount
		{
			get;
			set;
		}

		public int EarnedHorizontalLines
		{
			get;
			set;
		}

		public int EarnedVerticalLines
		{
			get;
			set;
		}

		public int EarnedKites
		{
			get;
			set;
		}

		public int TotalResource1
		{
			get;
			set;
		}

		public int TotalResource2
		{
			get;
			set;
		}

		public int TotalResource3
		{
			get;
			set;
		}

		public int ExtraTurns
		{
			get;
			set;
		}

		public int ExtraTurnsApplicationCount
		{
			get;
			set;
		}

		public int LackOfMovesCount
		{
			get;
			set;
		}

		public string InitialGoals
		{
			get;
			set;
		}

		public string GoalCompletion
		{
			get;
			set;
		}

		public int GoalCompletionPercent
		{
			get;
			set;
		}

		public int TimeLeft
		{
			get;
			set;
		}

		public int RealWorldElapsedTimeSeconds
		{
			get;
			set;
		}

		public int GameClockElapsedTimeSeconds
		{
			get;
			set;
		}

		public string DirectorStrategy
		{
			get;
			set;
		}

		public string DirectorScenario
		{
			get;
			set;
		}

		public bool HasSalt
		{
			get;
			set;
		}

		public bool IsHard
		{
			get;
			set;
		}

		public bool IsEnabled
		{
			get;
			set;
		}

		public int RewardPoints
		{
			get
			{
				return rewardPoints;
			}
			// Notify is called on every assignment, even when the value stays the same.
			set
			{
				rewardPoints = value;
				RuntimeChanged.Notify();
			}
		}

		/// <summary>
		/// Intentionally empty: counters and collections keep their values after this call.
		/// </summary>
		public void ClearStats()
		{
		}

		/// <summary>
		/// Adds the key with zero on first use, then increments it. The first call for a type
		/// leaves 1, and a second call leaves 2.
		/// </summary>
		public void IncPowerUpTracker(PowerUpType powerUpType)
		{
			if (!UsedPowerUpCollection.ContainsKey(powerUpType))
			{
				UsedPowerUpCollection.Add(powerUpType, 0);
			}

			UsedPowerUpCollection[powerUpType]++;
		}

		/// <summary>
		/// Counts by the description's Id string, so two descriptions with the same Id share one
		/// counter.
		/// </summary>
		public void IncPrelevelBoosterTracker(BoostersSpawnDescription boostersSpawnType)
		{
			if (!UsedPrelevelBoostersCollection.ContainsKey(boostersSpawnType.Id))
			{
				UsedPrelevelBoostersCollection.Add(boostersSpawnType.Id, 0);
			}

			UsedPrelevelBoostersCollection[boostersSpawnType.Id]++;
		}

		/// <summary>
		/// Tuple keys compare in order, so (A, B) and (B, A) are counted separately.
		/// </summary>
		public void IncComboBonusTracker((ItemKind, ItemKind) comboKey)
		{
			if (!UsedBonusesComboCollection.ContainsKey(comboKey))
			{
				UsedBonusesComboCollection.Add(comboKey, 0);
			}

			UsedBonusesComboCollection[comboKey]++;
		}

		/// <summary>
		/// Does nothing; collected values stay in memory.
		/// </summary>
		public void Flush()
		{
		}
	}
}
