/*
 * Decides how much the board's random refills should help or hinder the player, as a signed
 * intensity between -1 and 1. The constructor records the board's starting clutter and goal hit
 * points, and wraps live controller and board counters in delegates. It then picks a Liver
 * scenario and a helper offset from the difficulty, the previous attempts and the last level's
 * result. CalcHelperIntensity compares the share of turns or time spent (GetLimitsFactor) with the
 * share of the board finished (GetBoardCompletionFactor), shapes that through a strategy curve,
 * applies board penalties and bounds, and logs each step in StateReason. RegisterInvestment feeds
 * coin spending into those bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common.Native;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	class Director : IDirector
	{
		private readonly PlayBoard board;
		/// <summary>
		/// These delegates re-read controller and board state on every call, so each evaluation
		/// sees the current turns, combo, moves and item counts rather than values from
		/// construction time.
		/// </summary>
		private readonly Func<float> timeLeft;
		private readonly float timeLimit;
		private readonly Func<float> turnsLeft;
		private readonly Func<int> combo;
		private readonly float turnLimit;
		/// <summary>
		/// Baselines captured once in the constructor. Completion is measured as the ratio of
		/// current clutter and remaining goal hit points to these values.
		/// </summary>
		private readonly float originalBoardClutteredness;
		private readonly float originalBoardIncompletion;
		private readonly List<BoardGoal> goals;
		private readonly Func<int> itemsCount;
		private readonly Func<int> movesCount;
		private readonly Func<int> bonusCount;
		private readonly Func<int> flashCount;

		public LiverScenario LiverScenario { get; private set; }

		/// <summary>
		/// Human-readable trace of the last intensity calculation. CalcHelperIntensity clears it,
		/// and CalcLinearStrategy and GetBoardCompletionFactor append to it.
		/// </summary>
		public readonly List<string> StateReason = new List<string>();

		public DirectorStrategy Strategy;
		private readonly int previousAttempts;
		private readonly int difficulty;
		private string scenarioReason;
		/// <summary>
		/// Running total of coins reported through RegisterInvestment. A positive total raises the
		/// minimum helper intensity.
		/// </summary>
		private int investments;
		private readonly int initialGold;
		/// <summary>
		/// Set once user gold is seen above initialGold and never reset. While set, a configured
		/// bonus is added to the investments used for the minimum.
		/// </summary>
		private bool isPlayerSpentRealMoney;
		private readonly SoftlaunchABCMode softlaunchABCMode;
		/// <summary>
		/// Number of attempts counted into the current scenario stage. CalcLinearStrategy lowers
		/// its completion line by this many per-attempt offsets.
		/// </summary>
		private int helperOffset;

		public int Investments => investments;

		/// <summary>
		/// When false, the previous level's win and lose records are ignored, so neither the greedy
		/// branch nor the first-try branch can be taken.
		/// </summary>
		public static bool PreviousLevelsAffectEnabled = true;

		public Director(Match3HostController match3Controller, DirectorStrategy strategy, int tier, int previousAttempts, int difficulty)
		{
			softlaunchABCMode = SoftlaunchABCMode.Disabled;

			_ = NativeEnvironment.Instance.Match3TestRunning;

			this.previousAttempts = previousAttempts;
			Strategy = strategy;
			this.difficulty = difficulty;
			initialGold = Match3GlobalEnvironment.Instance.UserGold;

			board = match3Controller.board;
			goals = match3Controller.Goals;
			timeLimit = match3Controller.timeLimit;
			timeLeft = () => match3Controller.timeLimit;
			turnLimit = match3Controller.GetTurnLimit();
			turnsLeft = () => match3Controller.TurnsLeft;
			combo = () => board.comboCounter;
			movesCount = () => match3Controller.LastTimeFoundMovesCount;
			itemsCount = () => board.EnumerateItems().Count();
			bonusCount = () => board.EnumerateItems().Count(i => i.IsBonus);
			flashCount = () => board.EnumerateItems().Count(i => i.kind == ItemKind.ItemFlashBombKind);

			// Must run after board and goals are assigned, because both baselines read them.
			originalBoardClutteredness = GetBoardClutteredness();
			originalBoardIncompletion = GetBoardIncompletionAbsolute();

			// A greedy loss on the last level, or a win on its first attempt. A missing record
			// counts as neither.
			var lastAttemptFail = PreviousLevelsAffectEnabled &&
				Match3GlobalEnvironment.Instance.LastLevelLoseInfoStorage != null &&
				Match3GlobalEnvironment.Instance.LastLevelLoseInfoStorage.IsPlayerGreedy;
			var lastAttemptSuccess = PreviousLevelsAffectEnabled &&
				Match3GlobalEnvironment.Instance.LastLevelWinInfoStorage != null &&
				Match3GlobalEnvironment.Instance.LastLevelWinInfoStorage.Attempt == 1;
			helperOffset = previousAttempts;
			LiverScenario = LiverScenario.HW;

			// A greedy loss at difficulty above 1 takes precedence. It gives plain ML with no
			// random variant and leaves helperOffset at previousAttempts.
			if (difficulty > 1 & lastAttemptFail) {
				LiverScenario = LiverScenario.ML;
				scenarioReason = $"difficulty &gt; 1 and player is greedy";
			} else if (difficulty <= 1) {
				// 1st (or neutral) attempt
				scenarioReason = $"difficulty &lt;= 1";
				LiverScenario = LiverScenario.EW;

				// perhaps player was bored by simplicity, let him get trash
				if (lastAttemptSuccess) {
					// A draw of 1 switches to an HW variant and a draw of 2 to a CW variant. Any
					// other draw keeps EW.
					int rnd = Mathf.RandomInt(1, 3);
					if (rnd == 1) {
						LiverScenario = GetRandomKindOfLiverScenario(LiverScenario.HW);
						scenarioReason = $"difficulty &lt;= 1 and last level complete in 1 attempt";
					} else if (rnd == 2) {
						LiverScenario = GetRandomKindOfLiverScenario(LiverScenario.CW);
						scenarioReason = $"difficulty &lt;= 1 and last level complete in 1 attempt";
					}
				}
			} else if (difficulty > 1) {
				// split attempts into 3 stages: ML-CW-HW

				int rating = 1 + difficulty;
				// Attempts are split using rating = difficulty + 1 with integer halving, and the
				// offset restarts at each stage. For difficulty 3 the rating is 4: attempts 0 and
				// 1 give an ML variant with offsets 0 and 1; attempts 2 and 3 give a CW variant
				// with offsets 0 and 1; attempt 6 gives an HW variant with offset 2.
				if (previousAttempts < rating / 2) {
					LiverScenario = GetRandomKindOfLiverScenario(LiverScenario.ML);
					scenarioReason = $"difficulty &gt; 1 and early attempt";
					helperOffset = previousAttempts;
				} else if (previousAttempts < rating) {
					LiverScenario = GetRandomKindOfLiverScenario(LiverScenario.CW);
					scenarioReason = $"difficulty &gt; 1 and mid attempt";
					helperOffset = previousAttempts - rating / 2;
				} else {
					LiverScenario = GetRandomKindOfLiverScenario(LiverScenario.HW);
					scenarioReason = $"difficulty &gt; 1 and late attempt";
					helperOffset = previousAttempts - rating;
				}

			}
		}

		public void RegisterInvestment(int coins)
		{
			// Compares against the gold held at construction, so any gold gain since the level
			// started sets the real-money flag for the rest of the level.
			if (Match3GlobalEnvironment.Instance.UserGold > initialGold) {
				isPlayerSpentRealMoney = true;
			}
			investments += coins;
		}

		public string GetInfo()
		{
			var info = $"Strategy={Strategy}; Attempt={previousAttempts}; Difficulty={difficulty}";
			if (Strategy == DirectorStrategy.Liver) {
				info += $"; Scenario={LiverScenario}({scenarioReason})";
			}

			return info;
		}

		public string GetStateInfo()
		{
			// The interpolation runs left to right. The entries that GetBoardCompletionFactor adds
			// to StateReason are then cleared by CalcHelperIntensity, so calling this also
			// rebuilds StateReason.
			string stateInfo = $"Investments={investments}; Limits {GetLimitsFactor():P}%; Completion {GetBoardCompletionFactor():P}; Helper {CalcHelperIntensity():#0.000}";
			return stateInfo;
		}

		public void SetScenario(LiverScenario scenario)
		{
			LiverScenario = scenario;
			// Resets the offset to the full attempt count, unlike the per-stage offsets that the
			// constructor computes.
			helperOffset = previousAttempts;
			scenarioReason = $"set by cheat";
		}

		/// <summary>
		/// Expands HW, CW or ML into one of its four variants, chosen through Toolbox.GetRandom.
		/// Any other scenario, such as EW, is returned unchanged.
		/// </summary>
		LiverScenario GetRandomKindOfLiverScenario(LiverScenario mainScenario)
		{
			LiverScenario currScenarion = mainScenario;
			if (mainScenario == LiverScenario.HW) {
				var available_scenarios = new List<LiverScenario>() {
					LiverScenario.HW,
					LiverScenario.HWE,
					LiverScenario.HWS,
					LiverScenario.HWSE
				};
				currScenarion = Toolbox.GetRandom(available_scenarios);
			}

			if (mainScenario == LiverScenario.CW) {
				var available_scenarios = new List<LiverScenario>() {
					LiverScenario.CW,
					LiverScenario.CWE,
					LiverScenario.CWS,
					LiverScenario.CWSE
				};
				currScenarion = Toolbox.GetRandom(available_scenarios);
			}

			if (mainScenario == LiverScenario.ML) {
				var available_scenarios = new List<LiverScenario>() {
					LiverScenario.ML,
					LiverScenario.MLE,
					LiverScenario.MLS,
					LiverScenario.MLSE
				};
				currScenarion = Toolbox.GetRandom(available_scenarios);
			}
			return currScenarion;
		}

		public float CalcHelperIntensity()
		{
			StateReason.Clear();
			float limits = GetLimitsFactor();
			float completion = GetBoardCompletionFactor();

			// When no turns or time have been spent, or softlaunchABCMode is Disabled, the result
			// is 0 and no penalties or bounds are evaluated.
			if (limits == 0 || softlaunchABCMode == SoftlaunchABCMode.Disabled) {
				StateReason.Add($"Clear random at the level start");
				return 0;
			}

			float helper = 0;
			switch (Strategy) {
				case DirectorStrategy.None:
					StateReason.Add($"Director is disabled");
					return 0;

				case DirectorStrategy.Linear:
					helper = CalcLinearStrategy(limits, completion, 1.1f, 0.05f);
					StateReason.Add($"Basic linear strategy");
					break;

				case DirectorStrategy.HelpThenLinear:
					// Gives a fixed mild help while under 15% of the limits are spent and under
					// 30% of the board is done.
					if (limits < 0.15f && completion < 0.3f) {
						helper = 0.15f;
						StateReason.Add($"Early game, help");
					} else {
						helper = CalcLinearStrategy(limits, completion, 1.1f, 0.05f);
						StateReason.Add($"Late game, linear strategy");
					}
					break;

				case DirectorStrategy.Liver:
					// Scenario sets for the special phases. The S variants get a starting cascade.
					// The CW and ML E variants get an ending cascade only while completion is low.
					// The HW E variants get it whatever the completion.
					List<LiverScenario> ClearOnly = new List<LiverScenario>() {
						LiverScenario.HWE,
						LiverScenario.HWSE
					};
					List<LiverScenario> CascadesAndMatches = new List<LiverScenario>() {
						LiverScenario.HWS,
						LiverScenario.HWSE,
						LiverScenario.CWS,
						LiverScenario.CWSE,
						LiverScenario.MLS,
						LiverScenario.MLSE
					};
					List<LiverScenario> CascadesOnly = new List<LiverScenario>() {
						LiverScenario.CWE,
						LiverScenario.CWSE,
						LiverScenario.MLE,
						LiverScenario.MLSE
					};

					// Phases are tested in order. A scenario in two sets, such as CWSE, gets the
					// starting cascade early and the ending cascade late. Only if no phase applies
					// does the scenario family pick its own desired limit and per-attempt offset
					// from DirectorConfig for the linear curve.
					if (limits < Match3GlobalEnvironment.Instance.DirectorConfig.DirectorStartingCascadesDuration &&
						completion < Match3GlobalEnvironment.Instance.DirectorConfig.DirectorStartingCascadesStopAtCompletion &&
						CascadesAndMatches.Contains(LiverScenario)) {
						helper = Match3GlobalEnvironment.Instance.DirectorConfig.DirectorStartingCascadesIntensity;
						StateReason.Add($"Starting cascade, set H={helper}");
					} else if (limits > 1 - Match3GlobalEnvironment.Instance.DirectorConfig.DirectorEndingCascadesDuration &&
							   completion < Match3GlobalEnvironment.Instance.DirectorConfig.DirectorEndingCascadesStopAtCompletion &&
							   CascadesOnly.Contains(LiverScenario)) {
						helper = Match3GlobalEnvironment.Instance.DirectorConfig.DirectorEndingCascadesIntensity;
						StateReason.Add($"Ending cascade, set H={helper}");
					} else if (limits > 1 - Match3GlobalEnvironment.Instance.DirectorConfig.DirectorEndingCascadesDuration &&
						ClearOnly.Contains(LiverScenario)) {
						helper = Match3GlobalEnvironment.Instance.DirectorConfig.DirectorEndingCascadesIntensity;
						StateReason.Add($"Ending cascade, set H={helper}");
					} else {
						switch (LiverScenario) {
							case LiverScenario.EW:
								helper = CalcLinearStrategy(
									limits,
									completion,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorBlueStrategyDesiredLimit,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorBlueStrategySimplifyPerAttempt);
								StateReason.Add($"EW, set H={helper}");
								break;

							case LiverScenario.HW:
							case LiverScenario.HWE:
							case LiverScenario.HWS:
							case LiverScenario.HWSE:
								helper = CalcLinearStrategy(
									limits,
									completion,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorGreenStrategyDesiredLimit,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorGreenStrategySimplifyPerAttempt);
								StateReason.Add($"HW, set H={helper}");
								break;

							case LiverScenario.CW:
							case LiverScenario.CWE:
							case LiverScenario.CWS:
							case LiverScenario.CWSE:
								helper = CalcLinearStrategy(
									limits,
									completion,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorRedStrategyDesiredLimit,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorRedStrategySimplifyPerAttempt);
								StateReason.Add($"CW, set H={helper}");
								break;

							case LiverScenario.ML:
							case LiverScenario.MLE:
							case LiverScenario.MLS:
							case LiverScenario.MLSE:
								helper = CalcLinearStrategy(
									limits,
									completion,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorPurpleStrategyDesiredLimit,
									Match3GlobalEnvironment.Instance.DirectorConfig.DirectorPurpleStrategySimplifyPerAttempt);
								StateReason.Add($"ML, set H={helper}");
								break;
						}
					}
					break;
			}

			// Penalties are subtracted after the strategy value: moves beyond the threshold, each
			// bonus item and each flash bomb push the intensity down. For example, with a
			// threshold of 10 and a factor of 0.02, 15 available moves subtract 0.1.
			var moves = movesCount();
			if (moves > Match3GlobalEnvironment.Instance.DirectorConfig.DirectorMakeHarderIfMovesMoreThan) {
				var junk = (moves - Match3GlobalEnvironment.Instance.DirectorConfig.DirectorMakeHarderIfMovesMoreThan) *
					Match3GlobalEnvironment.Instance.DirectorConfig.DirectorMakeHarderFactorPerMove;
				helper -= junk;
				StateReason.Add($"Many moves, -{junk}");
			}

			var bonuses = bonusCount();
			if (bonuses > 0) {
				float bonusJunk = bonuses * Match3GlobalEnvironment.Instance.DirectorConfig.DirectorPenaltyPerBonus;
				helper -= bonusJunk;
				StateReason.Add($"{bonuses} bonuses, -{bonusJunk}");
			}

			var flashes = flashCount();
			if (flashes > 0) {
				var flashJunk = flashes * Match3GlobalEnvironment.Instance.DirectorConfig.DirectorPenaltyPerCleaver;
				helper -= flashJunk;
				StateReason.Add($"{flashes} cleavers, -{flashJunk}");
			}

			// Bounds start at the full range and are narrowed below. The value is clamped only at
			// the end, so a raised minimum can lift a heavily penalised value back up.
			float helperMin = -1;
			float helperMax = 1;

			if (investments > 0) {
				// A local copy, so the real-money bonus affects only this calculation and not the
				// stored total. For example, 30 coins against a configured 60 give a minimum of
				// 0.5, and 120 or more give 1.
				var investments = this.investments;

				if (isPlayerSpentRealMoney) {
					investments += Match3GlobalEnvironment.Instance.DirectorConfig.DirectorAddToInvestmentsForRealCashPurchase;
				}

				helperMin = Mathf.Min((float)investments / Match3GlobalEnvironment.Instance.DirectorConfig.DirectorInvestmentsToSetHelperOnMaximum, 1);
				StateReason.Add($"Investments, set minimum H to {helperMin}");
			}

			// Few available moves on a well-filled board raise the minimum by a per-move factor.
			// Max keeps any higher minimum that came from investments.
			if (moves < Match3GlobalEnvironment.Instance.DirectorConfig.DirectorMakeEasierIfMovesLessThan &&
				itemsCount() >= Match3GlobalEnvironment.Instance.DirectorConfig.DirectorMarblesThresholdToMakeEasierIfFewMoves) {
				helperMin = helperMin.Max((Match3GlobalEnvironment.Instance.DirectorConfig.DirectorMakeEasierIfMovesLessThan - moves) *
					Match3GlobalEnvironment.Instance.DirectorConfig.DirectorMakeEasierFactorPerMove);
				StateReason.Add($"Few moves, set minimum H to {helperMin}");
			}

			if (combo() > Match3GlobalEnvironment.Instance.DirectorConfig.DirectorPreventCombosLongerThan) {
				helperMax = 0;
				StateReason.Add($"Too long combo, set maximum H to {helperMax}");
			}

			if (Strategy == DirectorStrategy.Liver && LiverScenario == LiverScenario.EW) {
				helperMin = helperMin.Max(0);
				StateReason.Add($"EW, set minimum H to 0");
			}

			// Runs after the other bounds, so an extremely long combo overrides all of them and
			// forces the result to 0.
			if (combo() > Match3GlobalEnvironment.Instance.DirectorConfig.DirectorDisableIfCombosLongerThan) {
				helperMax = 0;
				helperMin = 0;
				StateReason.Add($"Extremely long combo, disable Director, set H=0");
			}

			if (softlaunchABCMode == SoftlaunchABCMode.HelpOnly)
				helperMin = helperMin.Max(0);

			// Keeps the bounds ordered before Clamp. For example, a minimum of 0.5 from
			// investments combined with a combo cap of 0 becomes 0, so the cap wins.
			helperMin = Mathf.Min(helperMin, helperMax);
			return helper.Clamp(helperMin, helperMax);
		}

		private float CalcLinearStrategy(float limit, float completion, float desiredLimit = 1.1f, float offsetPerAttempt = 0.05f)
		{
			// completionLine is the board completion expected per unit of limits spent, lowered by
			// helperOffset times offsetPerAttempt. A positive relativeCompletion means limits are
			// being spent faster than the board is finished, which gives help; a negative value
			// makes play harder. Example: desiredLimit 1.1, offset 0.05 and helperOffset 2 give a
			// line of 1.0; limit 0.5 and completion 0.3 then give 0.5 - 0.3 - 0.1 = 0.1. The sine
			// keeps the output within -1..1, here sin(π/2 · 0.1) ≈ 0.16.
			var completionLine = desiredLimit - helperOffset * offsetPerAttempt;
			var relativeCompletion = limit - completion * completionLine - (desiredLimit - 1).Max(0);
			var helper = Mathf.Sin(Mathf.HalfPi * (relativeCompletion.Clamp(-1, 1)));
			StateReason.Add($"Desired Limit: {completionLine}; Raw Helper: {relativeCompletion}; Scaled Helper: {helper}");
			return helper;
		}

		public float GetLimitsFactor()
		{
			// Returns the fraction of the limit already spent, with turns taking priority over
			// time. For 20 turns with 15 left this is 0.25. A level with neither limit reports 1.
			if (turnLimit > 0) {
				return (turnLimit - turnsLeft()) / turnLimit;
			}

			if (timeLimit > 0) {
				return (timeLimit - timeLeft()) / timeLimit;
			}

			return 1;
		}

		public float GetBoardCompletionFactor(bool ignoreClutteredness = false)
		{
			// Ratios to the baselines. A zero baseline yields 0, which reads as fully cleared or
			// fully complete.
			float currBoardClutteredness = originalBoardClutteredness > 0 ? (GetBoardClutteredness() / originalBoardClutteredness) : 0;
			float currBoardClutterednessInv = (1 - currBoardClutteredness);

			float currBoardIncompletion = originalBoardIncompletion > 0 ? GetBoardIncompletionAbsolute() / originalBoardIncompletion : 0;
			float currBoardIncompletionInv = 1f - currBoardIncompletion;

			// With clutter present, the result averages goal progress and clutter progress, and
			// clearing 80% of the clutter counts as fully clear. Example: goal hit points going
			// from 40 to 10 give 0.75; clutter going from 20 to 8 gives 0.6 / 0.8 = 0.75; the
			// result is 0.75.
			if (originalBoardClutteredness > 0 && !ignoreClutteredness) {
				var cluteredness = (currBoardClutterednessInv / 0.8f).Min(1);
				StateReason.Add($"Completion: {originalBoardIncompletion - GetBoardIncompletionAbsolute()} of {originalBoardIncompletion}; Clearness: {originalBoardClutteredness - GetBoardClutteredness()} of {originalBoardClutteredness}");
				return (currBoardIncompletionInv + cluteredness) / 2;
			}
			return (currBoardIncompletionInv);
		}

		public int GetBoardIncompletionAbsolute()
		{
			int result = 0;
			foreach (var goal in goals) {
				// Negative hit points count as 0, so an overkilled goal cannot offset another
				// goal.
				result += goal.HitPoints().Max(0);
			}

			return result;
		}

		private float GetBoardClutteredness()
		{
			// Layered blockers count one point per layer. Blockers weighted 0 add nothing.
			Dictionary<CellBlocker, int> weight = new Dictionary<CellBlocker, int>
			{
				{ CellBlocker.DeepDesert, 0 },
				{ CellBlocker.Desert, 1 },
				{ CellBlocker.None, 0 },
				{ CellBlocker.IceCube1, 1 },
				{ CellBlocker.IceCube2, 2 },
				{ CellBlocker.IceCube3, 3 },
				{ CellBlocker.Galantine1, 1 },
				{ CellBlocker.Galantine2, 2 },
				{ CellBlocker.Galantine3, 3 },
				{ CellBlocker.Galantine4, 4 },
				{ CellBlocker.Galantine5, 5 },
				{ CellBlocker.Galantine1Egg, 1 },
				{ CellBlocker.Galantine2Egg, 2 },
				{ CellBlocker.Galantine3Egg, 3 },
				{ CellBlocker.Galantine4Egg, 4 },
				{ CellBlocker.Galantine5Egg, 5 },
				{ CellBlocker.Lock, 0 }
			};

			Dictionary<ItemKind, int> itemKindWeight = new Dictionary<ItemKind, int>
			{
				{ ItemKind.ItemBlockerBombKind, 2 }
			};

			int clearness = 0; // the lower (closer to zero) is better (easier)

			for (int x = 0; x < board.Width; x++) {
				for (int y = 0; y < board.Height; y++) {
					var cell = board[x, y];

					if (cell == null) {
						continue;
					}

					if (cell.IsWaffle) {
						// Waffle cells add the enum distance between their original and current
						// blocked state, plus one.
						clearness += (int)cell.originallyBlocked - (int)cell.blocked + 1;
					} else if (weight.TryGetValue(cell.blocked, out int cellWeight)) {
						clearness += cellWeight;
					} else if (board.TryFindBlocker(cell.Coordinate, out var blockerCoord, out var blocker)) {
						if (cell.Coordinate == blockerCoord) {
							clearness += ((IMechanicTarget)blocker).Level;
						}
					} else {
						// A blocked cell that matches none of the cases above throws. New blocker
						// types must therefore be added to the table or be found as mechanics.
						if (cell.blocked != CellBlocker.None) {
							throw new Lime.Exception("Forgotten blocker type in GetBoardClutteredness");
						}
					}

					// Item weights are added on top of the cell's own weight.
					if (cell.Item != null && itemKindWeight.TryGetValue(cell.Item.kind, out int itemWeight)) {
						clearness += itemWeight;
					}
				}
			}

			return clearness;
		}
	}
}
