/*
 * Holds the full mutable state of one board square: the item it carries, its current and original
 * blocker, its spawner sequence, fall and slide settings, teleport links, and many timers and
 * flags read by the game logic. Most mechanic checks resolve either through the cell's Content or
 * through a Reserved blocker or item paired with a matching entry in Extras, unless a
 * CoverFoldExtra hides it. Cells can be chained into an intrusive doubly linked list through
 * ListPrev and ListNext, and the caller holds the head. Damage is queued as timed entries:
 * UpdateDamageTime counts them down and TryPopExpiredDamage drains them one at a time. Separately,
 * damageTaken records which reasons already hit the cell until ClearTakenDamage is called.
 */
namespace Match3.Game
{
	using System;
	using System.Collections.Generic;
	using Common.Extra;
	using EntriesDescription = Match3.Game.Common.Extra.EntriesDescription;
	using Extensions;
	using Lime;
	using Mechanics;

	public class Cell
	{
		/// <summary>
		/// Backing field for Item; assign through the property so the item's back-reference to this
		/// cell stays in step.
		/// </summary>
		private Item item;
		public CellState state;
		public int sideFall;
		public bool spawner;
		internal ItemKind previousSpawn1;
		internal ItemKind previousSpawn2;
		public float spawnerOutputSpeed;
		public bool swapTarget;
		public IntVector2 direction;
		public float timer = 0f;
		public CellBlocker blocked;
		/// <summary>
		/// Blocker the cell started with; compared with blocked for waffle fullness and waffle hit
		/// points, and read by the IsOriginally checks.
		/// </summary>
		public CellBlocker originallyBlocked;
		public IBlockerTarget BlockerTarget;
		public bool cornerstoneTarget;
		public bool cornerstoneSpawner;
		/// <summary>
		/// LockFromFalling only raises this value and never shortens it.
		/// </summary>
		public float lockedFromFallingTimer = 0f;
		public float lockedFromIdleFallingTimer = 0f;
		public int blockedByTornado;
		public TeleportVisual teleportVisualEnter;
		public TeleportVisual teleportVisualExit;
		public bool teleportSpawner;
		public bool flag;
		public Widget iceVisual;
		public int iceVisualState;
		public bool matchProcessing;
		public Vector2 flyingOffset = Vector2.Zero;
		public bool isSqueezed;
		public bool reservedForShuffle;
		public float spiralDyingSpeed;
		public float iceCubeAppearDelay;
		public bool isLockedByLongboard;
		public bool hasButter;
		public Waffle waffle;
		public float ShakeEffectTimer;
		public Vector2 ShakeEffectForce;
		public float ShakeEffectTime;
		public readonly int X;
		public readonly int Y;
		public Widget waffleVisual;
		public int DesertClearedTick;

		/// <summary>
		/// Intrusive list links. The head's ListPrev points at the head itself rather than null, so
		/// IsInList is true for every member and false only after RemoveFromList.
		/// </summary>
		public Cell ListPrev;
		public Cell ListNext;

		public Item Item
		{
			get => item;
			// Setting a non-null item points that item's cell field back here; setting null leaves
			// the previous item's cell field untouched.
			set
			{
				item = value;
				if (item != null)
				{
					item.cell = this;
				}
			}
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly, so reference fields such as Content, Extras,
		/// the damage collections, spawnedKinds and the list links are shared with the original;
		/// only Item is cloned and re-pointed at the copy.
		/// </summary>
		internal Cell Clone()
		{
			var result = (Cell)MemberwiseClone();
			if (this.Item != null)
			{
				result.Item = this.Item.Clone();
				result.Item.cell = result;
			}
			return result;
		}

		/// <summary>
		/// Drops every SpawnerExtra from Extras and disposes the current iterator when it is
		/// disposable; SpawnIterator keeps its reference until the overload replaces it.
		/// </summary>
		public void ResetSpawnerSequence()
		{
			Extras.RemoveAll<SpawnerExtra>();
			(SpawnIterator as IDisposable)?.Dispose();
		}

		/// <summary>
		/// Clears the old sequence first, then registers the new extra and builds a fresh iterator
		/// from it; a null extra leaves SpawnIterator null.
		/// </summary>
		public void ResetSpawnerSequence(ISpawnResolver spawnResolver, SpawnerExtra spawnerExtra)
		{
			ResetSpawnerSequence();
			Extras.Add(spawnerExtra);
			SpawnIterator = spawnerExtra?.GetEnumerator(spawnResolver);
		}

		public IEnumerator<EntriesDescription.SpawnKind> SpawnIterator { get; private set; }

		public IntVector2 Coordinate => new IntVector2(X, Y);

		public IntVector2 Position;

		public int TeleportFlag;
		public int FallRow;
		public bool KeyIncoming;
		public bool DyingWaffle;
		public bool DyingMatchAround;
		public Action SpawnedCustom;
		public bool IsObstacle => blocked == CellBlocker.Obstacle;
		public bool IsChained => blocked == CellBlocker.Chain;

		/// <summary>
		/// Each of these mechanic checks is true when Content reports the mechanic, or when the
		/// cell has a Reserved blocker plus the matching extra and no CoverFoldExtra hides it.
		/// </summary>
		public bool IsSurpriseBox =>
			MechanicFactory.IsSurpriseBox(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<SurpriseBoxExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsMatchAround =>
			MechanicFactory.IsMatchAround(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<MatchAroundExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsHoodedQuadSlices =>
			MechanicFactory.IsHoodedQuadSlices(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<HoodedQuadSlicesExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsColorQuadSlices =>
			MechanicFactory.IsColorQuadSlices(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<ColorQuadSlicesExtra>() && !Extras.Contains<CoverFoldExtra>());
		/// <summary>
		/// The trash checks look for a Reserved item kind instead of a Reserved blocker.
		/// </summary>
		public bool IsTrash =>
			MechanicFactory.IsTrash(Content) ||
			(item?.kind == ItemKind.Reserved && Extras.Contains<TrashExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsTrashInnateLevelOne =>
			MechanicFactory.IsTrashInnateLevelOne(Content) ||
			(item?.kind == ItemKind.Reserved && Extras.Contains<TrashInnateLevelOneExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsTrashInnateLevelTwo =>
			MechanicFactory.IsTrashInnateLevelTwo(Content) ||
			(item?.kind == ItemKind.Reserved && Extras.Contains<TrashInnateLevelTwoExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsTrashPack =>
			MechanicFactory.IsTrashPack(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<TrashPackExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsCrawlerArea =>
			MechanicFactory.IsCrawlerArea(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<CrawlerAreaExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsIce => blocked == CellBlocker.IceCube1 || blocked == CellBlocker.IceCube2 || blocked == CellBlocker.IceCube3;
		public bool IsGravityCap =>
			MechanicFactory.IsGravityCap(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<GravityCapExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsHardQuadSlices =>
			MechanicFactory.IsHardQuadSlices(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<HardQuadSlicesExtra>() && !Extras.Contains<CoverFoldExtra>());
		public bool IsHardBrick =>
			MechanicFactory.IsHardBrick(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<HardBrickExtra>() && !Extras.Contains<CoverFoldExtra>());

		public bool IsGalantine => blocked == CellBlocker.Galantine1 || blocked == CellBlocker.Galantine2 || blocked == CellBlocker.Galantine3 || blocked == CellBlocker.Galantine4 || blocked == CellBlocker.Galantine5;
		public bool IsOriginallyGalantine => originallyBlocked == CellBlocker.Galantine1 || originallyBlocked == CellBlocker.Galantine2 || originallyBlocked == CellBlocker.Galantine3 || originallyBlocked == CellBlocker.Galantine4 || originallyBlocked == CellBlocker.Galantine5;
		public bool IsGalantineEgg => blocked == CellBlocker.Galantine1Egg || blocked == CellBlocker.Galantine2Egg || blocked == CellBlocker.Galantine3Egg || blocked == CellBlocker.Galantine4Egg || blocked == CellBlocker.Galantine5Egg;
		public bool IsOriginallyGalantineEgg => originallyBlocked == CellBlocker.Galantine1Egg || originallyBlocked == CellBlocker.Galantine2Egg || originallyBlocked == CellBlocker.Galantine3Egg || originallyBlocked == CellBlocker.Galantine4Egg || originallyBlocked == CellBlocker.Galantine5Egg;
		/// <summary>
		/// Unlike the checks above, a CoverFoldExtra does not hide plague.
		/// </summary>
		public bool IsPlague =>
			MechanicFactory.IsPlague(Content) ||
			(blocked == CellBlocker.Reserved && Extras.Contains<PlagueExtra>());

		public bool IsItemFrozen
		{
			get
			{
				// Frozen when the cell is ice, a gravity cap, galantine or galantine egg, carries
				// a GravityCapExtra, or is locked. A chain freezes it unless its BlockerTarget is
				// missing, or is at level 1 or below and dies with the item.
				if (IsIce ||
					IsGravityCap ||
					IsGalantine ||
					IsGalantineEgg ||
					(IsChained && !(BlockerTarget == null || (BlockerTarget.Level <= 1 && BlockerTarget.DieWithItem))) ||
					Extras.Contains<GravityCapExtra>())
				{
					return true;
				}
				return blocked == CellBlocker.Lock;
			}
		}

		public bool IsWaffle => blocked == CellBlocker.WaffleEmpty || blocked == CellBlocker.Waffle1 || blocked == CellBlocker.Waffle2 || blocked == CellBlocker.Waffle3;
		/// <summary>
		/// Compares the current and original blocker only, so it is also true for any cell whose
		/// blocker never changed, waffle or not.
		/// </summary>
		public bool IsWaffleFull => blocked == originallyBlocked;
		/// <summary>
		/// Difference of the underlying enum values of the original and current blocker; 0 when the
		/// cell is not a waffle.
		/// </summary>
		public int GetWaffleHitPointsLeft => IsWaffle ? (int)originallyBlocked - (int)blocked : 0;
		public bool IsSpawnInversed { get; set; }
		public bool IsCornerstoneTargetInversed { get; set; }

		public int GetIceHitPoints()
		{
			switch (blocked)
			{
				case CellBlocker.IceCube1: return 1;
				case CellBlocker.IceCube2: return 2;
				case CellBlocker.IceCube3: return 3;
				default: return 0;
			}
		}

		public int GetGravityCapHitPoints()
		{
			// Reads the level from BlockerTarget only when Content is a gravity cap, so a cap
			// known only through GravityCapExtra yields 0.
			return MechanicFactory.IsGravityCap(Content) && BlockerTarget != null ? BlockerTarget.Level : 0;
		}

		/// <summary>
		/// A galantine and its egg form share levels 1 to 5; pass originally to read the starting
		/// blocker instead of the current one.
		/// </summary>
		public int GetGalantineHitPoints(bool originally = false)
		{
			switch (originally ? originallyBlocked : blocked)
			{
				case CellBlocker.Galantine1:
				case CellBlocker.Galantine1Egg:
					return 1;

				case CellBlocker.Galantine2:
				case CellBlocker.Galantine2Egg:
					return 2;

				case CellBlocker.Galantine3:
				case CellBlocker.Galantine3Egg:
					return 3;

				case CellBlocker.Galantine4:
				case CellBlocker.Galantine4Egg:
					return 4;

				case CellBlocker.Galantine5:
				case CellBlocker.Galantine5Egg:
					return 5;

				default:
					return 0;
			}
		}

		public int GetChainHitPoints()
		{
			// Same rule as GetGravityCapHitPoints, applied to chains: Content must be a chain and
			// BlockerTarget must exist, otherwise the result is 0.
			return MechanicFactory.IsChain(Content) && BlockerTarget != null ? BlockerTarget.Level : 0;
		}

		/// <summary>
		/// Steps a galantine up one level and wraps 5 back to 1, staying within the plain or egg
		/// family; any other blocker maps to None.
		/// </summary>
		public static CellBlocker IncreaseGalantine(CellBlocker blocker)
		{
			switch (blocker)
			{
				case CellBlocker.Galantine1: return CellBlocker.Galantine2;
				case CellBlocker.Galantine2: return CellBlocker.Galantine3;
				case CellBlocker.Galantine3: return CellBlocker.Galantine4;
				case CellBlocker.Galantine4: return CellBlocker.Galantine5;
				case CellBlocker.Galantine5: return CellBlocker.Galantine1;
				case CellBlocker.Galantine1Egg: return CellBlocker.Galantine2Egg;
				case CellBlocker.Galantine2Egg: return CellBlocker.Galantine3Egg;
				case CellBlocker.Galantine3Egg: return CellBlocker.Galantine4Egg;
				case CellBlocker.Galantine4Egg: return CellBlocker.Galantine5Egg;
				case CellBlocker.Galantine5Egg: return CellBlocker.Galantine1Egg;
			}
			return CellBlocker.None;
		}

		/// <summary>
		/// Steps down one level. Level 1 has no lower step, so like every non-galantine blocker it
		/// maps to None.
		/// </summary>
		public static CellBlocker DecreaseGalantine(CellBlocker blocker)
		{
			switch (blocker)
			{
				case CellBlocker.Galantine2: return CellBlocker.Galantine1;
				case CellBlocker.Galantine3: return CellBlocker.Galantine2;
				case CellBlocker.Galantine4: return CellBlocker.Galantine3;
				case CellBlocker.Galantine5: return CellBlocker.Galantine4;
				case CellBlocker.Galantine2Egg: return CellBlocker.Galantine1Egg;
				case CellBlocker.Galantine3Egg: return CellBlocker.Galantine2Egg;
				case CellBlocker.Galantine4Egg: return CellBlocker.Galantine3Egg;
				case CellBlocker.Galantine5Egg: return CellBlocker.Galantine4Egg;
			}
			return CellBlocker.None;
		}

		public bool CanSpreadButterHere()
		{
			// Valid targets are walkers, unblocked cells, and gravity caps or chains with fewer
			// than 2 hit points; a chain also needs no GravityCapExtra. A cap detected only
			// through its extra reports 0 hit points and so passes.
			bool isCellValid = MechanicFactory.IsWalker(Content) ||
				(IsGravityCap && GetGravityCapHitPoints() < 2) ||
				(IsChained && GetChainHitPoints() < 2 && !Extras.Contains<GravityCapExtra>()) ||
				blocked == CellBlocker.None;

			// Mechanics that forbid butter to spread near
			bool nearMechanicIsNotValid = item != null && (item.kind.IsTrash() || item.kind == ItemKind.Reserved) ||
				MechanicFactory.IsPad(Content) ||
				MechanicFactory.IsTrash(Content) ||
				MechanicFactory.IsHardTrash(Content) ||
				MechanicFactory.IsMovingHardTrash(Content) ||
				MechanicFactory.IsTrashInnateLevelOne(Content);

			// For example, an unblocked cell whose item kind is Reserved passes the first test but
			// is rejected by the second.
			return isCellValid && !nearMechanicIsNotValid;
		}

		public bool IsDying => state == CellState.Dying || state == CellState.DyingSpecial || state == CellState.DyingSpiral;

		public Cell(int x, int y)
		{
			X = x;
			Y = y;
		}

		public float ZoomInFactor { get; set; } = 1f;

		internal Direction currentFallSource = Direction.Up;

		public Direction FallDirection = Direction.Down;
		public Directions FallSources = Directions.Up;
		public Diagonals LeftSlideSources = Diagonals.RightTop;
		public Diagonals RightSlideSources = Diagonals.LeftTop;
		public int LockColor = -1;
		internal Queue<ItemKind> spawnedKinds = new Queue<ItemKind>();
		public ICellContent Content = new CompositeCellContent();
		public List<ICellExtraData> Extras = new List<ICellExtraData>();

		public IntVector2 teleportTarget = LogicBoard.InvalidCell;
		public IntVector2 teleportSource = LogicBoard.InvalidCell;
		public bool isTargetTeleportVisible = true;
		public bool isSourceTeleportVisible = true;
		public bool isLongboardExclusive = true;
		/// <summary>
		/// Keeps the larger of the current and requested times, so a call can extend the lock but
		/// never shorten it; the default float.MaxValue locks practically indefinitely.
		/// </summary>
		public void LockFromFalling(float time = float.MaxValue)
		{
			lockedFromFallingTimer = Mathf.Max(lockedFromFallingTimer, time);
		}

		/// <summary>
		/// Pushes this cell to the front. With A as head, adding B sets A.ListPrev to B, B.ListNext
		/// to A, B.ListPrev to B, and head to B.
		/// </summary>
		public void AddToList(ref Cell head)
		{
			if (head != null)
			{
				head.ListPrev = this;
			}
			ListNext = head;
			ListPrev = this;
			head = this;
		}

		/// <summary>
		/// Precondition: this cell is in the list that head starts, so a non-head cell has a real
		/// predecessor in ListPrev. Removing the head promotes ListNext and makes it self-linked
		/// through ListPrev, which keeps the head marker.
		/// </summary>
		public void RemoveFromList(ref Cell head)
		{
			if (head == this)
			{
				head = ListNext;
				if (head != null)
				{
					head.ListPrev = head;
				}
			}
			else
			{
				ListPrev.ListNext = ListNext;
				if (ListNext != null)
				{
					ListNext.ListPrev = ListPrev;
				}
			}
			// Clearing both links makes IsInList false.
			ListPrev = null;
			ListNext = null;
		}

		public bool IsInList => ListPrev != null;

		public override string ToString()
		{
			return $"Cell ({X}, {Y})";
		}

		// pending damage
		public class Damage
		{ 
			/// <summary>
			/// Time left until the damage fires; UpdateDamageTime counts it down, and the entry is
			/// ready once it reaches 0 or below.
			/// </summary>
			public float Timer;
			internal DamageReason Reason;
			internal BreakType Attribute;
			public bool WithButter;
		}

		/// <summary>
		/// Counts only cell-wide entries; damage queued with AutoBreakIntercellular does not make
		/// this true.
		/// </summary>
		public bool DamagePending => pendingDamage.Count > 0;
		private readonly List<Damage> pendingDamage = new List<Damage>();
		/// <summary>
		/// Damage keyed by its anchor direction, one list per direction; these lists stay in the
		/// dictionary even after they empty.
		/// </summary>
		private readonly Dictionary<Direction, List<Damage>> pendingIntercellularDamage = new Dictionary<Direction, List<Damage>>();

		/// <summary>
		/// Replaces every cell-wide pending entry with a single new one; intercellular entries are
		/// kept.
		/// </summary>
		internal void SetAutoBreakTimer(float time, DamageReason damageReason, BreakType type = BreakType.Default, bool butter = false)
		{
			pendingDamage.Clear();
			AutoBreak(time, damageReason, type, butter);
		}

		// the same as SetAutoBreakTimer but keep already pending break times (uses in teleports)
		internal void AutoBreak(float time, DamageReason damageReason, BreakType type = BreakType.Default, bool butter = false)
		{
			pendingDamage.Add(new Damage { Timer = time, Reason = damageReason, Attribute = type, WithButter = butter });
		}

		internal void AutoBreakIntercellular(float time, DamageReason damageReason, Direction anchor, BreakType type = BreakType.Default)
		{
			pendingIntercellularDamage.AppendValueCollectionOrCreate(anchor, new Damage
			{
				Timer = time,
				Reason = damageReason,
				Attribute = type,
			});
		}

		/// <summary>
		/// Reasons that already hit the cell; a HashSet records a repeated reason only once until
		/// ClearTakenDamage.
		/// </summary>
		private readonly HashSet<DamageReason> damageTaken = new HashSet<DamageReason>();

		/// <summary>
		/// Returns false when the reason was already taken. With UseRootDamageReason set, reasons
		/// sharing a root count as one, so a second child of the same root is refused.
		/// </summary>
		internal bool TryAddDamage(DamageReason reason) => damageTaken.Add(
			Match3GlobalEnvironment.Instance.Config.UseRootDamageReason
				? reason.RootReason
				: reason);

		internal bool ContainsDamage(DamageReason reason) => damageTaken.Contains(
			Match3GlobalEnvironment.Instance.Config.UseRootDamageReason
				? reason.RootReason
				: reason);

		internal void ClearTakenDamage() => damageTaken.Clear();

		public void ClearPendingDamage()
		{
			pendingDamage.Clear();
			pendingIntercellularDamage.Clear();
		}

		/// <summary>
		/// Returns the timer of the first cell-wide entry with this reason. It returns 0 when none
		/// matches, the same value an entry can hold right as it expires.
		/// </summary>
		internal float GetCellDamageTime(DamageReason reason)
		{
			foreach (var damage in pendingDamage)
			{
				if (damage.Reason == reason)
				{
					return damage.Timer;
				}
			}
			return 0f;
		}

		/// <summary>
		/// Counts every cell-wide and intercellular timer down by delta. Entries are not removed
		/// here, so timers can go negative until they are popped.
		/// </summary>
		public void UpdateDamageTime(float delta)
		{
			foreach (var damage in pendingDamage)
			{
				damage.Timer -= delta;
			}

			foreach (var ancheredDamage in pendingIntercellularDamage.Values)
			{
				foreach (var damage in ancheredDamage)
				{
					damage.Timer -= delta;
				}
			}
		}

		public bool TryPopExpiredDamage(out Damage damage)
		{
			return TryPopExpiredDamage(pendingDamage, out damage);
		}

		/// <summary>
		/// Scans anchors in dictionary order and pops at most one expired entry per call, so
		/// callers must repeat it to drain them all.
		/// </summary>
		public bool TryPopExpiredDamage(out Damage damage, out Direction anchor)
		{
			foreach (var (direction, anchoredDamage) in pendingIntercellularDamage)
			{
				if (TryPopExpiredDamage(anchoredDamage, out damage))
				{
					anchor = direction;
					return true;
				}
			}

			damage = null;
			anchor = Direction.Undefined;
			return false;
		}

		/// <summary>
		/// Use proper reason instances, do not compare reasons via Equals.
		/// </summary>
		public bool IsDamagePendingFromRoot(DamageReason reason)
		{
			var rootReason = reason?.RootReason;
			if (rootReason is null)
			{
				return false;
			}
			// Compares roots with ==, following the summary's rule; intercellular entries are not
			// checked.
			foreach (var damage in pendingDamage)
			{
				var checkedRootReason = damage.Reason.RootReason;
				if (checkedRootReason == rootReason)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes and returns the first entry whose timer is 0 or below; when several have
		/// expired, insertion order decides which one comes out.
		/// </summary>
		private static bool TryPopExpiredDamage(IList<Damage> source, out Damage damage)
		{
			for (int i = 0; i < source.Count; i++)
			{
				damage = source[i];
				if (damage.Timer <= 0)
				{
					source.RemoveAt(i);
					return true;
				}
			}
			damage = null;
			return false;
		}
	}
}
