/*
 * Builds the board mechanics kept in this part of the factory. They share a layered base that
 * values, takes and renders hits, a linked blocker that draws itself in quarters from a neighbour
 * mask, and several concrete blockers, a damager, a moving chip and a pad. Each constructor
 * registers one cell content per cell of Size. All cells share one cloned hit strategy unless
 * IsEachCellDamage is set, in which case each cell gets its own clone. A part's Hit event reaches
 * OnPartHit, which checks IsHitAllowed and calls HitParts to lower the level. BreakMechanic raises
 * MechanicBreak and passes RaiseBroken to the animation scheduler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cyvinix.Core1.Common.Animations;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private abstract partial class LayeredMechanic: Disposable, IMechanic
		{
			/// <summary>
			/// Scores a prospective effect per goal type: only registered part offsets inside
			/// localPositionsOfEffect count, the base values are summed over the levels that many
			/// hits would remove, and nested mechanics are folded in.
			/// </summary>
			public virtual Dictionary<GoalType, int> GetValueness(ISet<IntVector2> localPositionsOfEffect)
			{
				// Sums the table from the current Level downward; levels missing from the table
				// add 0. Example: Level 3, two iterations, table {3:10, 2:5} gives 10 + 5 = 15.
				int CalcValue(IReadOnlyDictionary<int, int> valueByLevel, int iterationCount)
				{
					var value = 0;
					for (var i = 0; i < iterationCount; i++)
					{
						value += valueByLevel.GetValueOrDefault(Level - i);
					}
					return value;
				}
				ThrowIfDisposed();
				// Despite its name this holds the overlapping part positions, not a count; it is
				// also what nested mechanics are asked about.
				var involvedPartsCount = Parts.Keys.ToHashSet();
				involvedPartsCount.IntersectWith(localPositionsOfEffect);
				if (involvedPartsCount.Count == 0)
				{
					// With no overlap the result is empty and nested mechanics are not consulted
					// either.
					return new Dictionary<GoalType, int>(0);
				}

				// Per-cell damage can remove one level per touched cell, capped by the damage
				// still possible: 3 possible hits and 2 touched cells give 2 iterations. Otherwise
				// a whole effect counts as a single hit.
				var possibleIterationCount = IsEachCellDamage ? GetCurrentPossibleDamageCount().Min(involvedPartsCount.Count) : 1;
				var valuenessByGoalType = new Dictionary<GoalType, int>
				{
					{ DamageBoosterProvider.AnyTargetGoalType, CalcValue(valueness, possibleIterationCount) },
					{ OwnGoalType ?? BarrierGoalType<int>.Id, CalcValue(goalValueness, possibleIterationCount) },
				};
				// Merging uses Math.Max, so a goal type reported by both this mechanic and a
				// nested one keeps the larger value, not the sum.
				for (int i = 0, count = nested.Count; i < count; i++)
				{
					var nestedValueness = nested[i].Mechanic.GetValueness(involvedPartsCount);
					valuenessByGoalType = valuenessByGoalType.MergeWith(nestedValueness, Math.Max);
				}
				return valuenessByGoalType;
			}

			/// <summary>
			/// Runs for every registered part's Hit event. A normal hit drops one level and a
			/// break-all hit drops to 0. Level is read again after HitParts, so the break follows
			/// the level HitParts leaves: at Level 1 a normal hit targets 0 and breaks with
			/// fromLevel 1.
			/// </summary>
			protected virtual bool OnPartHit(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				if (!IsHitAllowed(sender, hit))
				{
					return false;
				}
				var fromLevel = Level;
				var toLevel = hit.IsBreakAllLevels ? 0 : fromLevel - 1;
				HitParts(hit, fromLevel, toLevel, out var animation);
				if (Level <= 0)
				{
					BreakMechanic(fromLevel, animation);
				}
				return true;
			}
			/// <summary>
			/// CalcCenter caches the mean part offset on first use and nothing here resets it, so
			/// every part should be registered before the first position calculation.
			/// </summary>
			protected void RegisterPart(ICellContent part, IntVector2 offset = default)
			{
				part.Hit += OnPartHit;
				contentParts.Add(offset, part);
			}
			protected bool TryRunVisualState(int level)
			{
				return Animations.TryRunOrDefault(Visual, Animations.GetAnimationId(level));
			}
			/// <summary>
			/// Plays the fromLevel-to-toLevel transition at its Start marker and returns the
			/// animation so a break can wait on it.
			/// </summary>
			protected virtual bool TryRunVisualState(int fromLevel, int toLevel, out Animation? animation)
			{
				var animationId = Animations.GetAnimationId(fromLevel, toLevel);
				return Animations.TryRunOrDefault(Visual, animationId, "Start", out animation);
			}
			/// <summary>
			/// Placement comes from CalcPosition. Opacity is what the renderer reports for this
			/// mechanic at the computed position, applied to the given colour.
			/// </summary>
			protected virtual void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				CalcPosition(cellPosition, cellOffset, cellSize, Visual.Size, out var position, out var scale);
				Visual.Position = position;
				Visual.Scale = scale * scaleFactor;
				Visual.Color = color.Transparentify(renderer.GetOpacityFor(position, this));
				Visual.Layer = BoardLayerResolver.Resolve(BoardLayer);
			}
			/// <summary>
			/// Example with no parts: cell (2,3) gives centre (2.5,3.5); with zero cell offset,
			/// 80-unit cells and zero PositionOffset that is (200,280). A 2-cell-wide mechanic
			/// whose visual is 160 wide gets X scale 80*2/160 = 1, times AdditionalScale.
			/// </summary>
			protected void CalcPosition(Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 visualSize, out Vector2 position, out Vector2 scale)
			{
				var center = CalcCenter(cellPosition);
				position = new Vector2(
					(center.X + cellOffset.X) * cellSize.X + PositionOffset.X,
					(center.Y + cellOffset.Y) * cellSize.Y + PositionOffset.Y);
				scale = new Vector2(
					cellSize.X * Size.Width / visualSize.X * AdditionalScale.X,
					cellSize.Y * Size.Height / visualSize.Y * AdditionalScale.Y
				);
			}
			/// <summary>
			/// The base only raises MechanicHit and reports true; subclasses may override both.
			/// </summary>
			protected virtual bool RaisePartHit(MechanicHitData hitData)
			{
				MechanicHit?.Invoke(this, hitData);
				return true;
			}
			protected virtual SimpleRenderJob GetRenderJob(IntVector2 coordinate, Vector2 offset, byte? stencilValue)
			{
				// A mechanic at Level 0 gets priority one higher than an intact one at the same
				// coordinate and layer.
				var renderOrder = CalcRenderOrder(coordinate, offset, InteractionLayer);
				if (Level == 0)
				{
					renderOrder++;
				}
				return new SimpleRenderJob
				{
					Priority = renderOrder,
					BoardLayer = BoardLayer,
					StencilValue = stencilValue,
					Visual = Visual,
					Offset = offset
				};
			}
			/// <summary>
			/// Releases the visual, every registered part and every nested mechanic together.
			/// </summary>
			protected override void PerformDispose()
			{
				Visual.UnlinkAndDispose();
				contentParts.DisposeValuesAndClear();
				nested.DisposeAllAndClear();
			}
			protected Widget GetPartWidget(int partNumber)
			{
				// Part widgets are named by the prefix plus a two-digit number: part 3 looks up
				// prefix + "03", part 12 prefix + "12".
				return Visual.TryFind<Widget>($"{PartPrefix}{partNumber:00}");
			}
			protected void HideShadow()
			{
				// Does nothing when the visual has no shadow widget.
				if (Visual.TryFind<Widget>(ShadowId, out var shadow))
				{
					shadow.Visible = false;
				}
			}
			
			protected virtual bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				// Needs at least one level left. A hit already consumed by another mechanic still
				// applies when it is flagged to break all nested mechanics.
				return Level > 0 && (!hit.IsConsumed || hit.IsBreakAllNested);
			}
			protected virtual void BreakMechanic(int fromLevel, Animation? animation)
			{
				// MechanicBreak is raised synchronously first. MechanicBroken is handed to
				// ScheduleOrCallSafe with the break animation instead of being raised here.
				RaiseBreak(animation, fromLevel);
				Animations.ScheduleOrCallSafe(animation, RaiseBroken, true);
			}
			protected virtual void RaiseBreak(Animation? animation, int previousLevel)
			{
				MechanicBreak?.Invoke(this, BreakData);
			}
			protected virtual void RaiseBroken()
			{
				MechanicBroken?.Invoke(this);
			}

			/// <summary>
			/// Offsets the cell centre by the mean part offset: parts at (0,0) and (1,0) average
			/// (0.5,0), so a left-top of (2,3) yields (3,3.5).
			/// </summary>
			private Vector2 CalcCenter(Vector2 leftTop)
			{
				var center = leftTop + Vector2.Half;
				if (contentParts.Count == 0)
				{
					return center;
				}

				if (!partsCenter.HasValue)
				{
					partsCenter = Vector2.Zero;
					foreach (var (partOffset, _) in contentParts)
					{
						partsCenter += partOffset.ToVector2();
					}
					partsCenter /= contentParts.Count;
				}

				return center + partsCenter.Value;
			}
			private int GetTargetsLeft()
			{
				var hitsLeft = 0;
				// Parts stored under key k are released when Level falls to HitCount - k, as in
				// MovingHardTrash.HitParts. Keys above HitCount - Level are still pending: with
				// HitCount 3 and Level 2, keys 2 and 3 are counted.
				var minMandatoryLevel = HitCount - Level;
				foreach (var (partLevel, parts) in partsByLevel)
				{
					if (partLevel > minMandatoryLevel)
					{
						hitsLeft += parts.Count;
					}
				}
				return hitsLeft;
			}
			/// <summary>
			/// True if the type flag is set or any nested mechanic freezes content animation.
			/// </summary>
			private bool IsFreezeContentAnimation()
			{
				if (freezeContentAnimationByType)
				{
					return true;
				}
				for (int i = 0, count = nested.Count; i < count; i++)
				{
					if (nested[i].Mechanic.FreezeContentAnimation)
					{
						return true;
					}
				}
				return false;
			}
			/// <summary>
			/// Same rule as IsFreezeContentAnimation, applied to content movement.
			/// </summary>
			private bool IsFreezeContentMovement()
			{
				if (freezeContentMovementByType)
				{
					return true;
				}
				for (int i = 0, count = nested.Count; i < count; i++)
				{
					if (nested[i].Mechanic.FreezeContentMovement)
					{
						return true;
					}
				}
				return false;
			}
			/// <summary>
			/// Builds the level-to-value table read by CalcValue. Null input gives an empty table,
			/// and a repeated level keeps the last entry's value.
			/// </summary>
			private static Dictionary<int, int> ExtractValueness(IReadOnlyCollection<ValuenessEntry> entries)
			{
				if (entries == null)
				{
					return new Dictionary<int, int>(0);
				}
				
				var valueness = new Dictionary<int, int>(entries.Count);
				foreach (var entry in entries)
				{
					valueness[entry.Level] = entry.Value;
				}

				return valueness;
			}
		}

		/// <summary>
		/// Blocker drawn as four quarter animations whose frames depend on which neighbours it is
		/// joined to.
		/// </summary>
		private abstract class LinkedBlocker: Blocker, ILinkedMechanic
		{
			private const string LeftBottomQuarterAnimationId = "LeftBottomQuarter";
			private const string RightBottomQuarterAnimationId = "RightBottomQuarter";
			private const string RightTopQuarterAnimationId = "RightTopQuarter";
			private const string LeftTopQuarterAnimationId = "LeftTopQuarter";

			public abstract object LinkedMechanicId { get; }
			public bool HasLinkRight { get; }
			public bool HasLinkDown { get; }
			
			private ConnectionType connections;
			
			protected LinkedBlocker(Node container, IMechanicType type, LinkedMechanicExtra extra, bool dieWithItem = true) : 
				base(container, type, extra.Level, dieWithItem)
			{
				HasLinkRight = extra.HasLinkRight;
				HasLinkDown = extra.HasLinkDown;
				// The field starts at None, so this Center-only mask always differs and sets the
				// initial quarter frames.
				RefreshConnections(Convert.ToInt32(ConnectionType.Center));
			}
			
			/// <summary>
			/// Bit flags, one per neighbour direction plus Center. Masks given to
			/// RefreshConnections are combinations of these bits.
			/// </summary>
			[Flags]
			public enum ConnectionType
			{
				None = 0,
				Center = 1 << 0,
				LeftTop = 1 << 1,
				Top = 1 << 2,
				RightTop = 1 << 3,
				Right = 1 << 4,
				RightBottom = 1 << 5,
				Bottom = 1 << 6,
				LeftBottom = 1 << 7,
				Left = 1 << 8,
			}
			/// <summary>
			/// Skips the work when the mask is unchanged. Each quarter's frame index, 0 to 15, is
			/// built from four flags, with the first argument as bit 0 and the fourth as bit 3.
			/// With only Center set: top-left 8, top-right 4, bottom-right 2, bottom-left 1.
			/// </summary>
			public void RefreshConnections(int mask)
			{
				var connections = (ConnectionType) mask;
				if (this.connections == connections)
				{
					return;
				}

				this.connections = connections;
				
				int ComputeQuarterIndex(ConnectionType bottomLeft, ConnectionType bottomRight, ConnectionType topRight, ConnectionType topLeft)
				{ 
					// Each term is 0 or 1 shifted to its own bit, so XOR here acts as OR.
					return HasConnection(bottomLeft) ^ (HasConnection(bottomRight) << 1) ^ (HasConnection(topRight) << 2) ^ (HasConnection(topLeft) << 3);
				}

				void SetQuarterIndex(int index, string quarterAnimationId)
				{
					// The index is passed as the marker name, so the quarter animations need
					// markers "0" through "15".
					Animations.TryRunOrDefault(Visual, quarterAnimationId, index.ToString());
				}

				int HasConnection(ConnectionType connectionType)
				{
					return Convert.ToInt32((connections & connectionType) != 0);
				};
				var topLeftIndex = ComputeQuarterIndex(ConnectionType.Top, ConnectionType.LeftTop, ConnectionType.Left, ConnectionType.Center);
				var topRightIndex = ComputeQuarterIndex(ConnectionType.RightTop, ConnectionType.Top, ConnectionType.Center, ConnectionType.Right);
				var bottomRightIndex = ComputeQuarterIndex(ConnectionType.Right, ConnectionType.Center, ConnectionType.Bottom, ConnectionType.RightBottom);
				var bottomLeftIndex = ComputeQuarterIndex(ConnectionType.Center, ConnectionType.Left, ConnectionType.LeftBottom, ConnectionType.Bottom);
				SetQuarterIndex(bottomLeftIndex, LeftBottomQuarterAnimationId);
				SetQuarterIndex(bottomRightIndex, RightBottomQuarterAnimationId);
				SetQuarterIndex(topRightIndex, RightTopQuarterAnimationId);
				SetQuarterIndex(topLeftIndex, LeftTopQuarterAnimationId);
			}
		}
		
		/// <summary>
		/// Brick that shows optional right and down links and a colour chosen from its order.
		/// </summary>
		private class LinkedBrick : Blocker, ILinkedBrick
		{
			public static readonly object Id = new object();
			private const string LinkRightAnimationId = "LinkRight";
			private const string LinkDownAnimationId = "LinkDown";
			private const string LinkPullMarkerId = "Pull";
			private const string LinkReleaseMarkerId = "Release";

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.LinkedBrick;
			public bool HasLinkRight { get; private set; }
			public bool HasLinkDown { get; private set; }

			private class CellContent : GenericCellContent<LinkedBrickExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{
				}
			}
			
			public LinkedBrick(Node container, IMechanicType type, LinkedBrickExtra extra) : base(container, type, extra.Level)
			{
				HasLinkRight = extra.HasLinkRight;
				HasLinkDown = extra.HasLinkDown;
				if (HasLinkRight)
				{
					Animations.TryRunOrDefault(Visual, LinkRightAnimationId, "Show");
				}
				if (HasLinkDown)
				{
					Animations.TryRunOrDefault(Visual, LinkDownAnimationId, "Show");
				}
				// The order is clamped into 1..LinkedBrickColorCount: order 0 uses colour 1, and
				// an order beyond the count uses the last colour.
				var colorMarker = extra.Order.Clamp(1, Match3GlobalEnvironment.Instance.Config.LinkedBrickColorCount);
				Animations.TryRunOrDefault(Visual, "Color", Markers.GetMarkerId(colorMarker));
				
				// One clone shared by all cells unless each cell takes damage separately, then one
				// clone per cell.
				var sharedHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var hitStrategy = sharedHitStrategy ?? Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(hitStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}
			protected override bool OnPartHit(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				// Damage caused by a linked brick breaking destroys this brick outright, whatever
				// its level.
				if (DamageReason.IsFromLinkedBrickBreak(hit.DamageReason))
				{
					hit.IsBreakAllLevels = true;
				}
				return base.OnPartHit(sender, hit);
			}
			/// <summary>
			/// Pull and release play different markers, but both clear the link flag.
			/// </summary>
			public void PullLinkRight()
			{
				Animations.TryRunOrDefault(Visual, LinkRightAnimationId, LinkPullMarkerId);
				HasLinkRight = false;
			}
			public void PullLinkDown()
			{
				Animations.TryRunOrDefault(Visual, LinkDownAnimationId, LinkPullMarkerId);
				HasLinkDown = false;
			}
			public void ReleaseLinkRight()
			{
				Animations.TryRunOrDefault(Visual, LinkRightAnimationId, LinkReleaseMarkerId);
				HasLinkRight = false;
			}
			public void ReleaseLinkDown()
			{
				Animations.TryRunOrDefault(Visual, LinkDownAnimationId, LinkReleaseMarkerId);
				HasLinkDown = false;
			}
		}

		/// <summary>
		/// Colour damager whose animation markers trigger colour selection and spawning. Each part
		/// applies every damage its owner creates via ExcludeDamage.
		/// </summary>
		private class MarbleDamager : ColorDamager
		{
			public static readonly object Id = new object();
			private int activationLevel;
			
			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.MarbleDamager;

			private class CellContent : GenericCellContent<MarbleDamagerExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{
				}

				public void ExcludeDamage(DamageReason damage)
				{
					ApplyDamage(damage);
				}
				/// <summary>
				/// A hit the base strategy refuses is still absorbed, so it does not pass through
				/// this cell.
				/// </summary>
				public override bool TryHit(CellMechanic.CellContentHit hit)
				{
					if (base.TryHit(hit))
					{
						return true;
					}

					hit.Absorb();
					return false;
				}
				
			}
			public MarbleDamager(Node container, IMechanicType type, MarbleDamagerExtra extra) : base(container, type, extra, extra.Level)
			{
				foreach (var animation in Visual.Animations)
				{
					if (animation.Markers.TryFind("SelectColor", out var da))
					{
						da.CustomAction += SelectColor;
					}
				}
				foreach (var animation in Visual.Animations)
				{
					if (animation.Markers.TryFind("StartSpawn", out var da))
					{
						da.CustomAction += StartSpawnColor;
					}
				}
				
				var sharedHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var hitStrategy = sharedHitStrategy ?? Cloner.Clone(type.HitStrategy);
						var part = new CellContent(hitStrategy, IsSolid);
						base.DamageCreated += part.ExcludeDamage;
						RegisterPart(part, new IntVector2(x, y));
					}
				}
			}
			
			/// <summary>
			/// Records the level at activation before anything else so StopSpawning can animate
			/// down from it. Long board cleanup stops spawning instead of hitting. Unlike the base,
			/// reaching Level 0 here does not call BreakMechanic.
			/// </summary>
			protected override bool OnPartHit(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				if (!IsHitAllowed(sender, hit))
				{
					return false;
				}
				activationLevel = Level;
				var fromLevel = Level;
				var toLevel = hit.IsBreakAllLevels ? 0 : fromLevel - 1;
				if (DamageReason.IsFromLongBoardCleanUp(hit.DamageReason))
				{
					StopSpawning();
					return true;
				}
				
				HitParts(hit, fromLevel, toLevel, out var animation);
				return true;
			}

			protected override void StopSpawning()
			{
				// Plays the transition from the recorded activation level to 0 at StopSpawn and
				// breaks with that animation. The recorded level is 0 until a hit has been
				// allowed.
				Animations.TryRunOrDefault(Visual, Animations.GetAnimationId(activationLevel, 0), "StopSpawn", out var animation);
				BreakMechanic(activationLevel, animation);
			}
			
			protected override DamageReason GetDamageReason()
			{
				return DamageReason.FromMarbleDamager();
			}
		}

		private class MatchAround : Blocker, IMatchAround
		{
			public static readonly object Id = new object();
			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.MatchArounds;

			private class CellContent : GenericCellContent<MatchAroundExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}

			private readonly string matchAroundId;
			string IMatchAround.Id => matchAroundId;
			
			public MatchAround(Node container, IMechanicType type, MatchAroundExtra extra) : base(container, type, extra.Level)
			{
				// Fixed identifier exposed only through the IMatchAround interface.
				matchAroundId = "QuadSlices";
				var sharedHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var hitStrategy = sharedHitStrategy ?? Cloner.Clone(type.HitStrategy);
						var part = new CellContent(hitStrategy, IsSolid);
						RegisterPart(part, new IntVector2(x, y));
					}
				}
			}
		}

		/// <summary>
		/// Chip that takes damage only from the listed sources, runs a randomly timed idle
		/// animation and can be moved with an animated swap.
		/// </summary>
		private class MovingHardTrash : Chip, IMovingHardTrash
		{
			public static readonly object Id = new object();

			private class MovingHardTrashHitStrategy : FilterHitStrategy
			{
				public MovingHardTrashHitStrategy(IHitStrategy underlying) : base(underlying)
				{
				}
				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					// Only long board cleanup, bonus, power-up, walker and cheat damage pass this
					// filter.
					return DamageReason.IsFromLongBoardCleanUp(damageReason) || DamageReason.IsFromBonus(damageReason) || DamageReason.IsFromPowerUp(damageReason) || DamageReason.IsFromWalker(damageReason) ||DamageReason.IsFromCheat(damageReason);
				}
			}
			
			private class CellContent : GenericCellContent<MovingHardTrashExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}

			public event MovingHardTrashMoveHandler Moving;
			public event MovingHardTrashMoveHandler Moved;

			public override object KindId => Id;
			public bool IsMoving { get; private set; }
			public override bool IsDyingSpecial
			{
				get => base.IsDyingSpecial;
				// Setting this to true also plays the Idle animation's Finish marker.
				set
				{
					base.IsDyingSpecial = value;
					if (value)
					{
						Animations.TryRunOrDefault(Visual, "Idle", "Finish");
					}
				}
			}

			protected override BoardLayer ChipLayer => BoardLayer.MovingHardTrash;

			public MovingHardTrash(Node container, IMechanicType type, MovingHardTrashExtra extra) : base(container, extra.Level, type)
			{
				var sharedHitStrategy = IsEachCellDamage ? null : new MovingHardTrashHitStrategy(Cloner.Clone(type.HitStrategy));
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var hitStrategy = sharedHitStrategy ?? new MovingHardTrashHitStrategy(Cloner.Clone(type.HitStrategy));
						RegisterPart(new CellContent(hitStrategy, IsSolid), new IntVector2(x, y));
					}
				}
				// The idle loop runs as a late task of the visual.
				Visual.LateTasks.Add(IdleRoutine);
			}

			/// <summary>
			/// The event args start cancelled when the direction is Undefined, and Moving handlers
			/// may cancel them too. Either case plays NoSwap instead of "Swap" plus the direction
			/// name. IsMoving stays true until the animation stops. If none could run, the Movement
			/// reset and Moved happen at once. Moved receives the same args, so handlers see the
			/// cancel state.
			/// </summary>
			public void Move(Direction direction)
			{
				var cancelEventArgs = new CancelEventArgs(direction == Direction.Undefined);
				Moving?.Invoke(this, direction, cancelEventArgs);
				IsMoving = true;
				var moveByDirectionState = direction == Direction.Undefined || cancelEventArgs.Cancel ? "NoSwap" : "Swap" + direction;
				var withMove = Animations.TryRunOrDefault(Visual, "Movement", moveByDirectionState, out var animation);
				if (withMove)
				{
					animation.SubscribeStopped(() =>
					{
						IsMoving = false;
						Animations.TryRunOrDefault(Visual, "Movement");
						Moved?.Invoke(this, direction, cancelEventArgs);
					});
				}
				else
				{
					IsMoving = false;
					Animations.TryRunOrDefault(Visual, "Movement");
					Moved?.Invoke(this, direction, cancelEventArgs);
				}
			}
			
			/// <summary>
			/// Steps Level down one at a time, raising a hit for the parts keyed HitCount - level.
			/// Example: HitCount 3, from 3 to 1 releases keys 1 then 2. The hit is consumed
			/// afterwards, even when no level changes.
			/// </summary>
			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);
				Animations.TryRunOrDefault(Visual, "Idle", "Finish");
				
				HackForForceAdvanceVisual();
				
				for (var level = startLevel - 1; level >= destinationLevel; level--)
				{
					Level = level;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - level, out var parts))
					{
						hitData.Parts.AddRange(parts);
					}
					RaisePartHit(hitData);
					// Only on the final level, and only if a handler marked a part as thrown, is
					// the shadow hidden.
					if (level == 0 && hitData.IsPartThrownIntoFly)
					{
						HideShadow();
					}
				}

				hit.Consume();

				// Makes the parent visible for one 0.01 s update so the animations just started
				// take effect, then restores its visibility.
				void HackForForceAdvanceVisual()
				{
					var oldVisible = outerContainer.ParentWidget.Visible;
					outerContainer.ParentWidget.Visible = true;
					Visual.Update(0.01f);
					outerContainer.ParentWidget.Visible = oldVisible;
				}
			}

			/// <summary>
			/// Ends at once when there is no Idle animation. While frozen it waits frame by frame.
			/// Otherwise it waits a random delay between the configured minimum and maximum and
			/// plays Idle from Start to the end. A failed start ends the loop.
			/// </summary>
			private IEnumerator<object> IdleRoutine()
			{
				if (!Visual.Animations.TryFind("Idle", out var idleAnimation))
				{
					yield break;
				}

				while (true)
				{
					if (IsFrozen)
					{
						yield return null;
						continue;
					}
					yield return Mathf.RandomFloat(Match3GlobalEnvironment.Instance.Config.MovingHardTrashIdleDelayMinSec, Match3GlobalEnvironment.Instance.Config.MovingHardTrashIdleDelayMaxSec);
					if (!idleAnimation.TryRun("Start"))
					{
						yield break;
					}
					yield return idleAnimation;
				}
			}
		}

		/// <summary>
		/// Plain blocker: one part per cell, no behaviour beyond the base.
		/// </summary>
		private class Obstacle : Blocker
		{
			public static readonly object Id = new object();
			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.Obstacles;

			private class CellContent : GenericCellContent<ObstacleExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}
			
			public Obstacle(Node container, IMechanicType type, ObstacleExtra extra) : base(container, type, extra.Level)
			{
				var sharedHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var hitStrategy = sharedHitStrategy ?? Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(hitStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}
		}

		private partial class Pad : LayeredMechanic, IPad
		{
			
			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.PadLow;

			public Pad(Node container, IMechanicType type, PadExtra extra) : base(container, type, extra.Level)
			{
				// Each strategy, shared or per cell, wraps its own clone in a PadHitStrategy.
				var sharedHitStrategy = IsEachCellDamage ? null : new PadHitStrategy(Cloner.Clone(type.HitStrategy));
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var hitStrategy = sharedHitStrategy ?? new PadHitStrategy(Cloner.Clone(type.HitStrategy));
						RegisterPart(new CellContent(hitStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}
			public void Show()
			{
				// Plays the animation named after the current level, for example ShowTo2 at Level
				// 2.
				Animations.TryRunOrDefault(Visual, $"ShowTo{Level}", "Start");
			}
		}
	}
}
