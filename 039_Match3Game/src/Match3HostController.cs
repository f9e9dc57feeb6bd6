/*
 * Runs one match-3 level on screen. The constructor builds the board from level data and connects
 * board callbacks to flying "collected" animations, goal counters, play statistics and the
 * extension's reaction strategies; Update then runs every frame as a state machine. That state
 * machine moves through Idle, TurnProcessing, Tutorial, longboard area moves, booster placement,
 * the win cascade and the lose flow, and it also drives the score display, screen shake, board
 * pausing and life accounting. The board callbacks and Update share fields such as state,
 * turnLimit, flyingAnimsContainer and dontChangeLongboardAreaTimer. For levels with several
 * boards, LevelTransitionTask disposes the board and runs SetupBoard and then SetupControls again,
 * so both of those must be safe to call more than once.
 */
using System;
using System.Linq;
using System.Text;

using System.Collections.Generic;
using Lime;
using System.Runtime.CompilerServices;
using Yuzu;
using Match3;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Widgets;

namespace Match3.Game
{
	using Common.Components;
	using Common.Components.Mechanics;
	using Common.Extra;
	using Common.Support;
	using Cyvinix.Core1.Common.Utils;
	using Common.Extra.EntriesDescription;
	using Match3.Game.Mechanics;
	using Match3.Game.Extensions;
	using Match3.Game.Tutorial;
	using Cyvinix.Core1.Common;
	using Cyvinix.Core1.Common.CitronLifeCycle;


	/// <summary>
	/// Generic host for a level. The three type parameters carry no constraints and are passed on
	/// to the extension, the in-game tutorial, PowerUps and the power-up controller.
	/// </summary>
	public class Match3HostController<Match3Context, BoostersContext, PowerUpsContext> : Match3HostController
	{
		public readonly Match3Context Context;
		public readonly BoostersContext ContextBoosters;

		/// <summary>
		/// Recreated by every SetupControls call, so after a board transition it refers to the
		/// tutorial for the current board.
		/// </summary>
		internal Match3.Game.Tutorial.InGameTutorial<Match3Context, BoostersContext, PowerUpsContext> inGameTutorial;

		/// <summary>
		/// Rebuilt at the end of each SetupControls call. OnLevelCompleted, SetupBoosters and
		/// Update read it for investments, the scenario and helper intensity.
		/// </summary>
		internal Director director { get; private set; }
		public readonly IMatch3HostWidgetExtension<Match3Context, BoostersContext, PowerUpsContext> extension;

		/// <summary>
		/// The order matters here: SetupBoard must create the board before the container is sized
		/// and the board attached, and SetupControls needs the attached board to count goals and
		/// hook callbacks. The strategies are built last, so OnStart sees a fully wired board.
		/// </summary>
		public Match3HostController (Frame root, Match3Context context, BoostersContext contextBoosters, IMatch3HostWidgetExtension<Match3Context, BoostersContext, PowerUpsContext> extension, LevelInfo[] levelInfos, int previousAttempts, bool hasntBeatenYet, string levelTitle, bool takeLifeOnExit, bool rewardVideoWatched = false, bool dontCenterField = false, int tier = -1, int? kbRound = null, int turnLimitOverride = -1, bool isTestMode = false) : base(root, extension)
		{
			Context = context;
			ContextBoosters = contextBoosters;
			this.extension = extension;

			Root.Layer = Match3GlobalEnvironment.Instance.CommonLayer;

			// Rolled once per controller, not once per board. Update uses it, together with an
			// exhausted turn limit, to switch on forced bonus spawning.
			isFinalBonusSpawningEnabled = Mathf.RandomFloat() < Match3GlobalEnvironment.Instance.DirectorConfig.DirectorFinalBonusSpawningProbability;

			// Parent widget for tasks that should stop while the game is paused. It is added under
			// Root so that it shares Root's lifetime.
			pausable = new Widget { Id = "PausableTasks" };
			Root.AddNode(pausable);

			boardPlaceholder = Root["BoardPlaceholder"];
			boosterSelectInfo = Root["BoosterSelectInfo"];
			boardMaskContent = boosterSelectInfo.TryFind<Widget>("BoardMaskContent");
			overrideableHitTestFrame = Root.TryFind<OverrideableHitTestFrame>("GameScreenBlockerFrame");

			this.Tier = tier;
			UpdateLevelPlaySummaryIcon();
			this.dontCenterField = dontCenterField;
			this.levelInfos = levelInfos;
			// When the level helper is disabled the attempt count is forced to zero. This value
			// feeds the Director and LevelPlaySummary.Attempt.
			this.previousAttempts = Match3GlobalEnvironment.Instance.IsLevelHelperDisabled ? 0 : previousAttempts;
			this.hasntBeatenYet = hasntBeatenYet;
			this.takeLifeOnExit = takeLifeOnExit;
			this.rewardVideoWatched = rewardVideoWatched;
			this.levelTitle = levelTitle;

			this.kbRound = kbRound;
			this.turnLimitOverride = turnLimitOverride;
			this.isTestMode = isTestMode;

			lifeLoosingLockedByProgress = extension.IsLifeLoosingLockedByProgress();
			levelAbortingLockedByProgress = extension.IsLifeLoosingLockedByProgress();

			StartTime = Cyvinix.Core1.Common.Time.TimeManager.Instance.Now;

			// Frame-skip test mode hides both UI groups, clears their animators and disposes every
			// spline gear, particle emitter and audio node, so that runs do no visual or sound
			// work.
			if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
			{
				Root["UIBottomGroup"].Animators.Clear();
				Root["UIBottomGroup"].Visible = false;

				Root["UITopGroup"].Animators.Clear();
				Root["UITopGroup"].Visible = false;

				// ToList copies the descendants first, because unlinking while enumerating
				// Descendants would change the tree being walked.
				Root.Descendants.OfType<SplineGear>().ToList().ForEach(w => w.UnlinkAndDispose());
				Root.Descendants.OfType<ParticleEmitter>().ToList().ForEach(w => w.UnlinkAndDispose());
				Root.Descendants.OfType<Audio>().ToList().ForEach(w => w.UnlinkAndDispose());
			}

			extension.OnInitialSetupView(Context, Root);
			directorChartImage = new DirectorChartImage(Root);

			// Levels flagged noMusic stop whatever music is playing, using the same StopMusic(1)
			// call as the win cascade.
			if (!Info.noMusic)
				StartMusic();
			else
				Match3GlobalEnvironment.Instance.StopMusic(1);

			Root.RunAnimation("Def");
			topPanelNormal = Root["UITopGroup"];
			matchMarblesSoundBox = Root.TryFind<Widget>("MatchMarblesSoundBox");
			matchBonusesSoundBox = Root.TryFind<Widget>("BonusesSoundBox");
			// Resolves the "PrimaryAudioSource" number acceptor under the match sound box through
			// a one-shot lifecycle provider.
			matchMarblesSoundBoxReferenceHelper = new LimeReferenceHelper<Cyvinix.Core1.Common.Utils.INumberAcceptor>(new OnceCitronLifeCycleProvider(matchMarblesSoundBox), "PrimaryAudioSource");

			//don't know how to disable top panel while kb level in Root.xtr, so i make this
			topPanelNormal.Visible = !Info.IsKbLevel;
			topPanel = topPanelNormal;

			Root["TxtLevel"].Text = levelTitle;

			turnToBonusFx = Root["TurnCountArrow"];
			// The arrow is removed from the tree but kept in turnToBonusFx, so it does not show in
			// the default layout.
			turnToBonusFx.Unlink();

			resourceRoot = Root["Resources"];
			resourceIcon = resourceRoot["ResIcon"];
			resourceAmountAni = resourceRoot["ResAmountAni"];
			resourceAmountText = resourceAmountAni["ResAmount"];

			// SetupBoard creates the board; only after that can the container be cleared, sized to
			// the default grid and given the new board.
			SetupBoard();
			boardContainer = Root["BoardContainer"] as Frame;
			// Container size in pixels is the default cell count times the default cell size,
			// independent of the level's actual dimensions.
			boardContainer.Size = new Vector2(LogicBoard.DefaultWidth, LogicBoard.DefaultHeight) * LogicBoard.DefaultCellSize;
			boardContainer.Nodes.Clear();
			board.Attach(boardContainer);
			board.AttachMechanicsContainer(Root);
			// RaiseMonitorChanged runs at the start of every turn. This subscription is made once
			// per controller, not once per board.
			board.OnBeginTurn += RaiseMonitorChanged;

			SetupControls();
			Toolbox.LogCustomPlacement("level_started");
			UpdateLevelInfoIcon();

			HasSaltOnStart = extension.GetHasSaltOnStart();
			board.OnCellSelected += () => extension.OnCellSelected(Board);

			// Level completion reaches both the local handler (stored win/lose info, tutorials,
			// strategies) and the extension.
			LevelCompleted += OnLevelCompleted;
			LevelCompleted += extension.OnLevelCompleted;

			PowerUps.CountChanged += OnPowerUpCountChanged;
			// The CountChanged subscription is removed when the holder closes, so the handler
			// stops firing for a level that is no longer shown.
			extension.OnHolderClosed += () => PowerUps.CountChanged -= OnPowerUpCountChanged;

			endOfLimitsState = new EndOfLimitsDataContainer();

			// Starts LowMovesHighlightTask on Root's task list, so it runs for as long as Root
			// does.
			Root.Tasks.Add(LowMovesHighlightTask());

			Match3GlobalEnvironment.Instance.SubscribeOnOrientationChanged(OnOrientationChanged);

			extension.OnHolderClosing += OnClosing;
			extension.OnHolderClosed += OnClosed;
			extension.OnCtorStarting(this);

			// Each strategy supplied by the extension is built once via BuildForUsage and then
			// started with the board. The same list later receives resource, bonus, completion and
			// per-frame events.
			eventReactionStrategies = new List<IMatch3EventReactionStrategy>(extension.GetReactionStrategies().Select(strategy => strategy.BuildForUsage()));
			foreach (var currentStrategy in eventReactionStrategies)
			{
				currentStrategy.OnStart(board);
			}
		}
		
		/// <summary>
		/// Local LevelCompleted handler, also called directly by CompleteLevelAsLost and the abort
		/// path in Update. It records the outcome globally, finishes tutorials and notifies every
		/// strategy.
		/// </summary>
		private void OnLevelCompleted(object sender, LevelCompleteArgs e)
		{
			// IsPlayerGreedy means the player was one turn or hammer from winning but had not
			// invested. Attempt counts this play, so it adds one to the extension's count of
			// earlier attempts.
			var loseInfo = new LevelAttempt
			{
				IsPunishedForGreediness = director.LiverScenario == LiverScenario.ML,
				IsPlayerGreedy = e.IsOneTurnOrHammerLeftToWin && !e.IsInvested,
				Attempt = extension.GetLevelAttemptsCountBeforeThisLevelComplete(Context) + 1
			};
			// A win clears the stored lose info and a loss clears the stored win info. If neither
			// flag is set, both storages keep their previous values.
			if (e.IsWon)
			{
				Match3GlobalEnvironment.Instance.LastLevelWinInfoStorage = loseInfo;
				Match3GlobalEnvironment.Instance.LastLevelLoseInfoStorage = null;
			}
			if (e.IsLose)
			{
				Match3GlobalEnvironment.Instance.LastLevelWinInfoStorage = null;
				Match3GlobalEnvironment.Instance.LastLevelLoseInfoStorage = loseInfo;
			}
			inGameTutorial.FinishLevelTutorials();

			foreach (var currentStrategy in eventReactionStrategies)
			{
				currentStrategy.OnLevelCompleted(sender, e);
			}
		}
		
		/// <summary>
		/// Handles PowerUps.CountChanged for every power-up type alike; the type argument is not
		/// used.
		/// </summary>
		private void OnPowerUpCountChanged(PowerUpType powerUpType)
		{
			hammerCache.Item1 = -1;
		}
		
		/// <summary>
		/// Builds a board for Info, the current entry of the level info list, and configures it. It
		/// runs again for every board of a multi-board level, so all subscriptions made here attach
		/// to the new board instance.
		/// </summary>
		private void SetupBoard()
		{
			// The configuration callback applies test mode, the blocker-bomb shake, allowed items,
			// trash and fill settings, the board monitor and the helper before the board is
			// returned.
			board = Match3GlobalEnvironment.Instance.BoardProvider.GetBoard<PlayBoard>(Info, extension.GetBoardVersion(), b =>
			{
				if (isTestMode)
					b.EnableTestMode();

				b.AfterBlockerBombBlast += () =>
				{
					// Sets the target for the screen shake that Update ramps toward at 35 units
					// per second and then lets decay.
					targetShakeAmplitude = 10.0f;
				};

				// The level's trash period is used unchanged only when blocker bombs remain or
				// will still spawn; otherwise it goes through AdjustTrashPeriod.
				var blockerBombSurvives = b.SpawnMoreBlockerBomb > 0 || b.HaveBlockerBombs();

				b.SetAllowedItems(Info.items);
				b.TrashPeriod = blockerBombSurvives ? Info.trashPeriod : AdjustTrashPeriod(Info.trashPeriod);
				b.FillControl = Info.fillControl;
				b.BoardMonitor = extension.CreateBoardMonitor();
				ApplyHelper(b);
			}, true);

			extension.OnBoardCreated(board);

			// A null booster list becomes an empty one. SetupBoosters removes entries from this
			// list as they are placed.
			initialBoosters = extension.GetInitialBoosters() ?? new List<BoostersSpawnDescription>();
			board.MysteryBagPeriod = Info.mysteryBagPeriod;
			board.MysteryBagSpawns = Info.mysteryBagSpawns;
			board.SpawnMoreStones = Info.stones;
			board.StonesBoardLimit = Info.stonesBoardLimit;
			board.StoneSpawnInterval = Info.stoneInterval;
			board.SpawnMoreBlockerBomb = Info.blockerBombs;
			board.BlockerBombSpawnInterval = Info.blockerBombInterval;
			board.BlockerBombCapacity = Info.blockerBombCapacity;
			board.ScoreMultiplier = Info.scoreMultiplier;
			if (!extension.IsScoremeterEnabled())
			{
				board.IsScoreVisible = false;
			}

			// The cornerstone texture is swapped only when the level names one and the board has
			// at least one cornerstone. The extension supplies a prefix that is combined with the
			// level's name.
			if (!string.IsNullOrEmpty(Info.Cornerstone) && board.NumCornerstones(false) > 0)
			{
				string cornerstoneTexturePath = extension.GetCornerstonePrefix(Context) + Info.Cornerstone;
				board.ReplaceCornerstoneTexture(cornerstoneTexturePath);
				extension.OnReplaceCornerstoneTexture(board, Context);
			}

			foreach (HiddenObject ho in board.HiddenObjects)
				ho.RefreshIcon(board);

			// Gives the board delegates for goal queries, so that board logic can ask about goals
			// that are owned here.
			board.IsGoalNotAchieved = IsGoalNotAchieved;
			board.ContainsGoal = ContainsGoal;
			board.IsSkipCompliments = extension.IsSkipCompliments();
			board.IsBoardDrawingDisabled = extension.IsBoardDrawingDisabled();
			board.RequestGoalTypes += OnBoardRequestedGoalTypes;
			board.RequestGoalCountLeft += OnBoardRequestedGoalCountLeft;
			CalculateStonesWayToDropMap();
		}
		
		/// <summary>
		/// Speed multiplier for every flying collect animation. It is 1 unless the extension
		/// returns a custom factor for the context.
		/// </summary>
		private float FlyingAnimationSpeedFactor => extension.GetCustomFlyingAnimationSpeedFactor(Context) ?? 1f;

		/// <summary>
		/// Rebuilds all per-board UI bindings, callbacks, goals, the Director and the power-up
		/// controller. It is called from the constructor and again by LevelTransitionTask after
		/// every board swap.
		/// </summary>
		private void SetupControls()
		{
			goalsAndLimits = topPanel["GoalsAndLimits"];
			limitsText = goalsAndLimits["LimitsText"];

			foreach (var shuffleText in Root.DescendantsOf<SimpleText>("ShuffleText"))
				shuffleText.OverflowMode = TextOverflowMode.Minify;

			// A positive time limit switches the level to timed mode; hasTimeLimit stays false
			// when the limit is zero or negative.
			if (Info.timeLimit > 0)
			{
				timeLimit = Info.timeLimit;
				visibleTimeLimit = timeLimit;
				hasTimeLimit = true;
			}

			Console.WriteLine("Previous attempts: {0}", previousAttempts);

			// A new tutorial is created for the new board. Its slow-motion requests change
			// animation speed through SetAnimationSpeed.
			inGameTutorial = new Match3.Game.Tutorial.InGameTutorial<Match3Context, BoostersContext, PowerUpsContext>(Root, board, this);
			inGameTutorial.SlowMotionChanged += SetAnimationSpeed;
			inGameTutorialBase = inGameTutorial;
			losingBecauseOfTimeBombs = false;

			LevelPlaySummary = extension.CreateLevelPlaySummary(Info);
			ComboSummary = extension.CreateComboSummary();

			// Initial counts from the fresh board fix the targets of the hidden object, drop,
			// butter and egg goals.
			findHiddenObjectsGoal = board.NumHiddenObjects(false);
			deliverStoneGoal = board.NumCornerstones(false);
			fillWithButterGoal = board.NumCellsToFillWithButter(false);
			eggsGoal = board.NumGalantineEggs(false);

			// An override is a total for the whole level, so turns already spent on earlier boards
			// are subtracted. For example, an override of 30 with 12 turns made before gives 18
			// turns on this board.
			if (turnLimitOverride != -1)
				turnLimit = turnLimitOverride - turnsMadeOnPrevBoard;
			else
				turnLimit = Info.turnLimit;

			LevelPlaySummary.LevelTitle = levelTitle;
			// The stored tier is zero-based and shown one-based; when kbRound is set it replaces
			// the tier.
			LevelPlaySummary.LevelTier = Tier + 1;

			if (kbRound != null)
				LevelPlaySummary.LevelTier = kbRound.Value;

			LevelPlaySummary.Attempt = previousAttempts + 1;
			LevelPlaySummary.Difficulty = Info.difficulty;
			LevelPlaySummary.TotalMoves = turnLimit;

			flyingAnimsContainer = Root["FlyingAnimations"];
			// Prototypes are collected only the first time each Id is seen and are then removed
			// from the container. Afterwards the container holds only live animations, which
			// Update relies on when it counts flying Res1 nodes.
			if (flyingProtos == null)
				flyingProtos = new Dictionary<string, Node>();
			foreach (Node proto in flyingAnimsContainer.Nodes)
				if (!flyingProtos.ContainsKey(proto.Id))
					flyingProtos.Add(proto.Id, proto);
			flyingAnimsContainer.Nodes.Clear();

			board.OnPlayMatchSound += OnPlayMatchSound;

			// to withdraw hidden object
			board.CollectedHiddenObject = ho =>
			{
				var clone = flyingProtos["FlyingTablecloth"].Clone<Widget>();
				clone.Id = GoalType.HiddenObject.ToString();
				clone.Visible = false;
				flyingAnimsContainer.AddNode(clone);

				extension.OnHiddenObjectCollected(ho);

				Root.Tasks.Add(AnimateHiddenObjectFlyTask(ho, clone));
				dontChangeLongboardAreaTimer = DelayLongboardOnCollect;
			};

			// Returns a fresh clone of the marble container prototype that is already attached to
			// the flying container, or null when no such prototype exists.
			board.CreateContainerForFlyingMarble = () =>
			{
				Widget result = null;
				if (flyingProtos.TryGetValue("FlyingMarbleContainer", out var marbleContainerPrototype))
				{
					result = marbleContainerPrototype.Clone<Widget>();
					flyingAnimsContainer.AddNode(result);
				}
				return result;
			};
			// Returns true only when a fly-to-goal animation was scheduled. When it returns false
			// the marble is either not tracked or counted at once.
			board.CollectedResource = (item, spawnsBonusAt, silent, damageReason) =>
			{
				// Finds the goal matching the item's kind; null when the level has no such goal.
				var goal = Goals.FirstOrDefault(g => g.Type == BoardGoal.GetGoalType(item.kind));

				extension.OnItemKindCollected(new ItemKindCollectedEventArg(item.kind, ItemKindCollectedEventArg.CollectingActionType.Died, item.cell.Coordinate));
				foreach (var currentStrategy in eventReactionStrategies)
				{
					currentStrategy.OnBoardResourceCollected(item, damageReason, UpdateCollectedResource);
				}

				// Stops early when a non-resource item has no goal, or when a resource marble has
				// no visible target (its goal view or, without a goal, the resource icon).
				if (goal == null && item.kind != ItemKind.ItemMarble1 || item.kind == ItemKind.ItemMarble1 && !(goal?.View ?? resourceIcon).GloballyVisible)
				{
					return false;
				}

				var goalType = BoardGoal.GetGoalType(item.kind);
				if (GoalTypeGroups.Resources.Contains(goalType))
				{
					// Resource goals also increment the board monitor's per-type counter, starting
					// from zero when the type is missing.
					board.BoardMonitor?.Change(editor =>
					{
						editor.ResourceCount[goalType] = 1 + editor.ResourceCount.GetValueOrDefault(goalType);
					});
				}

				return UpdateCollectedResource(0);

				// Passed to strategies as well, so a strategy can launch additional flights. Each
				// increment of counter delays that flight's start by a further 0.05 seconds and
				// hides it until then.
				bool UpdateCollectedResource(int counter)
				{
					board.GetItemTextureAndSize(item, out var texture, out var textureSize, Match3.Game.Board.MarbleTextureType.OnlyItem);

					Widget anim = null;

					Match3GlobalEnvironment.GameConfiguration gameConfig = Match3GlobalEnvironment.Instance.Config;
					// Config can suppress flights toward completed or uncompleted goals
					// separately. When goal is null, both goal checks are false, so only silent
					// disables the flight.
					bool noAnimation = silent
						|| (goal?.IsCompleted ?? false) && !gameConfig.IsMarbleFlyToCompletedGoal
						|| goal?.IsCompleted == false && !gameConfig.IsMarbleFlyToNonCompletedGoal;
					// Without an animation the marble is counted and released at once, and false
					// tells the caller that nothing flies.
					if (noAnimation || Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode || !(goal?.View ?? resourceIcon).GloballyVisible)
					{
						ProceedRemovedResourceItem();
						return false;
					}

					if (item.IsMarble)
					{
						// Marble prototypes are looked up by a key built from the kind's integer
						// value. When there is no matching prototype, the default flying marble is
						// used.
						var key = $"FlyingMarble{(int) item.kind + 1 - 1}";
						if (flyingProtos.TryGetValue(key, out var cloneSource))
							anim = cloneSource.Clone<Widget>();
					}
					if (anim == null)
						anim = flyingProtos["FlyingMarbleDefault"].Clone<Widget>();
					anim.Layer = Match3GlobalEnvironment.Instance.FlyingMarbleLayer;
					// The Id is the goal type, or Res1 when there is no goal. Update counts nodes
					// whose Id is Res1 to hold back the resource counter until each flight lands.
					anim.Id = goal != null ? goal.Type.ToString() : GoalType.Res1.ToString();
					// A marble that already has a flying container pushes its animation there, so
					// ProceedRemovedResourceItem can dispose the container once it is empty.
					if (item.IsMarble && item.marbleFlyingContainer != null)
					{
						item.marbleFlyingContainer.PushNode(anim);
					}
					else
					{
						flyingAnimsContainer.PushNode(anim);
					}

					var flyPivot = item.Position;
					// When the match spawns a bonus, the flight starts from that bonus cell's
					// centre rather than from the item's own position.
					if (spawnsBonusAt.HasValue)
						flyPivot = board.CellCenter(spawnsBonusAt.Value);

					Vector2 goalColliderSize = PrepareFlyingSpline(anim, flyPivot, goal != null ? goal.View : resourceIcon);

					var marble = anim["Marble"];
					marble.Texture = texture;
					marble.Size = textureSize * goalColliderSize;

					//No-linking Marble-item support  
					texture = board.GetMarbleTexture(item.kind, Match3.Game.Board.MarbleTextureType.BigShadowForFlying);
					if (texture != null)
					{
						var shadow = anim["MarbleShadow"];
						shadow.Texture = texture;
						shadow.Size = (Vector2)texture.ImageSize * goalColliderSize;
						shadow.Layer = Match3GlobalEnvironment.Instance.FlyingMarbleShadowLayer;
					}
					else
					{
						anim["Shadow"].Visible = false;
					}

					// Flights from the left side play faster. With the item at the board centre,
					// scaleX = 0.5, factor = 0.8 and speed = 1.25 times the flying factor; at the
					// far left the factor is 0.6 and the speed about 1.67.
					float attractionRadius = LogicBoard.DefaultWidth * LogicBoard.CellSize.X;
					float normalDistanceToCenter = item.Position.X - board.Center.X;
					float scaleX = Mathf.Clamp(normalDistanceToCenter / attractionRadius + 0.5f, 0, 1);
					float animationSpeedFactor = 0.6f + scaleX * 0.4f;

					// Bonus-spawning flights start after the item's own delay with no counter
					// stagger. Other flights add counter times 0.05 seconds and stay hidden when
					// delayed.
					if (spawnsBonusAt.HasValue)
					{
						anim.Visible = false;
						flyingAnimsContainer.Tasks.Add(Task.Delay(item.marlbeFlyingToGoalDelay, () =>
						{
							anim.Visible = true;
							anim.RunAnimation("Start");
							anim.AnimationStopped += ProceedRemovedResourceItem;
						}));
					}
					else
					{
						if (counter > 0)
							anim.Visible = false;
						flyingAnimsContainer.Tasks.Add(Task.Delay(item.marlbeFlyingToGoalDelay + counter * 0.05f, () =>
						{
							anim.Visible = true;
							anim.RunAnimation("Start");
							anim.AnimationStopped += ProceedRemovedResourceItem;
						}));
					}

					anim.AnimationSpeed = 1f / animationSpeedFactor * FlyingAnimationSpeedFactor;
					// Longboard area changes are blocked for a delay scaled by this animation's
					// speed, so the area does not scroll while the item flies.
					dontChangeLongboardAreaTimer = DelayLongboardOnCollect * anim.AnimationSpeed;

					// The rotation factor tracks the speed factor and is negated unless the
					// spline's end lies to the left of its start, so the marbles roll in the
					// direction of travel.
					var rotationFactor = animationSpeedFactor * 1.1f;
					var spline = anim.TryFind<Spline>("Spline");
					if (spline != null)
					{
						var start = spline.Find<SplinePoint>("Start").Position;
						var end = spline.Find<SplinePoint>("End").Position;
						bool isRight = end.X < start.X;
						if (!isRight)
							rotationFactor *= -1;
					}
					SlowDownMarblesGroupInFlight(anim.TryFind<Widget>("MarbleGroup"));
					SlowDownMarblesGroupInFlight(anim.TryFind<Widget>("ShadowMarbleGroup"));

					return true;

					// Counts the marble by kind (index = kind - 1, ignored when outside
					// matchedMarbles), disposes the animation and removes the marble's flying
					// container once nothing else is left in it.
					void ProceedRemovedResourceItem()
					{
						int index = (int)item.kind - 1;
						if (index >= 0 && index < matchedMarbles.Length)
						{
							matchedMarbles[index]++;
						}
						anim?.UnlinkAndDispose();
						if (item.IsMarble && item.marbleFlyingContainer != null && item.marbleFlyingContainer.Nodes.Count == 0)
						{
							item.marbleFlyingContainer.UnlinkAndDispose();
						}
					}

					// Scales the final rotation key of the group's "Rotation" animator by
					// rotationFactor. Groups that are missing, have no animator or have fewer than
					// two keys are left unchanged.
					void SlowDownMarblesGroupInFlight(Widget marbleGroup)
					{
						if (marbleGroup == null || !marbleGroup.Animators.TryFind<float>("Rotation", out var marblesRotation)) 
							return;

						if (marblesRotation.Keys.Count < 2) 
							return;

						var last = marblesRotation.Keys.Last().Value;
						marblesRotation.Keys.Last().Value = last * rotationFactor;
						marblesRotation.ResetCache();
					}
				}
			};
			// Soup drops are collectable only while a soup exists and accepts them; with no soup
			// the answer is false.
			board.CanCollectSoupDrop = () => soup?.IsAcceptingDrops() ?? false;
			board.CollectedSoupDrop = (pos, itemWidget) => soup?.Drop(boardContainer, pos, itemWidget);
			// Drop flights are skipped in frame-skip mode, and so is everything when there is no
			// Drop goal view. In those cases the capsule is not disposed and the extension is not
			// notified.
			board.CornerstoneDropped = item =>
			{
				if (!Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
				{
					var corner = Goals.FirstOrDefault(g => g.Type == GoalType.Drop)?.View;
					if (corner == null)
						return;

					board.GetItemTextureAndSize(item, out var texture, out var textureSize, Match3.Game.Board.MarbleTextureType.OnlyItem);

					var anim = flyingProtos["FlyingCornerStone"].Clone<Widget>();
					anim.Id = GoalType.Drop.ToString();
					flyingAnimsContainer.AddNode(anim);

					PrepareFlyingSpline(anim, item.Position, corner);
					item.DropCapsule?.UnlinkAndDispose();
					item.DropCapsule = null;
					// A random speed between 0.8 and 1.2, times the flying factor, keeps several
					// stones from moving in lockstep.
					anim.AnimationSpeed = Mathf.RandomFloat(0.8f, 1.2f) * FlyingAnimationSpeedFactor;
					dontChangeLongboardAreaTimer = DelayLongboardOnCollect * anim.AnimationSpeed;
					anim.Visible = true;
					anim.RunAnimation("Start");
					anim.AnimationStopped += anim.UnlinkAndDispose;
					extension.OnCornerStoneDropped(item);
				}
			};
			// Returns the egg's flying widget so the board can use it, or null in frame-skip mode
			// or when there is no Eggs goal view.
			board.EggCollected = (pos) =>
			{
				if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
					return null;
				var corner = Goals.FirstOrDefault(g => g.Type == GoalType.Eggs)?.View;
				if (corner == null)
					return null;

				var anim = flyingProtos["FlyingEgg"].Clone<Widget>();
				anim.Id = GoalType.Eggs.ToString();
				flyingAnimsContainer.AddNode(anim);
				anim.RunAnimation("Start");
				PrepareFlyingSpline(anim, pos, corner);
				// The widget disposes itself when its default animation stops.
				anim.DefaultAnimation.ScheduleAssuredStopped(anim.UnlinkAndDispose, true);
				anim.AnimationSpeed = Mathf.RandomFloat(0.8f, 1.2f) * FlyingAnimationSpeedFactor;
				dontChangeLongboardAreaTimer = DelayLongboardOnCollect * anim.AnimationSpeed;
				return anim;
			};

			// Spawns Info.tornados tornados, one per iteration; zero or a negative value spawns
			// none.
			for (int i = 0; i < Info.tornados; i++)
				board.SpawnTornado();

			if (hasTimeLimit)
				board.OnTimeBonus = pos => throw new Lime.Exception("time bonuses are not implemented in this game");

			// The extension always hears about spawned bonuses. Statistics skip them after the
			// summary has been collected or on test turns, and lightning bonuses return before the
			// switch.
			board.OnBonusSpawned += item =>
			{
				extension.OnItemKindCollected(new ItemKindCollectedEventArg(item.kind, ItemKindCollectedEventArg.CollectingActionType.Spawned, item.cell?.Coordinate ?? IntVector2.Zero));

				if (levelPlaySummaryCollected)
					return;

				if (Match3GlobalEnvironment.Instance.IsTestTurnMade)
					return;

				LevelPlaySummary.TotalSeenBonuses++;

				if (item.kind == ItemKind.ItemFlashBombKind)
				{
					LevelPlaySummary.EarnedLightningBonuses++;
					return;
				}

				switch (item.kind)
				{
					case ItemKind.HorizontalBomb:
						LevelPlaySummary.EarnedLinearBonuses++;
						LevelPlaySummary.EarnedHorizontalLines++;
						break;
					case ItemKind.VerticalBomb:
						LevelPlaySummary.EarnedLinearBonuses++;
						LevelPlaySummary.EarnedVerticalLines++;
						break;
					case ItemKind.AreaBomb:
						LevelPlaySummary.EarnedBomb3x3Bonuses++;
						break;
					case ItemKind.Kite:
						LevelPlaySummary.EarnedKites++;
						break;
				}
			};
			board.ItemSwapping += Board_ItemSwapping;

			// Per-kind totals and strategies are updated before the early returns, so they also
			// count fires that LevelPlaySummary ignores.
			board.OnFireBonus = (item, damageReason) =>
			{
				extension.OnItemKindCollected(new ItemKindCollectedEventArg(item.kind, ItemKindCollectedEventArg.CollectingActionType.Died, item.cell?.Coordinate ?? IntVector2.Zero));

				int counter = GetCollectedItemTotalCount(item.kind);
				SetCollectedItemTotalCount(item.kind, counter + 1);
				allBonus.SetBonus(item.kind);

				foreach (var currentStrategy in eventReactionStrategies)
				{
					currentStrategy.OnBoardBonusFired(item, damageReason);
				}

				if (levelPlaySummaryCollected)
					return;

				if (Match3GlobalEnvironment.Instance.IsTestTurnMade)
					return;

				LevelPlaySummary.UsedBonusOnMarble++;
				switch (item.kind)
				{
					case ItemKind.AreaBomb:
						LevelPlaySummary.UsedBombBonuses++;
						break;
					case ItemKind.HorizontalBomb:
					case ItemKind.VerticalBomb:
						LevelPlaySummary.UsedLineBonuses++;
						break;
					case ItemKind.Kite:
						LevelPlaySummary.UsedKiteBonuses++;
						break;
					case ItemKind.ItemFlashBombKind:
						LevelPlaySummary.UsedLightningBonuses++;
						break;
				}
			};
			// Bonuses set off by a lightning flash update totals and strategies but not the
			// LevelPlaySummary usage counters.
			board.OnFireBonusFromFlash += item =>
			{
				extension.OnItemKindCollected(new ItemKindCollectedEventArg(item.kind, ItemKindCollectedEventArg.CollectingActionType.Died, item.cell?.Coordinate ?? IntVector2.Zero));

				int counter = GetCollectedItemTotalCount(item.kind);
				SetCollectedItemTotalCount(item.kind, counter + 1);
				allBonus.SetBonus(item.kind);

				var damageReason = DamageReason.FromFlash(item.kind);

				foreach (var currentStrategy in eventReactionStrategies)
				{
					currentStrategy.OnBoardBonusFired(item, damageReason);
				}
			};
			// Both combo items are counted. Strategies receive only the first item, with a damage
			// reason made from the swipe direction (second cell minus first).
			board.OnFireBonusCombo += (firstItem, secondItem) =>
			{
				extension.OnItemKindCollected(new ItemKindCollectedEventArg(firstItem.kind, ItemKindCollectedEventArg.CollectingActionType.Died, firstItem.cell?.Coordinate ?? IntVector2.Zero),
					new ItemKindCollectedEventArg(secondItem.kind, ItemKindCollectedEventArg.CollectingActionType.Died, secondItem.cell?.Coordinate ?? IntVector2.Zero));

				int counterFirstItem = GetCollectedItemTotalCount(firstItem.kind);
				SetCollectedItemTotalCount(firstItem.kind, counterFirstItem + 1);
				allBonus.SetBonus(firstItem.kind);

				int counterSecondItem = GetCollectedItemTotalCount(secondItem.kind);
				SetCollectedItemTotalCount(secondItem.kind, counterSecondItem + 1);
				allBonus.SetBonus(secondItem.kind);

				LevelPlaySummary.IncComboBonusTracker((firstItem.kind, secondItem.kind));

				var damageReason = DamageReason.FromBonusSwipe(secondItem.cell.Coordinate - firstItem.cell.Coordinate);

				foreach (var currentStrategy in eventReactionStrategies)
				{
					currentStrategy.OnBoardBonusFired(firstItem, damageReason);
				}
			};

			// Keeps the most recent hint, so a swap matching it can be counted as a used hint.
			board.OnHintEmerged += foundMove =>
			{
				lastHintOffer = foundMove;
				LevelPlaySummary.EmergedHintsCount++;
			};

			// A hint counts as used when the swapped pair matches its two cells in either order.
			// The hint is then cleared so that it is counted only once.
			board.ItemSwapping += (s, args) =>
			{
				if (lastHintOffer == default(FoundMove))
					return;

				var hintLeftTop = board.GetCellSafe(lastHintOffer.LeftTop)?.Coordinate;
				var hintRightBottom = board.GetCellSafe(lastHintOffer.RightBottom)?.Coordinate;

				if (hintLeftTop.HasValue && hintRightBottom.HasValue && (
				        hintLeftTop == args.Item1.cell?.Coordinate && hintRightBottom == args.Item2.cell?.Coordinate ||
				        hintRightBottom == args.Item1.cell?.Coordinate && hintLeftTop == args.Item2.cell?.Coordinate))
				{
					lastHintOffer = default(FoundMove);
					LevelPlaySummary.UsedHintsCount++;
				}
			};

			// Schedules a board-wide effect after the delay. It is skipped when another
			// placeholder animation is running, unless force is set.
			board.OnFireBoardAnimation += (effectId, delay, force) => boardPlaceholder.Tasks.ScheduleIfNeed(delay, () =>
			{
				if (force || !boardPlaceholder.DefaultAnimation.IsRunning)
					boardPlaceholder.RunAnimation(effectId);
			}, null);

			// Turn statistics stop once the summary is collected or during test turns. Resetting
			// isTutorialChecked makes Update look for tutorials again.
			board.OnBeginTurn += () =>
			{
				extension.OnTurnMade();

				if (levelPlaySummaryCollected)
					return;

				if (Match3GlobalEnvironment.Instance.IsTestTurnMade)
					return;

				LevelPlaySummary.TurnsUsed++;
				directorChartImage.RegisterTurn(LevelPlaySummary.TurnsUsed);
				isTutorialChecked = false;
			};

			// Each ended turn also re-arms the tutorial check and drops any hint offer.
			board.OnEndTurn += () =>
			{
				isTutorialChecked = false;
				lastHintOffer = default(FoundMove);
			};

			// Shared between OnAllMovesFound and WaitReshuffle: null means no new result, true
			// means moves exist, false means a reshuffle may be needed.
			bool? movesSearchResult = null;
			board.OnAllMovesFound += hasMoves =>
			{
				LastTimeFoundMovesCount = board.movesFinder.FoundMoves.Count;

				movesSearchResult = hasMoves;

				// Only the first search, before any turn is used, records the number of matches
				// available at the start.
				if (LevelPlaySummary.TurnsUsed == 0)
					LevelPlaySummary.AvailableMatchesAtStart = LastTimeFoundMovesCount;
			};

			Root.Tasks.Add(WaitReshuffle());

			// Waits for a search that found no moves, checks that the board still needs a shuffle,
			// waits until the board is static and then shuffles. The shuffle plays after the
			// "NoMovesAnimation" or, in frame-skip mode, one frame later.
			IEnumerator<object> WaitReshuffle()
			{
				// If shuffling fails and no moves exist even then, isStuck is set, and Update
				// treats that as losing.
				void RunShuffle()
				{
					board.Locked = false;
					if (!Match3GlobalEnvironment.Instance.IsTestTurnMade)
						numShuffles++;

					if (!board.Shuffle(false) && !board.HasMoves(true))
						isStuck = true;

					state = State.Idle;
				}

				while (true)
				{
					if (movesSearchResult == null)
					{
						yield return null;
						continue;
					}

					if (movesSearchResult == true)
					{
						movesSearchResult = null;
						continue;
					}

					movesSearchResult = null;
					// No shuffle is needed when the board is squeezed, all goals are reached, or
					// the current longboard area's goals are done.
					if (board.IsSqueezed || IsAllGoalsReached())
						continue;

					if (board.IsLongboard && GetAreAllLongboardLocalGoalsComplete())
						continue;

					while (!IsStatic())
						yield return null;

					// Test turns skip shuffling unless spawn testing is on. A search result that
					// arrives while a shuffle is pending is dropped.
					if (Match3GlobalEnvironment.Instance.IsTestTurnMade && !Match3GlobalEnvironment.Instance.IsTestingSpawnModeEnabled || state == State.Reshuffling)
						continue;

					if (!Match3GlobalEnvironment.Instance.IsTestTurnMade) LevelPlaySummary.ShufflesCount++;
					state = State.Reshuffling;
					board.Locked = true;

					if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
					{
						yield return null;
						RunShuffle();
					}
					else
					{
						var anim = Root["NoMovesAnimation"];
						anim.RunAnimation("Start");
						anim.DefaultAnimation.ScheduleAssuredStopped(RunShuffle, true);
					}
				}
			}

			// Reports whether an item kind is a goal: marbles match their own goal type, any trash
			// kind matches the Trash goal, and everything else is false.
			board.HaveItemGoalCallback = kind =>
			{
				if (kind.IsMarble())
					return Goals.Exists(g => g.Type == BoardGoal.GetGoalType(kind));
				if (kind.IsTrash())
					return Goals.Exists(g => g.Type == GoalType.Trash);
				return false;
			};
			board.OnEraseComboHighlight = () =>
			{
				activeExtraComboHighlight?.RunAnimation("Hide");
				activeExtraComboHighlight = null;
			};

			// Goals from the previous board are reset and removed before this board's goals are
			// built.
			foreach (var goal in Goals)
				goal.Reset();
			Goals.Clear();

			// The score goal is built whenever the level sets a score target. scoremeter is
			// created further down.
			if (Info.scoreGoal > 0)
			{
				bool flyAnimationStopped = false;
				// Count left is the missing score divided by 10 in integer arithmetic. A goal of
				// 5000 with 3250 scored gives 175.
				scoreGoal = new BoardGoal(GoalType.Score, Info.scoreGoal, () => board.Score, () => (Info.scoreGoal - board.Score)/10)
				{
					GoalTextProvider = () => "1",
					GoalAnimationCompletePredicate = () => flyAnimationStopped
				};
				// On completion an arrow is cloned from the scoremeter's goal icon and flown to
				// the Score goal icon. The goal's animation-complete predicate becomes true when
				// the flight stops.
				scoreGoal.Completed += (_, __) =>
				{
					var anim = flyingProtos["FlyingScoreGoal"].Clone<Widget>();
					anim.Id = GoalType.Score.ToString();

					var destination = scoremeter?.ScoreGoalWidget;
					// Without a scoremeter widget there is no flight, so the goal is marked as
					// animated at once.
					if (destination == null)
					{
						flyAnimationStopped = true;
						return;
					}

					var destinationIcon = destination["Icon"];
					var source = destinationIcon["Arrow"];

					var marble = anim["MarbleGroup/Marble"];
					source.Visible = false;
					marble.Texture = source.Texture;
					marble.Size = source.Size;
					marble.Scale = source.Scale;
					marble.Pivot = source.Pivot;

					// During bot testing a detached widget is used as the target in place of the
					// goal icon.
					var target = Match3GlobalEnvironment.Instance.IsTestingBotRunning ? new Widget() : Goals.First(g => g.Type == GoalType.Score).View["GoalIco"];
					flyingAnimsContainer.AddNode(anim);
					anim.RunAnimation("Start");
					var anchor = source.Position;
					PrepareFlyingSpline(anim, anchor, target, destinationIcon);

					anim.AnimationStopped += () =>
					{
						flyAnimationStopped = true;
						anim.UnlinkAndDispose();
					};
				};
				Goals.Add(scoreGoal);
			}

			if (findHiddenObjectsGoal > 0)
			{
				var goal = new BoardGoal(GoalType.HiddenObject, findHiddenObjectsGoal, GetFoundHiddenObjects, GetHiddenObjectHitPoints);
				Goals.Add(goal);
			}

			// Butter and Drop goals are always added. When their target is zero they are removed
			// again by the completed-goal filter below.
			var deliverGoal = new BoardGoal(GoalType.Butter, fillWithButterGoal, GetTilesFilledWithButter, () => fillWithButterGoal - GetTilesFilledWithButter());
			Goals.Add(deliverGoal);

			var stonesGoal = new BoardGoal(GoalType.Drop, deliverStoneGoal, GetDeliveredStones, GetStonesTotalPathLength);
			Goals.Add(stonesGoal);

			var matchAroundHits = new Dictionary<string, int>();
			board.NumMatchAroundsHits(false, matchAroundHits);
			foreach (var (matchAroundId, hitCount) in matchAroundHits)
			{
				// Each BoardGoal takes a type, a target, a function for the amount done and one
				// for the amount left. The done function here is the initial hit count minus the
				// targets remaining.
				var boardGoal = new BoardGoal(GoalType.MatchAround, hitCount, () => hitCount - GetMatchAroundsCount(), GetMatchAroundsCount);
				if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(matchAroundId, out var mechanicType))
				{
					// A SuspendedCount is set only when the mechanic type is available; the later
					// loop leaves MatchAround and HoodedQuadSlices goals as they are.
					boardGoal.SuspendedCount = () => GetSuspendedCount(boardGoal);
				}
				Goals.Add(boardGoal);
			}

			var hoodedQuadSlicesTotalHits = new Dictionary<string, int>();
			board.NumHoodedQuadSlicesHits(false, hoodedQuadSlicesTotalHits);
			foreach (var (id, hitCount) in hoodedQuadSlicesTotalHits)
			{
				var boardGoal = new BoardGoal(GoalType.HoodedQuadSlices, hitCount, () => hitCount - GetHoodedQuadSlicesCount(), GetHoodedQuadSlicesCount);
				if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(id, out var mechanicType))
				{
					boardGoal.SuspendedCount = () => GetSuspendedCount(boardGoal);
				}
				Goals.Add(boardGoal);
			}

			var colorQuadTotalHits = new Dictionary<string, int>();
			board.NumColorQuadSlicesHits(false, colorQuadTotalHits);
			foreach (var (id, hitCount) in colorQuadTotalHits)
			{
				var boardGoal = new BoardGoal(GoalType.ColorQuadSlices, hitCount, () => hitCount - GetColorQuadSlicesCount(), GetColorQuadSlicesCount);
				if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(id, out var mechanicType))
				{
					boardGoal.SuspendedCount = () => GetSuspendedCount(boardGoal);
				}
				Goals.Add(boardGoal);
			}

			//Crawler
			var initialCrawlerCount = GetCrawlersCount();
			// Counts captured at this point are the baseline: done = initial minus current, left =
			// current.
			Goals.Add(new BoardGoal(GoalType.Crawler, initialCrawlerCount, () => initialCrawlerCount - GetCrawlersCount(), GetCrawlersCount));

			//Pad
			var initialPadsCount = GetPadsCount();
			Goals.Add(new BoardGoal(GoalType.Pad, initialPadsCount, () => initialPadsCount - GetPadsCount(), GetPadsCount));

			//PadPack
			var initialPadPacksCount = GetPadPacksCount();
			// The PadPack target comes from level data, while progress is measured against the
			// pack count found on the board at this point.
			Goals.Add(new BoardGoal(
				GoalType.PadPack,
				Info.PadPackGoal,
				() => initialPadPacksCount - GetPadPacksCount(),
				GetPadPacksCount));

			//Walker
			var initialWalkerCount = GetWalkersCount();
			Goals.Add(new BoardGoal(GoalType.Walker, initialWalkerCount, () => initialWalkerCount - GetWalkersCount(), GetWalkersCount));

			// setting resources goal
			Goals.Add(new BoardGoal(GoalType.Res1, Info.resource1Goal, () => GetResourceScore(ResourceType.Resource1), () => Info.resource1Goal - GetResourceScore(ResourceType.Resource1)));
			Goals.Add(new BoardGoal(GoalType.Res2, Info.resource2Goal, () => GetResourceScore(ResourceType.Resource2), () => Info.resource2Goal - GetResourceScore(ResourceType.Resource2)));
			Goals.Add(new BoardGoal(GoalType.Res3, Info.resource3Goal, () => GetResourceScore(ResourceType.Resource3), () => Info.resource3Goal - GetResourceScore(ResourceType.Resource3)));

			// Bonus goals
			Goals.Add(new BoardGoal(GoalType.BonusLine, Info.LineBonusGoal, () => board.ExplodedLineBombs, () => Info.LineBonusGoal - board.ExplodedLineBombs));
			Goals.Add(new BoardGoal(GoalType.BonusBomb, Info.BombBonusGoal, () => board.ExplodedAreaBombs, () => Info.BombBonusGoal - board.ExplodedAreaBombs));
			Goals.Add(new BoardGoal(GoalType.BonusKite, Info.KiteBonusGoal, () => board.ExplodedKites, () => Info.KiteBonusGoal - board.ExplodedKites));
			Goals.Add(new BoardGoal(GoalType.BonusLightning, Info.LightningBonusGoal, () => board.ExplodedLightningBombs, () => Info.LightningBonusGoal - board.ExplodedLightningBombs));
			Goals.Add(new BoardGoal(GoalType.AnyBonus, Info.AnyBonusGoal, () => board.ExplodedAllBonuses, () => Info.AnyBonusGoal - board.ExplodedAllBonuses));

			// Trash goals
			Goals.Add(new BoardGoal(GoalType.Trash, Info.TrashGoal, () => board.RemovedTrashCount, () => board.GetMechanicTargetsLeft<TrashExtra>(MechanicFactory.IsTrash)));
			Goals.Add(new BoardGoal(GoalType.TrashInnateLevelOne, Info.TrashInnateLevelOneGoal , () => board.RemovedTrashInnateLevelOneCount, () => board.GetMechanicTargetsLeft<TrashInnateLevelOneExtra>(MechanicFactory.IsTrashInnateLevelOne)));

			var trashInnateLevelTwoInitalCount = board.GetMechanicTargetsLeft<TrashInnateLevelTwoExtra>(MechanicFactory.IsTrashInnateLevelTwo);
			Goals.Add(new BoardGoal(GoalType.TrashInnateLevelTwo, Info.TrashInnateLevelTwoGoal , () => board.RemovedTrashInnateLevelTwoCount, () => board.GetMechanicTargetsLeft<TrashInnateLevelTwoExtra>(MechanicFactory.IsTrashInnateLevelTwo)));

			Goals.Add(new BoardGoal(GoalType.HardTrash, Info.HardTrashGoal , () => board.RemovedHardTrashCount, () => board.GetMechanicTargetsLeft<HardTrashExtra>(MechanicFactory.IsHardTrash)));
			Goals.Add(new BoardGoal(GoalType.MovingHardTrash, Info.MovingHardTrashGoal , () => board.RemovedMovingHardTrashCount, () => board.GetMechanicTargetsLeft<MovingHardTrashExtra>(MechanicFactory.IsMovingHardTrash)));
			var initialTrashPacksCount = board.NumTrashPacksHitPoints(false, false);
			// Progress is the drop in trash pack hit points. Starting from 12 points with 5
			// remaining gives 7 done.
			Goals.Add(new BoardGoal(GoalType.TrashPack, Info.TrashPackGoal, () => initialTrashPacksCount - board.NumTrashPacksHitPoints(false, false), () => board.NumTrashPacksHitPoints(false, false)));

			//Obstacle
			var initialObstaclesCount = GetObstaclesCount();
			Goals.Add(new BoardGoal(GoalType.Obstacle, Info.ObstacleGoal, () => initialObstaclesCount - GetObstaclesCount(), GetObstaclesCount));

			//HardBrick
			var hardBrickInitialCount = GetHardBrickCount();
			Goals.Add(new BoardGoal(GoalType.HardBrick, hardBrickInitialCount, () => hardBrickInitialCount - GetHardBrickCount(), GetHardBrickCount));

			//HardQuadSlices
			var hardQuadSlicesInitialCount = GetHardQuadSlicesCount();
			Goals.Add(new BoardGoal(GoalType.HardQuadSlices, hardQuadSlicesInitialCount, () => hardQuadSlicesInitialCount - GetHardQuadSlicesCount(), GetHardQuadSlicesCount));

			Goals.Add(new BoardGoal(GoalType.GravityCap, Info.GravityCapGoal, () => board.RemovedGravityCapCount, () => board.GetMechanicTargetsLeft<GravityCapExtra>(MechanicFactory.IsGravityCap)));

			var colorBrickInitialCount = GetColorBrickCount();
			Goals.Add(new BoardGoal(GoalType.ColorBrick, colorBrickInitialCount, () => colorBrickInitialCount - GetColorBrickCount(), GetColorBrickCount));

			var bubbleInitialCount = GetBubblesLeft();
			Goals.Add(new BoardGoal(GoalType.Bubble, bubbleInitialCount, () => bubbleInitialCount - GetBubblesLeft(), GetBubblesLeft));

			// The plague goal exists only when the level asks for it. Its count includes assured
			// pending spawns and stashed goals.
			if (Info.PlagueGoal)
			{
				var plagueDamagerInitialCount = GetPlagueLeft();
				Goals.Add(new BoardGoal(GoalType.Plague, plagueDamagerInitialCount, () => plagueDamagerInitialCount - GetPlagueLeft(), GetPlagueLeft));
			}

			Goals.Add(new BoardGoal(GoalType.InfinitySlices, Info.InfinitySlicesGoal, () => board.CollectedInfinitySlicesCount, () => Info.InfinitySlicesGoal - board.CollectedInfinitySlicesCount));

			var syncLinkedBrickInitialCount = GetSyncLinkedBrickCount();
			Goals.Add(new BoardGoal(GoalType.SyncLinkedBrick, syncLinkedBrickInitialCount, () => syncLinkedBrickInitialCount - GetSyncLinkedBrickCount(), GetSyncLinkedBrickCount));

			var coverFoldInitialCount = GetCoverFoldCount();
			Goals.Add(new BoardGoal(GoalType.CoverFold, Info.CoverFoldGoal, () => coverFoldInitialCount - GetCoverFoldCount(), GetCoverFoldCount));

			var marbleDamagerInitialCount = GetMarbleDamagerCount();
			Goals.Add(new BoardGoal(GoalType.MarbleDamager, Info.MarbleDamagerGoal, () => marbleDamagerInitialCount - GetMarbleDamagerCount(), GetMarbleDamagerCount));

			var surpriseBoxInitialCount = GetSurpriseBoxCount();
			Goals.Add(new BoardGoal(GoalType.SurpriseBox, surpriseBoxInitialCount, () => surpriseBoxInitialCount - GetSurpriseBoxCount(), GetSurpriseBoxCount));

			Goals.Add(new BoardGoal(GoalType.Waffle, Info.WaffleGoal, () => board.RemovedWafflesCount, GetWafflesHitPoints));
			Goals.Add(new BoardGoal(GoalType.Ice, Info.IceGoal, () => board.RemovedIceCount, GetIceHitPoints));
			Goals.Add(new BoardGoal(GoalType.Eggs, eggsGoal, () => board.RemovedEggs, () => board.NumGalantineEggs(false)));

			// The stored marble kind is converted to an internal item kind and registered with the
			// board, so that the board knows it is a goal item.
			if (Info.MarbleKindGoal > 0)
			{
				var internalKind = LevelInfo.TransformSavedItemKind(Info.MarbleKindGoal);
				var marbleKindGoal = new BoardGoal(internalKind, Info.MarbleCountGoal, () => GetMarbleCount(internalKind), () => Info.MarbleCountGoal - GetMarbleCount(internalKind));
				board.RegisterGoalItemKind(internalKind);
				Goals.Add(marbleKindGoal);
			}

			if (Info.MarbleKindGoal2 > 0)
			{
				var internalKind = LevelInfo.TransformSavedItemKind(Info.MarbleKindGoal2);
				var marbleKindGoal = new BoardGoal(internalKind, Info.MarbleCountGoal2, () => GetMarbleCount(internalKind), () => Info.MarbleCountGoal2 - GetMarbleCount(internalKind));
				board.RegisterGoalItemKind(internalKind);
				Goals.Add(marbleKindGoal);
			}

			// The desert goal's target is every cell. Progress is the number of cells that are no
			// longer desert.
			if (Info.DesertGoal)
				Goals.Add(new BoardGoal(GoalType.Desert, board.NumCells(), () => board.NumCells() - board.NumDesertCells(), () => board.NumDesertCells()));

			// Every candidate goal is added whether or not the level uses it. After one Update,
			// the goals already reported as completed are removed, so only outstanding goals stay.
			foreach (var goal in Goals)
				goal.Update();
			Goals.RemoveAll(goal => goal.IsCompleted);

			int numGoals = Match3GlobalEnvironment.Instance.Config.MaximumGoalCount;
			// A positive result from Reduce means the list was trimmed to MaximumGoalCount, and
			// the level's statistics key is logged as a warning.
			if (Goals.Reduce(numGoals) > 0)
			{
				Console.WriteLine($"WARNING: more than {numGoals} goals at {Info.StatisticsKey}!");
			}

			// Resource and trash kinds are registered from level data, regardless of whether their
			// goal survived the trimming above.
			if (Info.resource1Goal > 0)
			{
				board.RegisterGoalItemKind(ItemKind.ItemMarble1);
			}
			if (Info.resource2Goal > 0)
			{
				board.RegisterGoalItemKind(ItemKind.ItemMarble2);
			}
			if (Info.resource3Goal > 0)
			{
				board.RegisterGoalItemKind(ItemKind.ItemMarble3);
			}
			if (Info.TrashGoal > 0)
			{
				board.RegisterGoalItemKind(ItemKind.ItemTrash1Kind);
			}

			var scoreGoalWidget = extension.GetScoremeterRoot(this);
			if (scoreGoalWidget != null)
			{
				// The scoremeter exists only when the extension provides a root widget. It is
				// seeded per context and uses the level's own turn limit, not the override.
				scoremeter = new Scoremeter(scoreGoalWidget, extension.GetScoremeterRandomSeed(Context), Info.turnLimit, extension.GetScoremeterExtension());
			}

			var goalList = new StringBuilder();
			foreach (var goal in Goals)
			{
				// Every goal except MatchAround and HoodedQuadSlices gets a SuspendedCount here;
				// those two keep what their loops assigned, if anything.
				if (goal.Type != GoalType.MatchAround && goal.Type != GoalType.HoodedQuadSlices)
				{
					goal.SuspendedCount = () => GetSuspendedCount(goal);
				}

				goal.Completed += Goal_Completed;

				goalList.Append($"{goal.Type}: {goal.Target}, ");
			}
			LevelPlaySummary.InitialGoals = goalList.ToString();

			//Update top panel backplates
			const string backplateAnimationPrefix = "Goals";
			var numGoalsToDisplay = Math.Min(Goals.Count, numGoals);
			var backplateAnimationName = backplateAnimationPrefix + numGoalsToDisplay;
			if (turnLimit <= 0)
				backplateAnimationName += "NoMoves";
			if (Goals.Count == 0)
				backplateAnimationName = "Nothing";
			goalsAndLimits["Group"].RunAnimation(backplateAnimationName);

			for (var index = 0; index < numGoalsToDisplay; index++)
			{
				var goal = Goals[index];
				// Goal slots are named Goal01, Goal02 and so on, from the two-digit format of
				// index + 1.
				var goalTemplate = topPanel["GoalsGroup"][$"Goal{index + 1:00}"]["GoalTemplate"];
				goalTemplate["GoalIco"].TryRunAnimation(goal.Type.ToString());
				goal.BindTo(goalTemplate);
			}

			Goals.ForEach(g => g.RegisterOriginalHitPoints());

			// The Director receives previousAttempts only for levels without kbRound; for kbRound
			// levels it receives zero.
			director = new Director(this, (DirectorStrategy) Info.directorStrategy, Tier.Max(0), kbRound == null ? previousAttempts : 0, Info.difficulty);
			directorBase = director;

			if (Match3GlobalEnvironment.Instance.IsBotTestActive)
			{
				// Bot runs unbind every goal from its view.
				foreach (var goal in Goals) // no goal views for bot!
				{
					goal.BindTo(null);
				}
			}

			// This reads powerUpsController before it is reassigned; on the first setup the
			// field is still unset and counts as having no free power-up.
			powerUpsController = new PowerUpsController<Match3Context, BoostersContext, PowerUpsContext>(this, Match3GlobalEnvironment.Instance.MVCConfig.IsPowerUpsControllersHidden && powerUpsController?.FreePowerUp == null);
			overrideableHitTestFrame?.SetProvider(powerUpsController);
			// Clicks are ignored while winning animations are locked, and also while the board is
			// squeezed unless that power-up is in AllowedBonusesInSqueeze.
			powerUpsController.ButtonClicked += (s, e) =>
			{
				if (board == null || !board.IsSqueezed || board.AllowedBonusesInSqueeze.Contains(e.PowerUp))
				{
					if (!lockWinningAnimations)
					{
						board?.TutorialConditionDone?.Invoke();
						ActivatePowerUp(e);
					}
				}
			};
			// Once a power-up fires, its mode and info panel close and the moves finder restarts,
			// because the board has changed.
			powerUpsController.PowerUpActivated += (powerUp) =>
			{
				var powerUpType = powerUp.LegacyType;
				board.RunningPowerUp = powerUpType;
				if (powerUpsController.TryGetButtonForPowerUp(powerUpType, out var controller))
					TakeOnePowerUp(controller.View, powerUpType);
				board.DisablePowerUpMode(powerUpType);
				HideSelectedBoosterInfo(powerUpType);
				board.movesFinder.Reset();
				board.movesFinder.Start();
			};
			// When the power-up completes, RunningPowerUp returns to None.
			powerUpsController.PowerUpCompleted += (powerUp) => board.RunningPowerUp = PowerUpType.None;
			// A free power-up reported by the controller is applied at once.
			if (powerUpsController.FreePowerUp is PowerUpType freePowerUp) MakePowerUpFree(freePowerUp);

			board.ItemWithRewardDied += OnItemWithRewardDied;

			Root.Tasks.Add(
				Task.Delay(
					() => !Cyvinix.Core1.Common.CitronLifeCycle.IsInGamePattern.IsInGame(boardContainer, false),
					() => OrientationChanged(true)
				)
			);
			// Two multicombo subscriptions: one for the local handler, and one that adds the combo
			// to ComboSummary outside test turns.
			board.OnMulticombo += comboCounter => OnBoardMulticombo(comboCounter);
			board.OnMulticombo += combo =>
			{
				if (!Match3GlobalEnvironment.Instance.IsTestTurnMade)
					ComboSummary.AddCombo(combo);
			};
			// The resource counter shows when Marble1 can appear or is already on the board, and
			// no Res1 goal covers it.
			resourceRoot.Visible = (board.IsItemKindAllowed(ItemKind.ItemMarble1) || board.EnumerateItems().Where(i => i.kind == ItemKind.ItemMarble1).Any()) && 
									   !Goals.Any(g => g.Type == GoalType.Res1);
			// Advance(0f) runs each task's first step right away instead of waiting for the next
			// frame.
			Root.Tasks.Add(GreetingsTask()).Advance(0f);
			Root.Tasks.Add(WatchGameState()).Advance(0f);
			// Unsubscribing first keeps exactly one Update subscription, although SetupControls
			// runs again after each board transition.
			Root.Updating -= Update;
			Root.Updating += Update;

			int GetMatchAroundsCount() => board.GetMechanicTargetsLeft<MatchAroundExtra>(MechanicFactory.IsMatchAround);

			int GetHoodedQuadSlicesCount() => board.GetMechanicTargetsLeft<HoodedQuadSlicesExtra>(MechanicFactory.IsHoodedQuadSlices);

			int GetColorQuadSlicesCount() => board.GetMechanicTargetsLeft<ColorQuadSlicesExtra>(MechanicFactory.IsColorQuadSlices);

			int GetCrawlersCount() => board.GetDecoratorsCount<CrawlerExtra>(MechanicFactory.IsCrawler);

			// Pads and bubbles add the board's stashed goal count to the underlays still on the
			// board.
			int GetPadsCount() => board.GetUnderlaysCount<PadExtra>(MechanicFactory.IsPad) + board.GetStashedGoalCount(GoalType.Pad);

			int GetPadPacksCount() => board.GetMechanicsCount<PadPackExtra>(MechanicFactory.IsPadPack);

			int GetWalkersCount() => board.GetMechanicTargetsLeft<WalkerExtra>(MechanicFactory.IsWalker);

			int GetObstaclesCount() => board.GetMechanicTargetsLeft<ObstacleExtra>(MechanicFactory.IsObstacle);

			int GetHardBrickCount() => board.GetMechanicTargetsLeft<HardBrickExtra>(MechanicFactory.IsHardBrick);

			int GetHardQuadSlicesCount() => board.GetMechanicsCount<HardQuadSlicesExtra>(MechanicFactory.IsHardQuadSlices);

			int GetColorBrickCount() => board.GetMechanicsCount<ColorBrickExtra>(MechanicFactory.IsColorBrick);

			int GetBubblesLeft() => board.GetUnderlaysCount<BubbleExtra>(MechanicFactory.IsBubble) + board.GetStashedGoalCount(GoalType.Bubble);

			// Pending assured plague spawns are included, so the goal counts plague that has not
			// yet appeared.
			int GetPlagueLeft()
			{
				return board.GetMechanicTargetsLeft<PlagueExtra>(MechanicFactory.IsPlague)
					+ board.SpawnerMechanicsManager.GetAssuredSpawnCount(IsPlagueSpawn, false)
					+ board.GetStashedGoalCount(GoalType.Plague);
			}

			static bool IsPlagueSpawn(SpawnKind spawnKind) => spawnKind.GetGoalType() == GoalType.Plague;

			int GetSyncLinkedBrickCount() => board.GetMechanicTargetsLeft<SyncLinkedBrickExtra>(MechanicFactory.IsSyncLinkedBrick);

			int GetCoverFoldCount() => board.NumCoverFolds(false);

			int GetMarbleDamagerCount() => board.GetMechanicsCount<MarbleDamagerExtra>(MechanicFactory.IsMarbleDamager);

			int GetSurpriseBoxCount() => board.GetMechanicsCount<SurpriseBoxExtra>(MechanicFactory.IsSurpriseBox);
		}
		
		/// <summary>
		/// Per-kind count of fired bonuses, kept apart from LevelPlaySummary and updated in every
		/// fire callback.
		/// </summary>
		private void SetCollectedItemTotalCount(ItemKind bonusKind, int count)
		{
			collectedItemCount[bonusKind] = count;
		}
		
		private int GetCollectedItemTotalCount(ItemKind bonusKind)
		{
			return collectedItemCount.TryGetValue(bonusKind, out var count) ? count : 0;
		}

		/// <summary>
		/// The hard-level event, when the level is hard and the extension allows it, is yielded
		/// before the base class's events.
		/// </summary>
		protected override IEnumerable<SpecialInGameEvent> GetWinEvents()
		{
			if (Info.IsHard && extension.IsLevelToBeHardAllowed(Context))
				yield return SpecialInGameEvent.AtHardLevel;

			foreach (var evt in base.GetWinEvents())
				yield return evt;
		}

		/// <summary>
		/// Chooses count non-adjacent cells for bonuses, trying to keep them far apart. It returns
		/// null when too few cells qualify or when no trial passes the adjacency check.
		/// </summary>
		private IntVector2[] FindPositionsToSpawnBonuses(int count, bool placeCloserToGoal)
		{
			if (count <= 0)
				throw new ArgumentOutOfRangeException();

			var positions = board.SpecificCellPositions(CanPlaceInitialBonusHere).ToList();
			int minRequiredSpawnCells = Match3GlobalEnvironment.Instance.Config.MinRequiredCellCountForBoostersSpawn;
			// At least count cells are needed, and also at least the configured minimum, whichever
			// of the two is larger.
			if (positions.Count < count || positions.Count < minRequiredSpawnCells)
				return null;

			var maxDistPos = new IntVector2[count];
			var candidatePos = new IntVector2[count];
			float maxUnmaskSqrDiameter = -1;

			ItemKind itemKind = ItemKind.None;
			if (placeCloserToGoal)
			{
				// With placeCloserToGoal, the first generic marble or resource goal gives the item
				// kind that the first position should sit next to.
				var goal = Goals.Find(g => g.IsGenericMarbleGoal || g.IsResourceGoal);
				if (goal != null)
				{
					itemKind = BoardGoal.GetGoalItemKind(goal.Type);
				}
			}

			const int ATTEMPTS_COUNT = 100;
			for (int attempt = 0; attempt < ATTEMPTS_COUNT; attempt++)
			{
				// shuffle [positions array] and write first results to [candidate array]
				for (int n = 0; n < count; n++)
				{
					var randIndex = Mathf.RandomInt(Toolbox.LogicRng, positions.Count - n);
					candidatePos[n] = positions[randIndex];
					var posIndex = positions.Count - n - 1;
					positions[randIndex] = positions[posIndex];
					positions[posIndex] = candidatePos[n];
				}

				// verify current candidate
				bool valid = true;
				// Rejects the trial when any two candidates are neighbours in one of the prime
				// directions.
				for (int i = 0; i < count && valid; i++)
				{
					for (int j = 0; j < count && valid; j++)
					{
						if (i != j)
						{
							foreach (var direction in Toolbox.PrimeDirections)
							{
								if (candidatePos[i] == candidatePos[j] + direction)
									valid = false;
							}
						}
					}
				}

				// write valid candidate to output only if it has greater min unmask diameter
				if (valid)
				{
					// The trial's score is its smallest pairwise squared distance. Cells (0,0) and
					// (3,4) score 25; a single cell keeps float.MaxValue.
					float curMaxUnmaskSqrDiameter = float.MaxValue;
					for (int i = 1; i < count; i++)
					{
						for (int j = 0; j < i; j++)
						{
							float unmaskSqrDiameter = ((Vector2)(candidatePos[i] - candidatePos[j])).SqrLength;
							curMaxUnmaskSqrDiameter = Mathf.Min(curMaxUnmaskSqrDiameter, unmaskSqrDiameter);
						}
					}

					if (itemKind != ItemKind.None)
					{
						var anchor = candidatePos[0];
						bool hasNearbyGoalMarble = false;
						foreach (var delta in Toolbox.PrimeDirections)
						{
							var cell = board.GetCellSafe(anchor + delta);
							if (cell != null && cell.Item != null && cell.Item.kind == itemKind && cell.blocked == 0)
							{
								hasNearbyGoalMarble = true;
								break;
							}
						}

						// When no unblocked goal marble touches the first candidate, the score is
						// cut to a tenth (25 becomes 2.5), so trials that touch one win.
						if (!hasNearbyGoalMarble)
							curMaxUnmaskSqrDiameter *= 0.1f;
					}

					// A strictly greater score is needed, so among equal scores the earliest valid
					// trial is kept.
					if (curMaxUnmaskSqrDiameter > maxUnmaskSqrDiameter)
					{
						maxUnmaskSqrDiameter = curMaxUnmaskSqrDiameter;
						Array.Copy(candidatePos, maxDistPos, count); // save best results into output array
					}
				}
			}

			return maxUnmaskSqrDiameter >= 0 ? maxDistPos : null;
		}

		/// <summary>
		/// Builds at most one spawn batch per turn count. After a description spawns, only later
		/// descriptions with the same non-empty GroupId can join, and positions are recomputed for
		/// the whole batch.
		/// </summary>
		private bool SetupBoosters(out BoostersSpawnData boostersSpawnData)
		{
			bool spawned = false;
			boostersSpawnData = null;

			// Runs at most once per value of TurnsMade, since the count seen last is saved at the
			// end.
			if (savedBoardTurnsMade == board.TurnsMade)
				return false;

			for (int i = 0; i < initialBoosters.Count; i++)
			{
				var description = initialBoosters[i];
				if (boostersSpawnData != null)
				{
					// Once a batch exists, descriptions without a group, or from another group,
					// are skipped.
					if (string.IsNullOrEmpty(description.GroupId) || boostersSpawnData.UsedDescriptions[0].GroupId != description.GroupId)
					{
						continue;
					}
				}
				// Cells are requested for every item in the batch so far plus this description's
				// items.
				var totalItemCount = (boostersSpawnData?.UsedDescriptions.Sum(usedDescription => usedDescription.BoosterTypes.Count) ?? 0) + description.BoosterTypes.Count;
				var positions = FindPositionsToSpawnBonuses(totalItemCount, description.IsSpawnCloserToGoal);

				if (positions != null)
				{
					var usedDescriptions = new List<BoostersSpawnDescription>();
					if(boostersSpawnData != null)
						usedDescriptions.AddRange(boostersSpawnData.UsedDescriptions);

					usedDescriptions.Add(description);

					var itemForSpawning = new List<(IntVector2 position, ItemKind kind)>();
					foreach (var stackDescription in usedDescriptions)
					{
						foreach (var boosterType in stackDescription.BoosterTypes)
						{
							// Positions are handed out in order across all used descriptions, so
							// earlier items may land on new cells.
							itemForSpawning.Add((positions[itemForSpawning.Count], boosterType.GenerateItemKind()));
						}
					}

					boostersSpawnData = new BoostersSpawnData(itemForSpawning, usedDescriptions);
					spawned = true;

					director.RegisterInvestment(description.DirectorInvestmentLevel);
					// The used description is removed and i is stepped back, so the next
					// description is not skipped.
					initialBoosters.RemoveAt(i); --i;
					LevelPlaySummary.IncPrelevelBoosterTracker(description);
					LevelPlaySummary.Influence++;
					// A description without a group ends the search after its own spawn.
					if (string.IsNullOrEmpty(description.GroupId))
					{
						break;
					}
				}
			}

			if (spawned)
			{
				Match3GlobalEnvironment.Instance.OnGameProgressChanged();
			}

			savedBoardTurnsMade = board.TurnsMade;
			return spawned;
		}

		/// <summary>
		/// Lose flow shown after limits run out. It waits for any bomb animation and for this
		/// level's dialog to be on top, settles the life, then shows the lose dialog (or completes
		/// the loss directly for bots) and logs the tier.
		/// </summary>
		private IEnumerator<object> ShowLoseBar(bool bombExploded, bool loseLife)
		{
			// wait - to match length of "NoMoreMoves" animation
			if (bombExploded)
				yield return 1.5f;

			while (!extension.IsTopDialog()) yield return null;

			// A life is taken only if none was taken already. Without loseLife, a life taken
			// earlier is returned.
			if (loseLife)
			{
				if (!lifeTaken)
				{
					if (extension.OnTakeOneLifeAndIsNoMoreLives())
					{
						Toolbox.LogCustomPlacement("lives_zero");
					}
				}
			}
			else
			{
				if (lifeTaken)
				{
					extension.OnReturnOneLife();
				}
			}

			if (Match3GlobalEnvironment.Instance.IsBotTestActive)
				CompleteLevelAsLost(false);
			else
				extension.ShowLoseDialog(Context, Info, bombExploded, loseLife, CanUseBoosters, CompleteLevelAsLost);

			if (Tier == 0)
			{
				Toolbox.LogCustomPlacement("level_fail_1stTier");
			}
			else if (Tier == 1)
			{
				Toolbox.LogCustomPlacement("level_fail_2ndTier");
			}
			else if (Tier == 2)
			{
				Toolbox.LogCustomPlacement("level_fail_3rdTier");
			}
		}

		/// <summary>
		/// Sends a loss through OnLevelCompleted directly. IsInvested is true when the Director
		/// recorded any investment.
		/// </summary>
		private void CompleteLevelAsLost(bool isReplay)
		{
			OnLevelCompleted(this, new LevelCompleteArgs
			{
				IsLose = true,
				IsReplay = isReplay,
				IsOneTurnOrHammerLeftToWin = IsOneTurnOrHammerLeftToWin(true),
				IsInvested = director.Investments > 0
			});
		}

		/// <summary>
		/// Fades out and disposes the current board, advances to the next level info, builds and
		/// wires the next board, then fades it in.
		/// </summary>
		private IEnumerator<object> LevelTransitionTask()
		{
			board.Locked = true;
			// Every cell's falling is locked for 10 seconds, so nothing drops while the board
			// fades out.
			for (int x = 0; x < board.Width; x++)
				for (int y = 0; y < board.Height; y++)
				{
					var cell = board.GetCell(x, y);
					if (cell != null)
						cell.lockedFromFallingTimer = 10f;
				}

			yield return ChangeBoardOpacityTask(0f);

			board.Detach();
			board.Dispose();
			board.DetachMechanicsContainer();

			currentLevelInfoIndex++;

			// Turns are added before SetupBoard replaces the board; SetupControls subtracts this
			// total from turnLimitOverride.
			turnsMadeOnPrevBoard += board.TurnsMade;
			SetupBoard();

			boardContainer = Root["BoardContainer"] as Frame;
			boardContainer.Nodes.Clear();
			board.Attach(boardContainer);
			board.AttachMechanicsContainer(Root);

			SetupControls();

			yield return ChangeBoardOpacityTask(1f);
			// State is restored only if nothing else changed it during the fades.
			if (state == State.LevelTransition)
			{
				state = board.IsProcessingTurn() ? State.TurnProcessing : State.Idle;
			}

			OnBoardSwitched();
		}

		/// <summary>
		/// Every 2 seconds, checks whether the level seems unable to finish. Two checks in a row
		/// that find the same suspicious state log an error, and then watching stops.
		/// </summary>
		private IEnumerator<object> WatchGameState()
		{
			State? lastSuspiciousState = null;
			while (true)
			{
				if (state == State.Won || state == State.Lose)
				{
					yield break;
				}

				var currentState = state;
				bool isAllGoalsCompleted = true;
				const float WaitingGameStateTime = 2f;
				const double CheatPreventingTime = 5.0;
				yield return WaitingGameStateTime;

				foreach (var goal in Goals)
				{
					if (!goal.IsCompleted)
					{
						isAllGoalsCompleted = false;
						break;
					}
				}

				// Suspicious means all goals complete, no significant board activity for at least
				// 5 seconds, not about to lose or processing a turn, and turns or time used up.
				if (TimeManager.Instance.SessionInGameTime - board.LastSignificantActivity >= CheatPreventingTime && isAllGoalsCompleted &&
						state != State.AboutToLose && state != State.TurnProcessing)
				{
					if ((turnLimit > 0 && TurnsLeft == 0) || (hasTimeLimit && elapsedTime >= timeLimit))
					{
						// The first suspicious check only records the state; a second one with the
						// state unchanged since the wait began is reported.
						if (lastSuspiciousState != null && currentState == state)
						{
							Log.Instance.Error("Game can't be finished because one of match3 systems don't release thread. Current Match3 level is " + levelTitle + ". Current game state is " + state.ToString() + "." 
							                   + $" The game has not completed tutorials: {!inGameTutorial.IsComplete}.");
							yield break;
						}
						else
						{
							lastSuspiciousState = state;
						}
					}
					else
					{
						lastSuspiciousState = null;
					}
				}
				else
				{
					lastSuspiciousState = null;
				}
			}
		}

		/// <summary>
		/// Handles a power-up button press. Unavailable buttons show an info popup; an empty,
		/// non-free power-up opens the purchase dialog in Idle, TurnProcessing or Tutorial;
		/// otherwise the power-up mode is toggled.
		/// </summary>
		private void ActivatePowerUp(PowerUpButton powerUpButton)
		{
			if (!powerUpButton.IsAvailable)
			{
				PowerUps<PowerUpsContext>.ShowPowerUpAvailableInfo(powerUpButton.PowerUp, powerUpButton.View);
				return;
			}
			var type = powerUpButton.PowerUp;
			var button = powerUpButton.View;

			if (PowerUps.GetCount(type) == 0)
			{
				if (type != powerUpsController.FreePowerUp)
				{
					if (state != State.Idle && state != State.TurnProcessing && state != State.Tutorial)
					{
						return;
					}
					button["PlusGroup"].RunAnimation("Start");
					extension.OnPowerUpShowPurchaseDialog(Context, type, () => PowerUpsController.UpdatePowerUpCount(button, type, false));
					return;
				}
			}

			// In Tutorial the board lock is ignored, so tutorials can demonstrate power-ups on a
			// locked board.
			bool isBoardLocked = board.Locked && !(state == State.Tutorial);
			// Allowed in Idle, during a turn when the power-up allows it and the board is
			// unlocked, or in Tutorial once the field is static.
			bool IsPowerUpAvailable(bool availableDuringTurn)
			{
				return state == State.Idle || state == State.TurnProcessing && availableDuringTurn && !isBoardLocked || state == State.Tutorial && board.IsFieldStatic2();
			}

			if (powerUpsController.TryGetPowerUp(type, out var powerUp) && IsPowerUpAvailable(powerUp.IsAvailableDuringTurn))
			{
				if (board.TogglePowerUpMode(powerUp))
				{
					powerUpsController.SetActivated(powerUpButton);
					ShowSelectedBoosterInfo(powerUpButton);
				}
				else
				{
					HideSelectedBoosterInfo(type);
				}
			}
			else
			{
				board.DisablePowerUpMode(type);
				HideSelectedBoosterInfo(type);
			}

			// Each named power-up below sets its own PowerUpActivated callback when pressed and
			// available; when the pressed type differs, that block disables its mode and hides its
			// info.
			if (type == PowerUpType.Waterfall && IsPowerUpAvailable(availableDuringTurn: false))
			{
				if (board.TogglePowerUpMode(PowerUpType.Waterfall))
				{
					powerUpsController.SetActivated(powerUpButton);
					board.PowerUpActivated = cellPos =>
					{
						// The power-up is consumed only when the board reports a cell activation,
						// not when the mode is toggled.
						TakeOnePowerUp(button, PowerUpType.Waterfall);
						HideSelectedBoosterInfo(PowerUpType.Waterfall);
					};
					ShowSelectedBoosterInfo(powerUpButton);
				}
				else
				{
					HideSelectedBoosterInfo(PowerUpType.Waterfall);
				}
			}
			else
			{
				board.DisablePowerUpMode(PowerUpType.Waterfall);
				HideSelectedBoosterInfo(PowerUpType.Waterfall);
			}

			if (type == PowerUpType.Stripes && IsPowerUpAvailable(availableDuringTurn: false))
			{
				if (board.TogglePowerUpMode(PowerUpType.Stripes))
				{
					powerUpsController.SetActivated(powerUpButton);
					board.PowerUpActivated = cellPos =>
					{
						TakeOnePowerUp(button, PowerUpType.Stripes);
						HideSelectedBoosterInfo(PowerUpType.Stripes);
					};
					ShowSelectedBoosterInfo(powerUpButton);
				}
				else
				{
					HideSelectedBoosterInfo(PowerUpType.Stripes);
				}
			}
			else
			{
				board.DisablePowerUpMode(PowerUpType.Stripes);
				HideSelectedBoosterInfo(PowerUpType.Stripes);
			}

			// powerup "Earthquake"
			if (type == PowerUpType.Earthquake && IsPowerUpAvailable(availableDuringTurn: false))
			{
				if (board.TogglePowerUpMode(PowerUpType.Earthquake))
				{
					powerUpsController.SetActivated(powerUpButton);
					board.PowerUpActivated = cellPos =>
					{
						TakeOnePowerUp(button, type);
						boardPlaceholder.RunAnimation("Earthquake");
						HideSelectedBoosterInfo(PowerUpType.Earthquake);
					};
					ShowSelectedBoosterInfo(powerUpButton);
				}
				else
				{
					HideSelectedBoosterInfo(PowerUpType.Earthquake);
				}
			}
			else
			{
				board.DisablePowerUpMode(PowerUpType.Earthquake);
				HideSelectedBoosterInfo(PowerUpType.Earthquake);
			}

			// powerup "Shuffle"
			if (type == PowerUpType.Shuffle && IsPowerUpAvailable(availableDuringTurn: false))
			{
				if (board.TogglePowerUpMode(PowerUpType.Shuffle))
				{
					powerUpsController.SetActivated(powerUpButton);
					board.PowerUpActivated = cellPos =>
					{
						// The shuffle runs at the effect's "DoShuffleHere" marker. The board stays
						// locked in Reshuffling until then, and one power-up is taken only if the
						// shuffle succeeded.
						var effect = boardPlaceholder["ShuffleBonusEffect"];
						effect.DefaultAnimation.Markers["DoShuffleHere"].CustomAction = () =>
						{
							if (board.ShuffleTheBestWay())
							{
								TakeOnePowerUp(button, PowerUpType.Shuffle);
								board.TurnEvents.Add(PlayBoard.TurnEvent.StartedUsingPowerUp);
							}
							board.Locked = false;
							state = State.Idle;
							boardPlaceholder.RunAnimation("Shuffle");
						};
						effect.Visible = true;
						effect.Layer = Match3GlobalEnvironment.Instance.PowerUpEffectLayer;
						effect.RunAnimation("Start");
						effect.AnimationStopped += () => effect.Visible = false;
						board.Locked = true;
						state = State.Reshuffling;
						HideSelectedBoosterInfo(PowerUpType.Shuffle);
					};
					ShowSelectedBoosterInfo(powerUpButton);
				}
				else
				{
					HideSelectedBoosterInfo(PowerUpType.Shuffle);
				}
			}
			else
			{
				board.DisablePowerUpMode(PowerUpType.Shuffle);
				HideSelectedBoosterInfo(PowerUpType.Shuffle);
			}
		}

		/// <summary>
		/// Starts the transition to the next board when goals are done. The first loop flags goal
		/// views whose animation is still running, which holds back the transition.
		/// </summary>
		private bool TryLevelTransition()
		{
			bool tryLevelTransition = false;

			foreach (var goal in Goals)
			{
				if (goal.View != null && goal.View.DefaultAnimation.IsRunning)
				{
					tryLevelTransition = true;
				}
			}

			if (forceCheatWin)
			{
				foreach (var goal in Goals)
					goal.CheatForceComplete();
				forceCheatWin = false;
			}

			// Cells are squeezed as soon as all goals are reached, even while goal animations
			// still hold back the transition.
			if (HaveNextLevel() && IsAllGoalsReached())
			{
				board.SqueezeAllCells();
			}

			if (HaveNextLevel() && !tryLevelTransition && IsAllGoalsReached())
			{
				// The transition also waits until no goal has a suspended count left.
				if (Goals.All(g => g.GetSuspendedCount() == 0))
				{
					state = State.LevelTransition;
					Root.Tasks.Add(LevelTransitionTask());
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Per-frame driver. It updates goals and limits, decides win or loss, advances the state
		/// machine, refreshes the Director's helper, handles lives, shake, pausing, aborting and
		/// board hiding, and keeps the resource counter in step with landed flights.
		/// </summary>
		protected void Update(float delta)
		{
			bool isWon = true;
			isLosing = false;
			int num = 0;
			bool isLimitEnded = false;
			int turnsLeft = 666;
			gameClockElapsedTime += delta;

			if (Match3GlobalEnvironment.Instance.IsWonConditionsResettingEnabled())
			{
				isWon = false;
			}
			dontChangeLongboardAreaTimer = (dontChangeLongboardAreaTimer - delta).Max(0f);

			// Tutorials are checked at most once per turn. Non-kb levels need more than 5 turns
			// left or no turn limit, plus unfinished goals; kb levels wait for the idle countdown
			// to reach zero.
			if (!isTutorialChecked)
			{
				var wasTutorialShown = false;
				if (!Info.IsKbLevel)
				{
					if (TurnsLeft > 5 || turnLimit == 0)
					{
						if (!IsAllGoalsReached())
						{
							wasTutorialShown = inGameTutorial.ShowMidGameTutorialsIfRequired();
						}
					}
				}
				else if (idleUpdatesBeforeTutorialCheck == 0)
				{
					wasTutorialShown = inGameTutorial.ShowKbTutorialsIfRequired();
				}

				if (wasTutorialShown && !inGameTutorial.IsComplete)
				{
					state = State.Tutorial;
					board.Locked = true;
					board.SuppressMatchTips = true;
				}

				isTutorialChecked = true;
			}

			foreach (var goal in Goals)
			{
				++num;
				goal.Update();
				if (!goal.IsCompleted)
					isWon = false;
			}

			// Once the score goal is complete, every unfinished goal plays its reminder.
			if (scoreGoal != null && scoreGoal.IsCompleted)
			{
				foreach (var goal in Goals.Where(goal => !goal.IsCompleted))
				{
					goal.Remind();
				}
			}

			bool isLoseByLimits = false;
			bool isLoseByTime = false;
			bool isLoseByMarbles = false;

			// turnsLeft starts high and is lowered by Math.Min from each active limit. A board
			// turn limit of zero means an item-driven loss.
			var marbleTurnLimit = board.GetTurnsLeft(false);
			if (marbleTurnLimit >= 0)
			{
				turnsLeft = Math.Min(turnsLeft, marbleTurnLimit);
				if (marbleTurnLimit == 0)
				{
					isLosing = true;
					isLimitEnded = true;
					isLoseByMarbles = true;
				}
			}

			if (turnLimit > 0)
			{
				if (displayFinishTurns)
				{
					limitsText.Text = finishTurns.ToString();
				}
				else
				{
					int turnsLeftValue = TurnsLeft;
					// Running out of turns loses only once the field is static, though input is
					// locked as soon as the count reaches zero.
					if (turnsLeftValue == 0 && board.IsFieldStatic())
					{
						isLosing = true;
						isLoseByLimits = true;
					}
					if (turnsLeftValue == 0)
					{
						isLimitEnded = true;
					}

					turnsLeft = Math.Min(turnsLeft, turnsLeftValue);

					limitsText.Text = turnsLeftValue.ToString();
				}
			}

			if (isStuck)
			{
				isLosing = true;
				isLimitEnded = true;
			}

			// Input locks when limits end or the level is won, unless losing is suppressed; swaps
			// are capped at the turns left.
			board.LockedByGameScreen = isLimitEnded && !isLosingSuppressed || isWon && !isLosingSuppressed;
			board.MaxSwappingPairs = turnsLeft;

			displayScoreUpdateTimer -= delta;

			// The displayed score steps toward the real score every 0.08 seconds.
			if (displayScoreUpdateTimer < 0)
			{
				displayScoreUpdateTimer = 0.08f;
				AnimateScore(ref displayScore, board.Score);
			}

			if (!Match3GlobalEnvironment.Instance.IsTurboUpdate && scoremeter != null)
			{
				scoremeter.UpdateScore(board.Score, displayScore, delta, (board.comboCounter > 0));
			}

			if (isWon || isLosing)
			{
				// Moving walkers postpone both win and loss until they stop.
				if (HaveMovingWalkers())
				{
					isWon = false;
					isLosing = false;
				}
			}

			if (state == State.Tutorial)
			{
				if (inGameTutorial.IsComplete)
				{
					board.SuppressMatchTips = false;
					state = State.Idle;
					// Setting the countdown to -1 keeps kb tutorial checks from running again
					// after the tutorial ends.
					idleUpdatesBeforeTutorialCheck = -1;
				}
			}
			else if (state == State.Idle)
			{
				if (board.IsProcessingTurn())
				{
					state = State.TurnProcessing;
				}
				else
				{
					// The board moves to the next longboard area only when one exists and its
					// local goals are done. It also waits for flights that hold
					// dontChangeLongboardAreaTimer and for any game-screen animation to finish.
					var toNextLongboardArea =
						board.IsLongboard && board.CurrentLongboardAreaIndex < board.LongboardAreas.Count - 1 &&
						GetAreAllLongboardLocalGoalsComplete();

					if (toNextLongboardArea &&
					    !Match3GlobalEnvironment.Instance.IsTestTurnMade &&
					    dontChangeLongboardAreaTimer == 0 &&
					    !board.IsLockedByGameScreenAnimation)
					{
						if (board.PowerUpMode != null)
						{
							HideSelectedBoosterInfo(board.PowerUpMode.Value);
							board.DisablePowerUpMode(board.PowerUpMode.Value);
						}

						state = State.MovingToNextLongboardArea;
						board.Locked = true;
						Root.Tasks.Add(NextLongboardAreaTask());
					}
					else if (!HaveNextLevel() && IsStatic() && (forceCheatWin || isWon && !isLosingSuppressed))
					{
						// Leftover turns become cascade turns; timed levels use the remaining time
						// divided by BonusTime instead, when at least one bonus period is left.
						finishTurnsInitial = (hasTimeLimit && timeLimit >= BonusTime) ? (int) (timeLimit / BonusTime) : TurnsLeft;
						finishTurns = finishTurnsInitial;
						displayFinishTurns = true;
						state = State.WonCascade;
						if (extension.IsExtraTurnsBonusesWithReward)
						{
							extraRewardPointsAfterWinCascade = finishTurns;
						}

						elapsedTime = Info.timeLimit + extraTime - timeLimit;
						tileLeftForStatistics = timeLimit;

						board.PowerUpMode = null;
						board.Locked = true;
						board.SuppressMatchTips = true;
						Match3GlobalEnvironment.Instance.StopMusic(1);
						extension.OnWonCascade();

						// A perfect match means a moves level finished with exactly zero turns
						// left.
						perfectMatchHappened = !hasTimeLimit && Info.turnLimit > 0 && finishTurns == 0;

						object cascadeTaskTag = new object();
						FinalCascadeSettings cascadeConfig = Match3GlobalEnvironment.Instance.FinalCascadeConfig.FinalCascadeSettings;
						FinalCascadeState cascadeState = new FinalCascadeState(cascadeConfig, finishTurnsInitial);

						// Resources per turn drive the cascade rewards; CalcResourcePerTurn
						// returns 0 when no turns were made.
						for (var i = ItemKind.ItemMarble1; i <= ItemKind.ItemMarble4; ++i)
						{
							cascadeState.SetResourcePerTurn(i, CalcResourcePerTurn(GetMarbleCount(i)));
						}

						cascadeState.SetResourcePerTurn(ItemKind.Kite, CalcResourcePerTurn(LevelPlaySummary.EarnedKites));
						cascadeState.SetResourcePerTurn(ItemKind.HorizontalBomb, CalcResourcePerTurn(LevelPlaySummary.EarnedHorizontalLines));
						cascadeState.SetResourcePerTurn(ItemKind.VerticalBomb, CalcResourcePerTurn(LevelPlaySummary.EarnedVerticalLines));
						cascadeState.SetResourcePerTurn(ItemKind.AreaBomb, CalcResourcePerTurn(LevelPlaySummary.EarnedBomb3x3Bonuses));
						cascadeState.SetResourcePerTurn(ItemKind.ItemFlashBombKind, CalcResourcePerTurn(LevelPlaySummary.EarnedLightningBonuses));

						if (cascadeConfig.CanSkipFinalCascade)
						{
							if (Root.TryFind("SkipCascade", out Frame skipCascade))
							{
								// Skipping stops the cascade task by tag and sets each kind's
								// rough count. That count is the last phase count or the full
								// collected count, depending on config, plus the skip reward. The
								// cascade is then cancelled.
								skipCascade.Clicked = () =>
								{
									// SkipCascadeClicked
									if (cascadeState.CurrentPhase != FinalCascadeState.Phase.Done)
									{
										Root.Tasks.StopByTag(cascadeTaskTag);
										board.WasCascadeSkipped = true;

										for (ItemKind i = ItemKind.ItemMarble1; i <= ItemKind.ItemMarble4; ++i)
										{
											int itemCountForCascade = cascadeConfig.DropCollectedInSkippedPhase ? cascadeState.GetLastPhaseItemCount(i) : GetMarbleCount(i);
											roughItemCount[i] = itemCountForCascade + cascadeState.GetRewardForSkip(i);
										}

										FinishCascadeBonusEffect(ItemKind.Kite);
										FinishCascadeBonusEffect(ItemKind.HorizontalBomb);
										FinishCascadeBonusEffect(ItemKind.VerticalBomb);
										FinishCascadeBonusEffect(ItemKind.AreaBomb);
										FinishCascadeBonusEffect(ItemKind.ItemFlashBombKind);

										void FinishCascadeBonusEffect(ItemKind itemKind)
										{
											int itemCountForCascade = cascadeConfig.DropCollectedInSkippedPhase ? cascadeState.GetLastPhaseItemCount(itemKind) : GetBonusCount(itemKind);
											roughItemCount[itemKind] = itemCountForCascade + cascadeState.GetRewardForSkip(itemKind);
										}
									}

									cascadeState.CancelCascade();
								};

								cascadeState.Finalize += () =>
								{
									skipCascade.TryRunAnimation("Hide", "State");
								};

								Root.Tasks.ScheduleIfNeed(cascadeConfig.DelayBeforeShowSkip, () =>
								{
									skipCascade.TryRunAnimation("Show", "State");
								}, null);
							}
						}

						IEnumerator<object> cascadeTask = WinCascadeRoutine(cascadeConfig, cascadeState);
						Root.Tasks.Add(cascadeTask, cascadeTaskTag);

						// Goals are cleared so the remaining cascade is not checked against them.
						Goals.Clear();
					}
					else if (IsStatic() && isLosing && !isLosingSuppressed)
					{
						board.PowerUpMode = null;
						board.Locked = true;

						// A reason is named only when exactly one lose cause holds; a stuck board
						// or mixed causes stay Unknown.
						var losingType = EndOfLimitsReason.Unknown;
						if (!isStuck)
						{
							if (isLoseByLimits && !isLoseByTime && !isLoseByMarbles)
							{
								losingType = EndOfLimitsReason.Moves;
							}
							else if (!isLoseByLimits && isLoseByTime && !isLoseByMarbles)
							{
								losingType = EndOfLimitsReason.Time;
								elapsedTime = Info.timeLimit + extraTime;
								tileLeftForStatistics = 0.0f;
							}
							else if (!isLoseByLimits && !isLoseByTime && isLoseByMarbles)
							{
								losingType = EndOfLimitsReason.Bomb;
								losingBecauseOfTimeBombs = true;
							}
						}

						Action<int> onInvestment = cost =>
						{
							director.RegisterInvestment(cost);
						};

						// Confirms the loss: it records the summary, sets state to Lose, lets the
						// environment adjust the life flag, and shows the lose bar (after a
						// special effect and shake for marble losses).
						Action<bool> loseHandler = (loseLife) =>
						{
							UpdateLevelPlaySummary(false);
							OnFinishMatch3();

							extension.OnLoseConfirmed();
							state = State.Lose;

							loseLife = Match3GlobalEnvironment.Instance.ProcessLoseLifeFlag(loseLife);

							if (isLoseByMarbles)
							{
								if (board.TryStartSpecialLosingEffect(out _, false))
								{
									targetShakeAmplitude = 7.0f;
								}

								Root.Tasks.Add(ShowLoseBar(true, loseLife));
							}
							else
							{
								Root.Tasks.Add(ShowLoseBar(false, loseLife));
							}

							ChangeBoardOpacity(0.0f);
						};

						var oldMusic = Match3GlobalEnvironment.Instance.StopMusic(0.5f);

						// Known reasons, outside bot tests, first offer the end-of-limits dialog
						// after 1 second; otherwise the loss is confirmed at once.
						if (losingType != EndOfLimitsReason.Unknown && !Match3GlobalEnvironment.Instance.IsBotTestActive)
						{
							state = State.AboutToLose;
							HideSelectedBoosterInfo();

							Root.Tasks.Add(
								Task.Delay(1.0f, delegate
									{
										extension.ShowEndOfLimits(
											Context,
											losingType,
											(gain, isWof) => EndOfLimits_onOk(losingType, gain, isWof, oldMusic),
											UpdatePowerUp,
											() => loseHandler(true),
											endOfLimitsState,
											lifeTaken,
											powerUpsController.AvailablePowerUps,
											onInvestment,
											GetLimitsWidget());
										ChangeUIOpacity(0.0f);
										var endOfLimitsShadeOther = topPanel.TryFindNode("EndOfLimitsShade");
										if (endOfLimitsShadeOther != null)
										{
											endOfLimitsShadeOther.RunAnimation("Show");
										}
									}
								)
							);
						}
						else
						{
							loseHandler(true);
						}
					}
					else if (idleUpdatesBeforeTutorialCheck > 0)
					{
						// After a turn ends, four idle frames pass before a level transition or
						// booster placement is tried.
						idleUpdatesBeforeTutorialCheck--;
					}
					else if (!TryLevelTransition() && !HaveMovingWalkers() && !toNextLongboardArea && extension.IsBonusesSpawnAllowed() && SetupBoosters(out var data))
					{
						state = State.BoosterPlacement;
						board.ShowingInitialization = true;
						board.Locked = true;
						board.StartTransition();
						Root.Tasks.Add(SpawnBoostsTask(data));
					}
				}
			}
			else if (state == State.TurnProcessing)
			{
				if (!board.IsProcessingTurn())
				{
					state = State.Idle;
					// The countdown is set when a turn finishes, giving the board time to settle.
					idleUpdatesBeforeTutorialCheck = 4;
				}
				else
				{
					TryLevelTransition();
				}
			}
			else if (state == State.WonCascade)
			{
				HideSelectedBoosterInfo();
				UpdateLevelPlaySummary(false);
			}

			if (state == State.Idle || state == State.TurnProcessing)
			{
				// The helper is recalculated only when the board invalidates it; forced bonus
				// spawning needs the per-level roll, used-up turns and more than one turn or
				// hammer still needed to win.
				if (board.IsHelperIntensityInvalidated)
				{
					var helperIntensity = director.CalcHelperIntensity();
					if (helperIntensity != board.HelperIntensity)
					{
						directorChartImage.RegisterHelper(helperIntensity);
						Console.WriteLine($"Director: limits {director.GetLimitsFactor()}; completion {director.GetBoardCompletionFactor()}; helper {helperIntensity}");
					}

					board.IsForcedBonusSpawningEnabled = isFinalBonusSpawningEnabled
					                                     && Info.turnLimit > 0 && TurnsLeft == 0
					                                     && !IsOneTurnOrHammerLeftToWin();

					var completionFactor = director.GetBoardCompletionFactor();
					board.IsFunMegaDropAllowed = completionFactor < Match3GlobalEnvironment.Instance.DirectorConfig.DirectorFunMegaDropThreshold;
					board.HelperIntensity = helperIntensity;
				}
			}

			// A life is taken once, after the first turn or in a kb round above 1, unless progress
			// locks life loss or game progress changed during play.
			var shouldGiveLifeBackWhenExit = board.AtLeastOneTurnMade || kbRound != null && kbRound.Value > 1;
			if ((state == State.Idle || state == State.TurnProcessing) && takeLifeOnExit && !lifeTaken && shouldGiveLifeBackWhenExit && !lifeLoosingLockedByProgress && !extension.IsGameProgressChangedDuringPlay())
			{
				extension.OnTakeOneLife();
				lifeTaken = true;
			}

			board.SpawnTimeBonuses = (state == State.Idle || state == State.TurnProcessing) && hasTimeLimit;

			if (Match3GlobalEnvironment.Instance.IsCheatsEnabled)
			{
				ProcessCheats();
			}

			if (board.PowerUpMode == null)
			{
				powerUpsController.Deactivate();
			}

			// Shake ramps up at 35 units per second until it reaches the target, which then resets
			// to zero, and decays at 7 units per second. A target of 10 takes about 0.29 seconds
			// to reach and about 1.4 seconds to fade.
			if (shakeAmplitude <= targetShakeAmplitude)
			{
				shakeAmplitude += delta * 35;
				if (shakeAmplitude >= targetShakeAmplitude)
				{
					shakeAmplitude = targetShakeAmplitude;
					targetShakeAmplitude = 0;
				}
			}
			else if (shakeAmplitude > targetShakeAmplitude)
			{
				shakeAmplitude -= delta * 7;
				if (shakeAmplitude < targetShakeAmplitude)
				{
					shakeAmplitude = targetShakeAmplitude;
				}
			}

			// The phase cycles from 0 to 1 eight times per second; mapping it with the fold below
			// gives a triangle wave between -1 and 1 for X.
			shakeTimer += delta * 8;
			if (shakeTimer > 1)
			{
				--shakeTimer;
			}

			float shakeOfsX = shakeTimer * 4 - 1;
			if (shakeOfsX > 1)
			{
				shakeOfsX = 2 - shakeOfsX;
			}

			var previousPosition = Root.Position;
			// Y blends two random offsets by X's phase; each offset is picked again when the
			// horizontal direction reverses.
			Root.Position = new Vector2(shakeOfsX, Mathf.Lerp(shakeOfsX * 0.5f + 0.5f, shakeOfstLeft, shakeOfsRight)) *
				   shakeAmplitude;

			if (shakeOfsResetLeft && previousPosition.X > Root.Position.X)
			{
				shakeOfsResetLeft = false;
				shakeOfstLeft = Mathf.RandomFloat(-.5f, .5f);
			}
			else if (!shakeOfsResetLeft && previousPosition.X < Root.Position.X)
			{
				shakeOfsResetLeft = true;
				shakeOfsRight = Mathf.RandomFloat(-.5f, .5f);
			}

			// The board pauses only mid-turn or during the win cascade, when paused, unfocused,
			// hidden or under another dialog; speed then drops to zero.
			bool pauseBoard = (state == State.TurnProcessing || state == State.WonCascade) &&
				((extension.IsPauseRequired() || !Match3GlobalEnvironment.Instance.IsGameFocused || isBoardHidden || !extension.IsTopDialog()));

			if (board.IsPaused != pauseBoard)
			{
				board.IsPaused = pauseBoard;
				this.SetAnimationSpeed(pauseBoard ? 0 : board.Speed);
			}

			if (mustAbort && !levelAbortingLockedByProgress && extension.IsTopDialog())
			{
				// A requested abort waits for this level's dialog to be on top and for Idle,
				// TurnProcessing or WonCascade, and it is not done when progress locks aborting.
				if (state == State.Idle || state == State.TurnProcessing || state == State.WonCascade)
				{
					mustAbort = false;
					state = State.Aborted;
					OnLevelCompleted(this, new LevelCompleteArgs());
					LevelPlaySummary.FinishReasonsDescription = (Match3FinishReasonFlags.Abort);
				}
			}

			bool hideBoard;
			if (!inExitConfirmation)
			{
				// Timed levels hide the board while paused, unfocused or when the extension asks;
				// the exit confirmation always hides it.
				if (hasTimeLimit && (state == State.Idle || state == State.TurnProcessing))
				{
					hideBoard = extension.IsPauseRequired() || !Match3GlobalEnvironment.Instance.IsGameFocused ||
						extension.IsHideBoardRequired();
				}
				else
				{
					hideBoard = false;
				}
			}
			else
			{
				hideBoard = true;
			}

			if (hideBoard != isBoardHidden)
			{
				ChangeBoardOpacity(hideBoard ? 0f : 1f);
				isBoardHidden = hideBoard;
			}

			blockVoiceTimer -= delta;
			if (blockVoiceTimer < 0)
			{
				blockVoiceTimer = 0;
			}

			if (state == State.Idle)
			{
				boardIdleTimer += delta;
				boardInterruptedTimer = 0;
			}
			else if (state == State.TurnProcessing)
			{
				boardInterruptedTimer += delta;
				// Board idle time survives turns shorter than 0.5 seconds and resets after longer
				// ones.
				if (boardInterruptedTimer > 0.5f)
				{
					boardIdleTimer = 0;
				}
				else
				{
					boardIdleTimer += delta;
				}
			}
			else if (state != State.Tutorial)
			{
				boardIdleTimer = 0;
				boardInterruptedTimer = 0;
			}

			// resource-counter Update is done here because setup board is proceeded multiple times while level transition
			int resourceCounter = board.MatchedMarbles[0];

			int flyingIconsCount = 0;
			for (int i = 0; i < flyingAnimsContainer.Nodes.Count; ++i)
			{
				if (flyingAnimsContainer.Nodes[i].Id == GoalType.Res1.ToString())
				{
					++flyingIconsCount;
				}
			}

			resourceCounter -= flyingIconsCount;

			if (resourceCounter != currentResourceAmount)
			{
				currentResourceAmount = resourceCounter;

				if (currentResourceAmount > 0)
				{
					resourceAmountAni.RunAnimation("Count");

					if (!resourceIcon.DefaultAnimation.IsRunning)
					{
						resourceIcon.RunAnimation("Collected");
					}
				}

				resourceAmountText.Text = currentResourceAmount.Localize("N0");
			}

			foreach (var currentStrategy in eventReactionStrategies)
			{
				currentStrategy.OnUpdating();
			}

			// Average per turn, for example 12 marbles over 20 turns gives 0.6.
			float CalcResourcePerTurn(float value)
			{
				return board.TurnsMade != 0 ? value / board.TurnsMade : 0f;
			}
		}
	}
}
