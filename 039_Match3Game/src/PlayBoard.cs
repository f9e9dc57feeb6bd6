/*
 * Holds the state and wiring of the interactive match-3 board: score and removal counters,
 * selection and combo highlight widgets, spawn settings, power-up mode and the managers for
 * separate board mechanics. The constructor sets the default allowed marbles, builds the moves
 * finder and match processor, and hooks handlers onto the moves-found and turn-start callbacks.
 * Attach must come after construction: it creates the frame-bound helpers, subscribes
 * adaptive-hint conditions and starts the kite-validation and hint routines on the frame.
 * LightDetach stops those tagged routines, drops the hint subscriptions, disposes the mechanic
 * managers and only then calls the base. Power-up mode lives in PowerUpMode and ActivePowerUp,
 * which the toggle and disable methods update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;

namespace Match3.Game
{
    public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker,
        IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver,
        ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver,
        IMatch3EventReactionStrategy.IEnvironment
    {
        public bool DisableParallelMoves = false;

        public bool DisableParallelMovesInThisAreaOnly = false;

        /// <summary>
        /// Fixed points per item; public and const, so other code can read it without an instance.
        /// </summary>
        public const int ItemScore = 10;
        /// <summary>
        /// Starting value for TurnLimitDieTime, which is an instance field and can therefore be
        /// changed per board.
        /// </summary>
        private const float DefaultTurnLimitDieTime = 0.6f;

        private bool shouldPlaySliceSound = false;

        /// <summary>
        /// Starts at -2 rather than 0; ShowMatchesCompliment passes the current value of this field
        /// to the matches compliment.
        /// </summary>
        public int comboCounter = -2;

        private int comboOpportunities = 0;

        /// <summary>
        /// Two separate task lists: the flash-bomb colorize setup adds its routine to softTasks,
        /// not to tasks.
        /// </summary>
        public readonly TaskList tasks = new TaskList();
        public readonly TaskList softTasks = new TaskList();

        private bool mouseHold = false;
        private float mouseHoldTime = 0;
        public bool processingTurn = false;

        public bool desertPieceDestroyed = false;
        public int deepDesertTurns = 0;
        private List<IntVector2> deepDeserts;

        public Action OnCellSelected;
        public Action<Widget> OnNotEnoughSpaceForColorBall;
        public Action OnEraseComboHighlight;
        /// <summary>
        /// InvalidCell is the "nothing selected" marker shared by the selected, wind and stripes
        /// cells and by the saved swap positions.
        /// </summary>
        private IntVector2 selectedCell = InvalidCell;
        bool pressedOnSelectedCell = false;
        Widget selectedCellHighlight = null;
        bool isSelectedCellHighlightShown = false;
        readonly Widget comboHighlight;
        bool isComboHighlightShown = false;
        /// <summary>
        /// FoundMove.Invalid marks that no combo highlight position has been set yet.
        /// </summary>
        FoundMove comboHighlightPosition = FoundMove.Invalid;
        public IntVector2 windSelectedCell = InvalidCell;
        private IntVector2 stripesSelectedCell = InvalidCell;

        /// <summary>
        /// Filled by SetAllowedItems; IsItemKindAllowed checks this list first and then falls back
        /// to what spawners can produce.
        /// </summary>
        private readonly List<ItemKind> allowedItems = new List<ItemKind>();
        List<ItemKind> allowedItemsReweightedByHelper = null;
        /// <summary>
        /// Sized to 11 in the constructor, one slot for each kind from ItemMarble1 to ItemMarble11
        /// that SetAllowedItems can produce.
        /// </summary>
        public int[] MatchedMarbles;
        public int TurnsMade;
        public int TrashPeriod;
        public int MysteryBagPeriod;
        public bool LockedByGameScreen;
        public int MaxSwappingPairs;
        public bool CheatLocked;
        public int StoneSpawnInterval;
        public int SpawnMoreBlockerBomb;
        public int BlockerBombSpawnInterval;
        public int BlockerBombCapacity;
        private int trashSpawnCounter = 0;
        public int stoneSpawnCounter = 0;
        private int blockerBombSpawnCounter = 0;
        private int mysteryBagSpawnCounter = 0;
        private int idleSteps;
        /// <summary>
        /// Default number of idle steps, kept apart from the idleSteps field, which holds the
        /// current count.
        /// </summary>
        private const int DefaultIdleSteps = 2;
        private const int GenericPriority = 666;
        /// <summary>
        /// Spawner cell positions; IsItemKindAllowed looks up the cell at each one to read its
        /// spawner entries.
        /// </summary>
        private List<IntVector2> spawns = new List<IntVector2>();
        public bool SpawnTimeBonuses;
        private bool filling = false;
        private bool dummyTurn = false;
        private int itemsOnBoardBeforeCurrentTurnCount = 0;
        public FillControl FillControl;
        public IMatch3BoardMonitor BoardMonitor;

        public List<Item> blockerBombs;
        private Item prioritizedBlockerBomb;

        private PlayBoard.SavedCellState[,] savedCellStates;
        private (int colorId, Lime.Widget widget) colorDamagerShade;
        public TimeBonusActivatedCallback OnTimeBonus;
        public Action<bool> OnAllMovesFound;
        public Action<int> OnMulticombo;
        public Action<FoundMove> OnHintEmerged;
        public Action OnChainReaction;
        public Action BoltHit;
        public Action<Item> OnBonusSpawned;
        public Action<Item, DamageReason> OnFireBonus;
        public Action<Item> OnFireBonusFromFlash;
        public Action<Item, Item> OnFireBonusCombo;
        public FireBoardAnimationHandler OnFireBoardAnimation;
        public PlayMatchSoundHandler OnPlayMatchSound;

        public Action OnBeginTurn;
        public Action OnEndTurn;
        public Action OnBeginDummyTurn;
        public Action OnEndDummyTurn;
        public Action OnAreaChanged;

        ItemKind playMatchSoundOfType = ItemKind.None;
        /// <summary>
        /// Maps one item kind to another; it starts empty and is filled elsewhere.
        /// </summary>
        private Dictionary<ItemKind, ItemKind> randomGroupReplacements = new Dictionary<ItemKind, ItemKind>();
        public List<Tornado> tornados;
        private readonly List<CellScore> cellScores;
        private readonly HashSet<ItemKind> goalItemKinds = new HashSet<ItemKind>();
        public event Action AfterBlockerBombBlast;
        public bool IsLockedByGameScreenAnimation { get; set; }
        public int Score { get; set; }
        public bool Locked { get; set; }

        public PowerUpType? PowerUpMode;
        public Match3.Game.Common.Components.PowerUps.PowerUp ActivePowerUp;
        public PowerUpType RunningPowerUp = PowerUpType.None;
        public int ScoreMultiplier = 1;
        public Action<Lime.IntVector2> PowerUpActivated;
        public Func<Widget> CreateContainerForFlyingMarble;
        private readonly Stack<IntVector2> kitesWinCascadeTargets = new Stack<IntVector2>();
        private readonly Dictionary<IntVector2, List<KiteFlyData>> flyingKites = new Dictionary<IntVector2, List<KiteFlyData>>();
        public CollectedResourceCallback CollectedResource;
        public Action<Vector2, Widget> CollectedSoupDrop;
        public Func<bool> CanCollectSoupDrop;
        public Action<HiddenObject> CollectedHiddenObject;

        /// <summary>
        /// Set of events for the current turn, so the same event recorded twice is kept once.
        /// </summary>
        public HashSet<TurnEvent> TurnEvents = new HashSet<TurnEvent>();
        private HashSet<TurnEvent> savedTurnEvents;

        public bool ShowingInitialization { get; set; }

        public bool SuppressMatchTips;
        public bool AllowDoubleTapInSqueeze;
        public Func<Vector2, Widget> EggCollected;
        public Action<Item> CornerstoneDropped;

        public bool FinalCascadeActive;

        public bool WasCascadeSkipped = false;

        public Action TutorialConditionDone;

        public bool AtLeastOneTurnMade { get; private set; } = false;
        public double LastSignificantActivity;

        public event Action<Cell> ItemWithRewardDied;

        public bool IsSkipCompliments = false;

        public bool IsSqueezed { get; private set; } = false;
        public List<PowerUpType> AllowedBonusesInSqueeze { get; set; }

        public int LackOfMovesCount { get; private set; }

        public Match3.Game.Mechanics.SpawnerMechanicsManager SpawnerMechanicsManager;
        ProjectileManager projectileManager;
        KiteAnalyzer kiteAnalyzer;
        CrawlerManager crawlerManager;
        WalkerManager walkerManager;
        CoverFoldManager coverFoldManager;
        PlagueManager plagueManager;
        LinkedBrickManager linkedBrickManager;
        MovingHardTrashManager movingHardTrashManager;
        InfinitySlicesManager infinitySlicesManager;
        SyncLinkedBrickManager syncLinkedBrickManager;
        ColorDamagerManager colorDamagerManager;
        CellRaceResolver cellRaceResolver;

        /// <summary>
        /// Each reservation reason gets its own tag instance so cell reservations made for one
        /// reason can be told apart from another; most are content tags, while the underlay spawn
        /// and walker moving tags use other factory methods.
        /// </summary>
        private readonly ICellRaceLockTag reserveByBonusSpawnTag = CellRaceLockTag.CreateForContent();
        private readonly ICellRaceLockTag reserveByMatchTag = CellRaceLockTag.CreateForContent();
        private readonly ICellRaceLockTag reserveBySwapTag = CellRaceLockTag.CreateForContent();
        private readonly ICellRaceLockTag reserveByCommonSpawnTag = CellRaceLockTag.CreateForContent();
        private readonly ICellRaceLockTag reserveByUnderlaySpawnTag = CellRaceLockTag.CreateForSpawnUnderlay();
        private readonly ICellRaceLockTag reserveByColorDamagerTag = CellRaceLockTag.CreateForContent();
        private readonly ICellRaceLockTag reserveByWalkerMovingTag = CellRaceLockTag.CreateForDamage();
        private readonly ICellRaceLockTag reserveByCommonContentTag = CellRaceLockTag.CreateForContent();

        /// <summary>
        /// Plain objects used only as identity keys: Attach registers frame tasks under them and
        /// LightDetach stops them by the same keys.
        /// </summary>
        private readonly object validateKiteTaskTag = new object();
        private readonly object hintTaskTag = new object();

        public int ExplodedLineBombs = 0;
        public int ExplodedAreaBombs = 0;
        public int ExplodedKites = 0;
        public int ExplodedLightningBombs = 0;
        /// <summary>
        /// Derived on each read as the sum of the four bonus counters, e.g. 2 line, 1 area, 0 kites
        /// and 3 lightning gives 6.
        /// </summary>
        public int ExplodedAllBonuses => ExplodedLineBombs + ExplodedAreaBombs + ExplodedKites + ExplodedLightningBombs;
        public int RemovedTrashCount = 0;
        public int RemovedTrashInnateLevelOneCount = 0;
        public int RemovedTrashInnateLevelTwoCount = 0;
        public int RemovedHardTrashCount = 0;
        public int RemovedMovingHardTrashCount = 0;
        public int RemovedGravityCapCount = 0;
        public int RemovedWafflesCount = 0;
        public int RemovedIceCount = 0;
        public int RemovedEggs = 0;
        public int CollectedInfinitySlicesCount = 0;

        public Lime.Vector2 Center => boardCenter;
        float TurnLimitDieTime = DefaultTurnLimitDieTime;
        readonly Random trashingRng = new Random();

        /// <summary>
        /// Pending bubble sounds, each held as a play callback together with the delay before it
        /// runs.
        /// </summary>
        private readonly List<(Action play, float delay)> bubbleSoundsToPlay = new List<(Action play, float delay)>();
        private int matchSoundNumber;
        private bool playBubbleSounds;
        private bool playChainBreakSound;
        private bool playSandSound;
        private bool playWallBreakSound;
        private bool playBombOffSound;
        private bool playPaperTrashRemoveSound;
        private bool playGalantineSound;
        private bool playWallDestroySound;
        private bool playRaspberrySound;
        private int chainReactionCounter;
        private int waitForStaticFieldFlag = 0;
        public float blockSpawnTimer = 0.0f;

        private int bonusPitchIndex;
        private float bonusPitchTimer;

        readonly List<FlashBombColorize> flashBombColorize = new List<FlashBombColorize>();

        // memorized positions for mouse clicks
        IntVector2 mouseCell;
        Lime.Vector2 mouseClickPosition;

        IntVector2 boardMins;
        IntVector2 boardMaxs;
        Lime.Vector2 boardCenter;

        private readonly Lime.RenderChain renderChain = new Lime.RenderChain();

        private float helperIntensity;
        public float DefaultMatchTipTimer;
        private int comboMarbleCounter = 0;
        private bool spawnedTimeBonus = false;

        public Func<ItemKind, bool> HaveItemGoalCallback;
        public Func<GoalType, bool> IsGoalNotAchieved;
        public Func<GoalType, bool> ContainsGoal;
        public bool IsFunMegaDropAllowed;
        public bool IsForcedBonusSpawningEnabled;
        private readonly MatchProcessor matchProcessor;
        public SwapPriority? MaximumPriority;

        private readonly List<DamageReason> colorDamagerDamageInstances = new List<DamageReason>();
        private readonly List<ItemKind> runningColorDamagers = new List<ItemKind>();
        private IntVector2 savedSwapItem1 = InvalidCell;
        private IntVector2 savedSwapItem2 = InvalidCell;
        /// <summary>
        /// Highlight widgets keyed by cell position, so each cell has at most one.
        /// </summary>
        private readonly Dictionary<IntVector2, Lime.Widget> energeticHighlights = new Dictionary<IntVector2, Lime.Widget>();

        /// <summary>
        /// Flash timing values: a one-second minimum plus 0.2 seconds for each bolt.
        /// </summary>
        private const float FlashDelayMin = 1f;
        private const float FlashDelayPerBolt = 0.2f;

        private List<Decal> decaledCells;
        public MovesFinder movesFinder;

        float? waveTimer = null;
        float? somethingLanded = null;

        /// <summary>
        /// Chooses between the with-gravity and without-gravity config value depending on
        /// haveModifiedFallDirection; it is read from the global config on each access, so a config
        /// change applies at once.
        /// </summary>
        float WaveInitialDelay =>
            haveModifiedFallDirection ?
            Match3GlobalEnvironment.Instance.Config.WaveWithGravityInitialDelay :
            Match3GlobalEnvironment.Instance.Config.WaveWithoutGravityInitialDelay;

        /// <summary>
        /// Same gravity-dependent choice as WaveInitialDelay, applied to the interval between
        /// waves.
        /// </summary>
        float WaveInterval =>
            haveModifiedFallDirection ?
            Match3GlobalEnvironment.Instance.Config.WaveWithGravityInterval :
            Match3GlobalEnvironment.Instance.Config.WaveWithoutGravityInterval;

        float WaveItemTime => Match3GlobalEnvironment.Instance.Config.WaveItemTime;

        private readonly Widget[] waffleAnimTemplates;
        /// <summary>
        /// These static properties hold no value of their own; each read goes to the global config,
        /// so all boards share the same current settings.
        /// </summary>
        private static float FallInterval => Match3GlobalEnvironment.Instance.Config.ItemFallInterval;
        private static float ItemFallSpeed => Match3GlobalEnvironment.Instance.Config.ItemFallSpeed;
        private static float ItemFallAcceleration => Match3GlobalEnvironment.Instance.Config.ItemFallAcceleration;
        private static float ItemFallMaxSpeed => Match3GlobalEnvironment.Instance.Config.ItemFallMaxSpeed;
        private static float DieTime => Match3GlobalEnvironment.Instance.Config.ItemDieTime;
        private static float BombImplosionEffectDuration => Match3GlobalEnvironment.Instance.BonusConfig.BombSettings.ImplosionEffectDuration;
        private static float BombImplosionEffectForceGain => Match3GlobalEnvironment.Instance.BonusConfig.BombSettings.ImplosionEffectForceGain;
        private static float BonusCreationDelay => Match3GlobalEnvironment.Instance.Config.BonusCreationDelay;
        private static float BonusCreationTime => Match3GlobalEnvironment.Instance.Config.BonusCreationTime;
        /// <summary>
        /// Constants for the item rotation spring: damping, spring acceleration and the speed at
        /// which rotation stops.
        /// </summary>
        private const float ItemRotationDamping = 5f;
        private const float ItemRotationSpringAcceleration = 100f;
        private const float ItemRotationStopSpeed = 10f;

        private int tick;
        private int numFlyingKeys;
        private List<SubscribedAdaptiveHint> subscribedAdaptiveHints;
        MatchesCompliment matchesCompliment;
        WonCompliment wonCompliment;

        public bool IsHelperIntensityInvalidated { get; private set; }

        /// <summary>
        /// Writing a value clears IsHelperIntensityInvalidated, so the flag stays true only until
        /// someone assigns a fresh intensity.
        /// </summary>
        public float HelperIntensity
        {
            get => helperIntensity;
            set
            {
                IsHelperIntensityInvalidated = false;
                helperIntensity = value;
            }
        }

        /// <summary>
        /// Returns true when the kind is in the allowed list or when any spawner cell has a
        /// SpawnerExtra entry whose spawn kind resolves to that item kind; with no match in either
        /// place, the result is false.
        /// </summary>
        public bool IsItemKindAllowed(ItemKind kind)
        {
            if (allowedItems.Contains(kind))
            {
                return true;
            }
            var spawnersInCells = spawns.Select(GetCell);
            foreach (var cell in spawnersInCells)
            {
                // A cell listed as a spawn position may lack a SpawnerExtra; such cells are
                // skipped rather than treated as an error.
                if (!CellExtraFactory.TryGet<SpawnerExtra>(cell.Extras, out var extra))
                    continue;

                // TryGetItem filters out spawn entries that are not items before comparing kinds.
                if (extra.Entries.Exists(data => data.SpawnKind.TryGetItem(out var itemKind) && itemKind == kind))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the allowed list with one kind per character: the three accented characters map
        /// to ItemMarble9 to ItemMarble11, and a digit n maps to ItemMarble1 plus n-1, so "1236"
        /// gives marbles 1, 2, 3 and 6. Any other character throws, which leaves the list partly
        /// filled.
        /// </summary>
        public void SetAllowedItems(string itemChars)
        {
            allowedItems.Clear();
            foreach (var c in itemChars)
            {
                switch (c)
                {
                    case 'à':
                        allowedItems.Add(ItemKind.ItemMarble9);
                        break;
                    case 'á':
                        allowedItems.Add(ItemKind.ItemMarble10);
                        break;
                    case 'â':
                        allowedItems.Add(ItemKind.ItemMarble11);
                        break;
                    default:
                        if (int.TryParse(c.ToString(), out int itemNum))
                        {
                            // The clamp turns '0' into ItemMarble1. This arithmetic relies on the
                            // marble kinds being consecutive enum values, so '7' gives ItemMarble1
                            // + 6 = ItemMarble7.
                            allowedItems.Add(ItemKind.ItemMarble1 + (itemNum.Clamp(1, 11) - 1));
                        }
                        else
                        {
                            throw new Lime.Exception($"Can't convert char \"{c}\" to ItemKind.");
                        }
                        break;
                }
            }

            // The final list also becomes the spawner default, so SpawnerExtra sees the same set
            // as this board.
            SpawnerExtra.SetDefault(allowedItems);
        }

        public void EnableTestMode()
        {
            // Clearing testModeFrameRandom drops any random source left from an earlier run in
            // test mode.
            isTestMode = true;
            testModeFrameRandom = null;
        }

        public MysteryBagSpawnSet MysteryBagSpawns;

        private bool isTestMode;
        private Random testModeFrameRandom;

        private bool IsInPowerUpMode(PowerUpType powerUp)
        {
            // True only when a mode is set and it equals the given type; with no mode set, the
            // result is false.
            return PowerUpMode != null && PowerUpMode.Value == powerUp;
        }

        /// <returns>True if powerUp is entering mode, False - if powerup mode is canceled </returns>
        public bool TogglePowerUpMode(Match3.Game.Common.Components.PowerUps.PowerUp powerUp)
        {
            if (IsInPowerUpMode(powerUp.LegacyType))
            {
                ActivePowerUp.Deactivate();
                ActivePowerUp = null;
            }
            else if (RunningPowerUp != PowerUpType.None)
            {
                return false;
            }
            else
            {
                ActivePowerUp = powerUp;
            }

            // Reached on both the deactivate path and the activate path, so the returned value
            // says which of the two happened.
            return TogglePowerUpMode(powerUp.LegacyType);
        }

        /// <summary>
        /// Flips between off and the given type; if a different type was active, it switches
        /// straight to the new one and returns true.
        /// </summary>
        public bool TogglePowerUpMode(PowerUpType powerUp)
        {
            PowerUpMode = IsInPowerUpMode(powerUp) ? (PowerUpType?) null : powerUp;
            return PowerUpMode != null;
        }

        /// <summary>
        /// Does nothing unless the current mode is exactly this type, so a call for a type that is
        /// not active leaves the other mode in place.
        /// </summary>
        public void DisablePowerUpMode(PowerUpType powerUp)
        {
            if (IsInPowerUpMode(powerUp))
            {
                PowerUpMode = null;
                ActivePowerUp = null;
            }
        }

        /// <summary>
        /// These queries forward to the mechanic managers, which exist only between Attach and
        /// LightDetach.
        /// </summary>
        public bool HasIdleCrawler(IntVector2 position) => crawlerManager.IsIdleCrawler(position);

        public bool HasIdleWalker(IntVector2 position) => walkerManager.IsIdleWalker(position);

        public bool HasMovingWalkers() => walkerManager.ContainsActiveWalkers;

        public bool IsInfinitySlicesAlive(IntVector2 position) => infinitySlicesManager.IsMechanicAlive(position);

        /// <summary>
        /// Explicit interface members expose the public BoardMonitor and its state to the
        /// interfaces; the state lookup needs BoardMonitor to be set.
        /// </summary>
        IMatch3BoardMonitor IMatch3BoardMonitorContext.BoardMonitor => BoardMonitor;

        Match3HostController.State IMatch3EventReactionStrategy.IEnvironment.BoardState => BoardMonitor.BoardState;

        public PlayBoard(int version) : base(version)
        {
            // Default allowed marbles are kinds 1, 2, 3 and 6 until SetAllowedItems is called
            // again.
            SetAllowedItems("1236");
            MatchedMarbles = new int[11];

            tornados = new List<Tornado>();
            cellScores = new List<CellScore>();

            movesFinder = new MovesFinder(this);
            blockerBombs = new List<Item>();

            matchProcessor = new MatchProcessor(this);
            DefaultMatchTipTimer = Match3GlobalEnvironment.Instance.Config.MatchTipTimer;
            // After each moves search, this handler collects adaptive-hint targets that the board
            // could currently show and that BoardMonitor does not yet track. Combo and swap-based
            // targets are looked for only when moves exist, while bonus targets come from every
            // item on the board. With no monitor, it does nothing.
            OnAllMovesFound += (hasMoves) =>
            {
                if (BoardMonitor == null)
                {
                    return;
                }

                HashSet<AdaptiveHintTargets> toAdd = new HashSet<AdaptiveHintTargets>();
                
                if (hasMoves && TryFindCombos(out var foundCombos))
                {
                    // Each found combo is classified by the item kinds at its two ends, so combo
                    // targets depend on the pair of kinds at both cells.
                    foreach (var (key, combo) in foundCombos)
                    {
                        ItemKind kind1 = GetCell(combo.LeftTop).Item.kind;
                        ItemKind kind2 = GetCell(combo.RightBottom).Item.kind;

                        if (AdaptiveHintType.TryGetComboTarget(kind1, kind2, out var target) &&
                            !BoardMonitor.MissingBonusTimes.ContainsKey(target))
                        {
                            toAdd.Add(target);
                        }
                    }
                }

                foreach (var cell in EnumerateCells())
                {
                    var kind = cell.Item?.kind;

                    // Items locked by a longboard are skipped, so a bonus held in such a cell does
                    // not create a hint target.
                    if (kind != null &&
                        !cell.isLockedByLongboard &&
                        AdaptiveHintType.TryGetBonusTarget(kind.Value, out var target) &&
                        !BoardMonitor.MissingBonusTimes.ContainsKey(target))
                    {
                        toAdd.Add(target);
                    }
                }

                if (hasMoves &&
                    !BoardMonitor.MissingBonusTimes.ContainsKey(AdaptiveHintTargets.Butter) &&
                    movesFinder.FoundMoves.Any(CanSwapForButter))
                {
                    toAdd.Add(AdaptiveHintTargets.Butter);
                }

                if (hasMoves &&
                    !BoardMonitor.MissingBonusTimes.ContainsKey(AdaptiveHintTargets.MatchAround) &&
                    movesFinder.FoundMoves.Any(CanSwapForMatchAround))
                {
                    toAdd.Add(AdaptiveHintTargets.MatchAround);
                }

                // The set keeps each target once and the ContainsKey checks skip targets already
                // tracked; all new targets are added in one Change call, each with a starting time
                // of 0.
                if (toAdd.Count > 0)
                {
                    BoardMonitor.Change(editor =>
                    {
                        foreach (var target in toAdd)
                        {
                            editor.MissingBonusTimes.Add(target, 0);
                        }
                    });
                }
            };
            
            // A hard reset sets every item's highlight timer to zero, so all blinking restarts in
            // phase at the start of a turn.
            void HardResetMatchHighlightTimer()
            {
                foreach (var item in EnumerateItems())
                {
                    item.matchHighlightTimer = 0;
                }
            }

            // A soft reset keeps each timer's phase within one blink period: at 2 blinks per
            // second the period is 0.5, so a timer at 1.3 becomes 0.3.
            void SoftResetMatchHighlightTimer()
            {
                float period = 1 / Match3GlobalEnvironment.Instance.Config.MatchHighlightBlinksPerSec;
                foreach (var item in EnumerateItems())
                {
                    item.matchHighlightTimer %= period;
                }
            }
            
            // The highlight widgets are created once here and reused, each on its own board layer.
            selectedCellHighlight = CreateEffect("SelectedCellHighlight", BoardLayer.CellSelection);
            comboHighlight = CreateEffect("ComboBorder", BoardLayer.ComboBorder);
            // The combo border's shadow child is moved to a separate layer from the border itself.
            comboHighlight["Back_Shadow"].Layer = BoardLayerResolver.Resolve(BoardLayer.ComboBorderShadow);
            // Parked far outside the board in its Hidden animation until a combo position is set.
            comboHighlight.Position = new Vector2(-1000);
            comboHighlight.RunAnimation("Hidden");
            
            waffleAnimTemplates = new Widget[]
            {
                BoardAnimsFrame.TryFind<Widget>("MoldAnimated1"),
                BoardAnimsFrame.TryFind<Widget>("MoldAnimated2"),
                BoardAnimsFrame.TryFind<Widget>("MoldAnimated3")
            };

            // Colorizing is set up only for a positive turn count; zero or a negative value turns
            // it off.
            int flashBombColorizeEach = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings.TurnsToColorize;
            if (flashBombColorizeEach > 0)
            {
                SetupFlashBombColorize(flashBombColorizeEach);
            }

            projectileManager = new ProjectileManager(BoardAnimsFrame);

            // The config flag decides which reset runs at the start of both real and dummy turns;
            // only one of the two is ever subscribed.
            if (Match3GlobalEnvironment.Instance.Config.MatchHighlightSoftReset)
            {
                OnBeginTurn += SoftResetMatchHighlightTimer;
                OnBeginDummyTurn += SoftResetMatchHighlightTimer;
            }
            else
            {
                OnBeginTurn += HardResetMatchHighlightTimer;
                OnBeginDummyTurn += HardResetMatchHighlightTimer;
            }
        }

        /// <summary>
        /// The base attach runs first so Frame is set before the resolver is built from it and the
        /// tasks are added to it.
        /// </summary>
        public override void Attach(Frame frame)
        {
            base.Attach(frame);

            cellRaceResolver = new CellRaceResolver(frame);
            // Receives whatever coverFoldManager holds at this point.
            kiteAnalyzer = new KiteAnalyzer(this, coverFoldManager);

            subscribedAdaptiveHints = new List<SubscribedAdaptiveHint>();
            foreach (var adaptiveHint in Match3GlobalEnvironment.Instance.AdaptiveHintsConfig.AdaptiveHintTypes)
            {
                // The subscriptions are kept in the wrapper so LightDetach can cancel them; both
                // the appearance and availability conditions call the same CheckToShowAdaptiveHint
                // check.
                var subscribedHint = new SubscribedAdaptiveHint(adaptiveHint);
                subscribedAdaptiveHints.Add(subscribedHint);

                adaptiveHint.AppearanceConditions.Subscribe(
                    out subscribedHint.appearanceSubscription, CheckToShowAdaptiveHint, this);

                adaptiveHint.AvailabilityConditions.Subscribe(
                    out subscribedHint.availabilitySubscription, CheckToShowAdaptiveHint, this);
            }

            // The board monitor time routine and the adaptive hints routine share one tag, so a
            // single StopByTag ends both.
            Frame.Tasks.Add(ValidateKiteFlightRoutine, validateKiteTaskTag);
            Frame.Tasks.Add(UpdateBoardMonitorTimeRoutine, hintTaskTag);
            Frame.Tasks.Add(AdaptiveHintsRoutine, hintTaskTag);

            // The matches compliment is initialized right away; the won compliment is only
            // constructed here.
            matchesCompliment = new MatchesCompliment(this, Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/MatchCompliments"));
            matchesCompliment.Initialize();
            wonCompliment = new WonCompliment(this, Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/WonCompliments"));
        }

        public override void LightDetach()
        {
            // Routines are stopped first, so none of them runs against a manager that is about to
            // be disposed.
            Frame.Tasks.StopByTag(validateKiteTaskTag);
            Frame.Tasks.StopByTag(hintTaskTag);

            foreach (var adaptiveHint in subscribedAdaptiveHints)
            {
                adaptiveHint.appearanceSubscription.Unsubscribe();
                adaptiveHint.availabilitySubscription.Unsubscribe();
            }
            subscribedAdaptiveHints.Clear();

            // Each field is passed by ref so the helper can both dispose the manager and clear the
            // field.
            Disposable.SafeDisposeAndFree(ref SpawnerMechanicsManager);
            Disposable.SafeDisposeAndFree(ref crawlerManager);
            Disposable.SafeDisposeAndFree(ref walkerManager);
            Disposable.SafeDisposeAndFree(ref coverFoldManager);
            Disposable.SafeDisposeAndFree(ref plagueManager);
            Disposable.SafeDisposeAndFree(ref movingHardTrashManager);
            Disposable.SafeDisposeAndFree(ref infinitySlicesManager);
            Disposable.SafeDisposeAndFree(ref cellRaceResolver);
            Disposable.SafeDisposeAndFree(ref projectileManager);
            Disposable.SafeDisposeAndFree(ref linkedBrickManager);
            Disposable.SafeDisposeAndFree(ref syncLinkedBrickManager);
            Disposable.SafeDisposeAndFree(ref colorDamagerManager);
            Disposable.SafeDisposeAndFree(ref mechanicsLinker);
            // The base detach comes last, after all state that depends on the frame has been
            // released.
            base.LightDetach();
        }

        private void SetupFlashBombColorize(int colorizePerTurns) {
            // Flash bombs already on the board and each one spawned later are tracked; after
            // every real turn they age and are recoloured when due.
            this.colorizePerTurns = colorizePerTurns;
            // TryFlashBombColorize runs as a soft task, and each bonus spawned later is offered to
            // TryAddFlashBombColorize.
            softTasks.Add(TryFlashBombColorize);
            OnBonusSpawned += TryAddFlashBombColorize;
            OnEndTurn += () => {
                // The turn count rises before the update, so a bomb that reaches its count is
                // handled in the same end of turn.
                IncrementFlashBombColorizeTurns();
                UpdateFlashBombColorize();
            };
        }

        /// <summary>
        /// When compliments are unavailable, an empty enumerator is returned, so callers can
        /// iterate the result without a null check; the parameter, not the field of the same name,
        /// is passed on.
        /// </summary>
        public IEnumerator<object> ShowMatchesComplimentRoutine(int comboCounter)
        {
            if (!IsMatchesComplimentsAvailable())
            {
                return Enumerable.Empty<object>().GetEnumerator();
            }
            
            return matchesCompliment.ShowRoutine(comboCounter);
        }

        /// <summary>
        /// Same empty-enumerator fallback as the show routine.
        /// </summary>
        public IEnumerator<object> HideMatchComplimentRoutine()
        {
            if (!IsMatchesComplimentsAvailable())
            {
                return Enumerable.Empty<object>().GetEnumerator();
            }
            
            return matchesCompliment.HideRoutine();
        }

        /// <summary>
        /// Unlike the routine version, this uses the board's own comboCounter field.
        /// </summary>
        public void ShowMatchesCompliment()
        {
            if (IsMatchesComplimentsAvailable())
            {
                matchesCompliment.Show(comboCounter);
            }
        }

        public void HideMatchesCompliment()
        {
            if (IsMatchesComplimentsAvailable())
            {
                matchesCompliment.Hide();
            }
        }

        /// <summary>
        /// Both won compliment routines follow the same pattern: an empty enumerator when
        /// unavailable, otherwise the compliment's own routine.
        /// </summary>
        public IEnumerator<object> ShowWonComplimentRoutine()
        {
            if (!IsWonComplimentsAvailable())
            {
                return Enumerable.Empty<object>().GetEnumerator();
            }
            
            return wonCompliment.ShowRoutine();
        }

        public IEnumerator<object> HideWonComplimentRoutine()
        {
            if (!IsWonComplimentsAvailable())
            {
                return Enumerable.Empty<object>().GetEnumerator();
            }
            
            return wonCompliment.HideRoutine();
        }

        /// <summary>
        /// These immediate show and hide calls do nothing when won compliments are unavailable.
        /// </summary>
        public void ShowWonCompliment()
        {
            if (IsWonComplimentsAvailable())
            {
                wonCompliment.Show();
            }
        }

        public void HideWonCompliment()
        {
            if (IsWonComplimentsAvailable())
            {
                wonCompliment.Hide();
            }
        }
    }
}
