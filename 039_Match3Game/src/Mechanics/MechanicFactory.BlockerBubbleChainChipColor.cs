/*
 * Defines the mechanics built by MechanicFactory: animation and marker name helpers, walker-target
 * checks and creation, and board mechanics (blockers, bubbles, bubble packs, chains, color bricks,
 * chips, color damagers and color quad slices). The Bubble, BubblePack, Chain, ColorBrick and
 * ColorQuadSlices constructors walk their Size grid and register one cell content per cell. The
 * cells share one cloned hit strategy unless IsEachCellDamage is set, in which case each cell gets
 * its own clone. A hit passes IsHitAllowed, then HitParts lowers Level one step at a time and
 * raises part-hit data for each step. Subclasses override RaisePartHit to add their own effect
 * before the base handling runs. ColorDamager keeps a color sequence and a spawning flag, and its
 * events ask listeners for colors and spawning.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics.CellMechanic;
using static Cyvinix.Core1.Common.Extensions.WidgetExtensions;
using System;
using System.Collections;
using Node = Lime.Node;
using System.Runtime.CompilerServices;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		/// <summary>
		/// Each constant's value equals its own name through nameof, so an animation id such as
		/// Color is the string "Color".
		/// </summary>
		private static class Animations
		{
			public const string Default = nameof(Default);
			public const string Idle = nameof(Idle);
			public const string Color = nameof(Color);
			public const string Movement = nameof(Movement);
			public const string Orientation = nameof(Orientation);
			
			/// <summary>
			/// A null animation runs the callback at once. Otherwise the callback is scheduled
			/// through ScheduleAssuredStopped, which also receives the flag. With an animation and
			/// a null callback, nothing happens.
			/// </summary>
			public static void ScheduleOrCallSafe(Lime.Animation animation, Action onStopped, bool immediatelyInvokeIfStopped = true)
			{
				if (animation == null) 
				{
					onStopped?.Invoke();
				}
				else
				{
					if (onStopped != null) animation.ScheduleAssuredStopped(onStopped, immediatelyInvokeIfStopped);
				}
			}

			/// <summary>
			/// Convenience overload that discards the found animation and falls back to the Default
			/// marker.
			/// </summary>
			public static bool TryRunOrDefault(Node node, string animationId, string markerId = Default)
			{
				return TryRunOrDefault(node, animationId, markerId, out _, Default);
			}

			/// <summary>
			/// Returns false when the node has no animation with this id. Otherwise it tries
			/// markerId, then defaultMarkerId unless the two are equal. A missing "Color3" marker
			/// falls back to "Default". A null markerId skips straight to the default attempt,
			/// because null never equals a non-null default.
			/// </summary>
			public static bool TryRunOrDefault(Node node, string animationId, string markerId, out Lime.Animation animation, string defaultMarkerId = Default)
			{
				if(!node.Animations.TryFind(animationId, out animation)) return false;
				return (markerId != null && animation.TryRun(markerId))
						|| (markerId != defaultMarkerId && animation.TryRun(defaultMarkerId));
			}

			public static string GetAnimationId(int fromLevel, int toLevel)
			{
				// Transition between two levels, e.g. from 3 to 1 gives "3to1".
				return $"{fromLevel}to{toLevel}";
			}

			public static string GetAnimationId(int blockerLevel)
			{
				// One-step drop below the given level, so level 2 gives "2to1".
				return GetAnimationId(blockerLevel, blockerLevel - 1);
			}

			/// <summary>
			/// Undefined becomes "Start" on the from side and "End" on the to side, so Undefined to
			/// Undefined gives "StartToEnd".
			/// </summary>
			public static string GetAnimationId(Direction from, Direction to)
			{
				var fromPart = from == Direction.Undefined ? "Start" : from.ToString();
				var toPart = to == Direction.Undefined ? "End" : to.ToString();
				return $"{fromPart}To{toPart}";
			}
		}

		private static class Markers
		{
			public const string Default = nameof(Default);
			public const string Start = nameof(Start);
			public const string End = nameof(End);
			public const string Finish = nameof(Finish);
			public const string Show = nameof(Show);
			/// <summary>
			/// Prefix only; GetMarkerId appends the number, e.g. 2 gives "Color2".
			/// </summary>
			public const string ColorN = "Color";
			public const string Vertical = nameof(Vertical);
			public const string Horizontal = nameof(Horizontal);

			public static string GetMarkerId(int colorOrder)
			{
				return ColorN + colorOrder;
			}
		}

		/// <summary>
		/// Both overloads compare against WalkerTarget.Id through CheckContent.
		/// </summary>
		public static bool IsWalkerTarget(this ICellContent content)
		{
			return CheckContent(content, WalkerTarget.Id);
		}

		public static bool IsWalkerTarget(IMechanic mechanic)
		{
			return CheckContent(mechanic, WalkerTarget.Id);
		}

		/// <summary>
		/// Resolves the mechanic type from ExtraId. When the type is unavailable, walkerTarget is
		/// null and false is returned.
		/// </summary>
		public static bool TryCreate(Node container, WalkerTargetExtra extraData, out IWalkerTarget walkerTarget)
		{
			var found = MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extraData.ExtraId, out var type);
			walkerTarget = found ? new WalkerTarget(container, type, extraData) : null;
			return walkerTarget != null;
		}

		/// <summary>
		/// Base for mechanics that cover items. Nested content is scaled uniformly by
		/// BlockedMarblesScale from the global config.
		/// </summary>
		abstract class Blocker : LayeredMechanic, IBlocker
		{
			protected override Vector2 NestedScaleFactor
			{
				get => new Vector2(Match3GlobalEnvironment.Instance.Config.BlockedMarblesScale);
			}

			public bool DieWithItem { get; }

			protected Blocker(Node container, IMechanicType type, int level, bool dieWithItem = true) : base(container, type, level)
			{
				DieWithItem = dieWithItem;
			}

			public void Hit(DamageReason damage)
			{
				// Taken as a hit on the first part, through the same path as a cell hit.
				var part = Parts.Values.FirstOrDefault();
				// A blocker with no registered parts ignores the hit.
				if (part != null) {
					OnPartHit(part, new CellMechanic.CellContentHit(damage));
				}
			}

			/// <summary>
			/// Starts the visual transition, then lowers Level once per step from startLevel-1 down
			/// to destinationLevel. Parts are looked up by HitCount - i, the number of hits taken
			/// so far. With HitCount 3, startLevel 3 and destinationLevel 1, the steps use keys 1
			/// then 2. The shadow hides only on reaching level 0 when a part was thrown into
			/// flight.
			/// </summary>
			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Lime.Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);

				for (var i = startLevel - 1; i >= destinationLevel; i--)
				{
					// Level is updated before RaisePartHit, so overrides that read Level see the
					// new value.
					Level = i;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - i, out var parts))
					{
						hitData.Parts.AddRange(parts);
					}
					RaisePartHit(hitData);
					if(i == 0 && hitData.IsPartThrownIntoFly)
					{
						HideShadow();
					}
				}

				// Unlike Bubble.HitParts, the blocker consumes the hit once every level step has
				// been raised.
				hit.Consume();
			}
		}

		class Bubble : LayeredMechanic
		{
			public static readonly object Id = new();
			
			public override object KindId => Id;
			
			public override BoardLayer BoardLayer => Match3.Game.BoardLayer.Bubbles;

			public Bubble(Node container, IMechanicType type, BubbleExtra extra) : base(container, type, extra.Level)
			{
				// When cells are not damaged separately, all cells share one filtered wrapper.
				// Otherwise each cell gets its own cloned strategy.
				var hitStrategy = IsEachCellDamage ? null : new BubbleHitStrategy(Lime.Cloner.Clone(type.HitStrategy));
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = hitStrategy ?? new BubbleHitStrategy(Lime.Cloner.Clone(type.HitStrategy));
						RegisterPart(new CellContent(strategy, IsSolid), new(x, y));
					}
				}
			}

			/// <summary>
			/// Bubbles render with a zero cell offset, whatever offset is passed in.
			/// </summary>
			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				base.PrepareForRender(renderer, cellPosition, Vector2.Zero, cellSize, scaleFactor, color);
			}

			/// <summary>
			/// Once Level reaches zero, any further hit is refused.
			/// </summary>
			protected override bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				return Level > 0;
			}

			/// <summary>
			/// Same level stepping as Blocker.HitParts, but the hit is not consumed here.
			/// </summary>
			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Lime.Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);
				for (var i = startLevel - 1; i >= destinationLevel; i--)
				{
					Level = i;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - i, out var parts))
					{
						hitData.Parts.AddRange(parts);
					}
					RaisePartHit(hitData);
					if(hitData.IsPartThrownIntoFly && i == 0)
					{
						HideShadow();
					}
				}
			}
			
			protected override bool RaisePartHit(MechanicHitData hitData) {
				// Listeners are told the bubble is free once its last level is gone, before the
				// base handling runs.
				if (Level == 0)
				{
					MechanicFree?.Invoke(this);
				}
				return base.RaisePartHit(hitData);
			}

			/// <summary>
			/// Lets through every damage except bonus combo removal and taps; allowed damage goes
			/// to the wrapped strategy.
			/// </summary>
			class BubbleHitStrategy : FilterHitStrategy
			{
				public BubbleHitStrategy(IHitStrategy underlying) : base(underlying) { }

				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					return !DamageReason.IsFromBonusComboRemoval(damageReason) && !DamageReason.IsFromTap(damageReason);
				}
			}

			class CellContent : GenericCellContent<BubbleExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid) { }
			}
		}

		class BubblePack : Blocker, IBubblePack
		{
			public static readonly object Id = new();

			/// <summary>
			/// Copied from the extra at construction and handed to every part this pack releases.
			/// </summary>
			readonly List<int> spawnAreasIds;
			
			public override object KindId => Id;
			
			public override BoardLayer BoardLayer => Match3.Game.BoardLayer.BubblePack;

			public BubblePack(Node container, IMechanicType type, BubblePackExtra extra) : base(container, type, extra.Level)
			{
				spawnAreasIds = new(extra.SpawnAreasIds);

				var hitStrategy = IsEachCellDamage ? null : Lime.Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = hitStrategy ?? Lime.Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(strategy, IsSolid), new(x, y));
					}
				}
			}

			/// <summary>
			/// The pack's spawn area ids are appended to each part in this hit before the base
			/// handling raises it.
			/// </summary>
			protected override bool RaisePartHit(MechanicHitData hitData)
			{
				foreach (var part in hitData.Parts)
				{
					part.SpawnAreasIds.AddRange(spawnAreasIds);
				}

				return base.RaisePartHit(hitData);
			}

			class CellContent : GenericCellContent<BubblePackExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid) { }
			}
		}

		class Chain : Blocker
		{
			public static readonly object Id = new();

			public override object KindId => Id;
			
			public override BoardLayer BoardLayer => Match3.Game.BoardLayer.Chains;

			/// <summary>
			/// Chains pass DieWithItem from their extra data, while the other blockers here keep
			/// the default of true.
			/// </summary>
			public Chain(Node container, IMechanicType type, ChainExtra extra) : base(container, type, extra.Level, extra.DieWithItem)
			{
				var hitStrategy = IsEachCellDamage ? null : Lime.Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						// Same per-cell or shared strategy choice as Bubble, but the clone is used
						// without a filter.
						var strategy = hitStrategy ?? Lime.Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(strategy, IsSolid), new(x, y));
					}
				}
			}

			protected override void PrepareForRender(ILayeredRenderer renderer, Lime.Vector2 cellPosition, Lime.Vector2 cellOffset, Lime.Vector2 cellSize, Lime.Vector2 scaleFactor, Lime.Color4 color)
			{
				// Like Bubble, the chain ignores the passed cell offset.
				base.PrepareForRender(renderer, cellPosition, Lime.Vector2.Zero, cellSize, scaleFactor, color);
			}

			protected override bool RaisePartHit(MechanicHitData hitData)
			{
				// Each hit replays the chain animation at a random speed between 0.9 and 1.1, so
				// chains hit together do not move in lockstep.
				Visual.AnimationSpeed = Mathf.RandomFloat(0.9f, 1.1f);
				
				return base.RaisePartHit(hitData);
			}

			class CellContent : GenericCellContent<ChainExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid) { }
			}
		}

		/// <summary>
		/// Moves the mechanic's visual into a frame inside an outer container, which becomes the
		/// node that is positioned, scaled, layered and rendered.
		/// </summary>
		abstract class Chip : LayeredMechanic, IChip
		{
			protected readonly Widget outerContainer;

			float itemRotation;

			public sealed override BoardLayer BoardLayer => GetFixedBoardLayer();
			
			protected abstract BoardLayer ChipLayer { get; }

			public IChipAnimator Animator { get; }
			public virtual bool IsMatching { get; set; }

			public virtual bool IsDyingSpecial { get; set; }

			public Vector2 ItemScale { get; set; }

			/// <summary>
			/// Rotation is applied as a delta, so rotation set on the container by other code is
			/// kept. With the container at 10 and item rotation going from 0 to 5, the container
			/// reaches 15; setting 2 afterwards gives 12.
			/// </summary>
			public float ItemRotation
			{
				get => itemRotation;
				set
				{
					outerContainer.Rotation -= itemRotation;
					itemRotation = value;
					outerContainer.Rotation += itemRotation;
				}
			}

			protected bool IsFrozen { get; private set; }
			protected bool IsFrozenByLegacyGalantine { get; private set; }

			Widget IChip.Visual => outerContainer;

			/// <summary>
			/// Throws if "ExternalContainer" or "MarbleGroup/Frame" is missing from the visual.
			/// </summary>
			protected Chip(Node container, int level, IMechanicType type) : base(container, type, level)
			{
				if(!Visual.TryFind("ExternalContainer", out outerContainer))
				{
					throw new Lime.Exception("Unable to find 'ExternalContainer'");
				}
				if(!outerContainer.TryFind("MarbleGroup/Frame", out Widget frame))
				{
					throw new Lime.Exception("Unable to find 'MarbleGroup/Frame'");
				}
				
				// The outer container must leave Visual before Visual is put into the frame.
				// Otherwise Visual would end up inside its own descendant.
				outerContainer.Unlink();
				outerContainer.AddToNode(container);

				Animator = new ChipAnimator(outerContainer);
				// Anything already in the frame is removed, so Visual is its only child.
				frame.Nodes.Clear();
				Visual.Unlink();
				Visual.AddToNode(frame);
				Visual.AlignToContainer();
				ItemScale = Vector2.One;
			}

			/// <summary>
			/// Sets both freeze flags together. The legacy flag changes both the layer and the
			/// render scale.
			/// </summary>
			public void ResetFreeze(bool isFrozen, bool isFrozenByGalantine = false)
			{
				IsFrozen = isFrozen;
				IsFrozenByLegacyGalantine = isFrozenByGalantine;
			}
			

			/// <summary>
			/// A dying special chip hides its shadow. A chip frozen by the legacy galantine is
			/// scaled down by BlockedMarblesScale. Opacity comes from the renderer for the target
			/// position.
			/// </summary>
			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				CalcPosition(cellPosition, cellOffset, cellSize, Visual.Size, out var targetPosition, out var targetScale);

				if(IsDyingSpecial)
				{
					HideShadow();
				}
				else if(IsFrozenByLegacyGalantine)
				{
					scaleFactor *= Match3GlobalEnvironment.Instance.Config.BlockedMarblesScale;
				}

				outerContainer.Position = targetPosition;
				outerContainer.Scale = targetScale * scaleFactor * ItemScale;
				outerContainer.Color = color.Transparentify(renderer.GetOpacityFor(targetPosition, this));
				// The layer is resolved on every render because BoardLayer depends on the freeze,
				// matching and dying flags.
				outerContainer.Layer = BoardLayerResolver.Resolve(BoardLayer);
			}

			protected override SimpleRenderJob GetRenderJob(IntVector2 coordinate, Vector2 offset, byte? stencilValue)
			{
				var job = base.GetRenderJob(coordinate, offset, stencilValue);
				// The render job targets the outer container, since that node now holds the
				// visual.
				job.Visual = outerContainer;
				return job;
			}

			protected override void PerformDispose()
			{
				// Visual is detached from the frame before the outer container's tree is disposed;
				// the base disposal then handles it.
				Visual.Unlink();
				outerContainer?.UnlinkAndDispose();
				base.PerformDispose();
			}

			/// <summary>
			/// Priority order: legacy galantine freeze, then matching, then dying special, then the
			/// subclass ChipLayer. BoardLayer is sealed, so subclasses change the layer only
			/// through this method or ChipLayer.
			/// </summary>
			protected virtual BoardLayer GetFixedBoardLayer()
			{
				if(IsFrozenByLegacyGalantine)
				{
					return Match3.Game.BoardLayer.GalantineItems;
				}

				if(IsMatching)
				{
					return Match3.Game.BoardLayer.SwappingItem;
				}

				if(IsDyingSpecial)
				{
					return Match3.Game.BoardLayer.FlyingItems;
				}

				return ChipLayer;
			}
		}

		class ChipAnimator : IChipAnimator
		{
			readonly Widget animationContainer;

			/// <summary>
			/// True only while the container's current animation is "Fall".
			/// </summary>
			public bool IsFalling => Equals(animationContainer.CurrentAnimation, "Fall");

			public float Speed { get => animationContainer.AnimationSpeed; set => animationContainer.AnimationSpeed = value; }

			public Vector2 AdditionalScale { get; set; }

			public ChipAnimator(Widget container)
			{
				animationContainer = container;
				AdditionalScale = Vector2.One;
			}

			/// <summary>
			/// Sets the layer, runs the marker, then advances by 0.01 seconds so the marker's state
			/// shows on the container at once.
			/// </summary>
			public void Animate(string markerId, BoardLayer layer)
			{
				animationContainer.Layer = BoardLayerResolver.Resolve(layer);
				animationContainer.TryRunAnimation(markerId);
				animationContainer.Update(0.01f);
			}

			public void AdjustFallAnimation(Item item)
			{
				// If the container has no "MarbleGroup" child, the fall animation is left
				// unadjusted.
				if(animationContainer.TryFind<Widget>("MarbleGroup", out var marbleGroup))
				{
					item.AdjustFallAnimation(marbleGroup);
				}
			}
		}

		class ColorBrick : Blocker
		{
			public static readonly object Id = new();

			public override object KindId => Id;
			
			public override BoardLayer BoardLayer => Match3.Game.BoardLayer.Obstacles;

			/// <summary>
			/// Shows the current level state, then runs the "Kind" animation at the marker named by
			/// the kind number, e.g. kind 2 runs marker "2", or Default if that marker is missing.
			/// </summary>
			public ColorBrick(Node container, IMechanicType type, ColorBrickExtra extra) : base(container, type, extra.Level)
			{
				var kind = extra.Kind;

				TryRunVisualState(Level);
				Animations.TryRunOrDefault(Visual, "Kind", kind.ToString());
				var hitStrategy = IsEachCellDamage ? null : new ColorBrickHitStrategy(kind, Lime.Cloner.Clone(type.HitStrategy));
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = hitStrategy ?? new ColorBrickHitStrategy(kind, Lime.Cloner.Clone(type.HitStrategy));
						RegisterPart(new CellContent(strategy, IsSolid), new(x, y));
					}
				}
			}

			class ColorBrickHitStrategy : FilterHitStrategy
			{
				readonly int kind;

				public ColorBrickHitStrategy(int colorKind, IHitStrategy underlying) : base(underlying)
				{
					kind = colorKind;
				}

				/// <summary>
				/// Same-color match, flash or bolt damage applies, as do any non-flash bonus,
				/// power-ups, walkers, long board cleanup and cheats. A flash of another color is
				/// rejected because the bonus clause excludes flashes.
				/// </summary>
				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					return IsFromMatchKind(damageReason, kind)
						   || IsFromFlashKind(damageReason, kind)
						   || IsFromBoltKind(damageReason, kind)
						   || (DamageReason.IsFromBonus(damageReason) && !DamageReason.IsFromFlash(damageReason))
						   || DamageReason.IsFromPowerUp(damageReason)
						   || DamageReason.IsFromWalker(damageReason)
						   || DamageReason.IsFromLongBoardCleanUp(damageReason)
						   || DamageReason.IsFromCheat(damageReason);
				}

				static bool IsFromMatchKind(DamageReason reason, int colorKind)
				{
					return DamageReason.IsFromMatch(reason, out var matchKind) && colorKind == (int) matchKind;
				}

				static bool IsFromFlashKind(DamageReason reason, int colorKind)
				{
					return DamageReason.IsFromFlash(reason, out var flashKind) && colorKind == (int) flashKind;
				}

				static bool IsFromBoltKind(DamageReason reason, int colorKind)
				{
					return DamageReason.IsFromMarbleDamagerBolt(reason, out var boltKind) && colorKind == (int) boltKind;
				}
			}

			class CellContent : GenericCellContent<ColorBrickExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid) { }

				/// <summary>
				/// If the filter rejects match damage, the hit is still absorbed, so a wrong-color
				/// match stops at the brick without damaging it.
				/// </summary>
				public override bool TryHit(CellMechanic.CellContentHit hit)
				{
					ThrowIfDisposed();

					if(ApplyHit(hit))
					{
						return RaiseHit(hit);
					}

					if(DamageReason.IsFromMatch(hit.DamageReason))
					{
						hit.Absorb();
					}

					return false;
				}
			}
		}

		abstract class ColorDamager : Blocker, IColorDamager
		{
			/// <summary>
			/// Created once from the extra data; each SelectColor call advances it by one.
			/// </summary>
			readonly IEnumerator<ItemKind> colorEnumerator;

			ItemKind selectedColor;

			/// <summary>
			/// True between StartSpawnColor and StopSpawnColor; hits are refused while it is set.
			/// </summary>
			bool isSpawning;

			public event RequestAvailableColorsHandler RequestAvailableColors;

			public event RequestRandomColorGroupHandler RequestRandomColorGroup;

			public event SpawnColorHandler SpawnColor;

			public event StopSpawnHandler StopSpawn;

			protected event Action<DamageReason> DamageCreated;

            protected ColorDamager(Node container, IMechanicType type, ColorDamagerMechanicExtra extra, int level) : base(container, type, level)
			{
				selectedColor = ItemKind.None;
				colorEnumerator = CreateMarblesDamageSequence(extra).GetEnumerator();
			}

			protected abstract void StopSpawning();

			protected abstract DamageReason GetDamageReason();

			/// <summary>
			/// Subscribers to DamageCreated see every reason produced here before it is returned.
			/// </summary>
			public DamageReason CreateDamage()
			{
				var damageReason = GetDamageReason();

				DamageCreated?.Invoke(damageReason);

				return damageReason;
			}

			/// <summary>
			/// Does nothing unless spawning. The flag is cleared first, then StopSpawn is raised,
			/// then the subclass StopSpawning runs.
			/// </summary>
			public void StopSpawnColor()
			{
				if(!isSpawning)
				{
					return;
				}

				isSpawning = false;
				StopSpawn?.Invoke(this);
				StopSpawning();
			}

			protected override bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				return !isSpawning && base.IsHitAllowed(sender, hit);
			}

			/// <summary>
			/// Clears all handlers so the disposed mechanic keeps no subscribers.
			/// </summary>
			protected override void PerformDispose()
			{
				RequestAvailableColors = null;
				RequestRandomColorGroup = null;
				SpawnColor = null;
				StopSpawn = null;
				DamageCreated = null;
				base.PerformDispose();
			}

			/// <summary>
			/// Resets the color to None, which stays if the sequence has ended or no colors are
			/// available. The sequence advances even when no colors are available.
			/// </summary>
			protected void SelectColor()
			{
				var previousColor = selectedColor;

				selectedColor = ItemKind.None;

				if(!colorEnumerator.MoveNext())
				{
					return;
				}

				var availableColors = RequestAvailableColors?.Invoke();
				
				if(availableColors == null || availableColors.Count == 0)
				{
					return;
				}

				selectedColor = colorEnumerator.Current;

				// Random group kinds are resolved through RequestRandomColorGroup; with no handler
				// or a null answer the group kind is kept.
				if(selectedColor.IsRandomGroup())
				{
					var randomColor = RequestRandomColorGroup?.Invoke(selectedColor);

					if(randomColor != null)
					{
						selectedColor = randomColor.Value;
					}
				}

				// A color that is unavailable is replaced at random, avoiding the previous color
				// when there is more than one choice. With available colors A and B and previous
				// color A, an unavailable sequence color becomes B.
				if(!availableColors.Contains(selectedColor))
				{
					selectedColor = availableColors.Count > 1 ? availableColors.Where(kind => kind != previousColor).GetRandom() : availableColors.First();
				}

				// The arithmetic gives back the kind's own value, so kind value 3 runs marker
				// "Color3" on the Color animation.
				var markerId = Markers.GetMarkerId(((int)selectedColor - 1) + 1);

				Animations.TryRunOrDefault(Visual, Animations.Color, markerId);
			}


			/// <summary>
			/// Does nothing if already spawning. With no selected color or no SpawnColor handler,
			/// spawning ends at once through StopSpawnColor, which raises StopSpawn.
			/// </summary>
			protected void StartSpawnColor()
			{
				if(isSpawning)
				{
					return;
				}

				isSpawning = true;
				var handler = SpawnColor;
				if(selectedColor == ItemKind.None || handler == null)
				{
					StopSpawnColor();
				}
				else
				{
					handler(this, selectedColor);
				}
			}

			/// <summary>
			/// An empty initial sequence gives ItemRandom, int.MaxValue times. Otherwise the
			/// initial values are cast to ItemKind unchanged. LoopSequence applies Repeat to them;
			/// otherwise they are followed by the same ItemRandom tail.
			/// </summary>
			static IEnumerable<ItemKind> CreateMarblesDamageSequence(ColorDamagerMechanicExtra extra)
			{
				if(extra.InitialSequence.Count == 0)
				{
					return InfinityRandom();
				}

				var initialSequence = extra.InitialSequence.Select(value => (ItemKind)(1 + (value - 1)));

				return extra.LoopSequence
					? initialSequence.Repeat()
					: initialSequence.Concat(InfinityRandom());

				IEnumerable<ItemKind> InfinityRandom()
				{
					return Enumerable.Repeat(ItemKind.ItemRandom, int.MaxValue);
				}
			}
		}

		partial class ColorQuadSlices : Blocker, IColorQuadSlices
		{
			readonly string colorQuadSlicesId;

			public override object KindId => Id;

			public override BoardLayer BoardLayer => Match3.Game.BoardLayer.MatchArounds;

			string IColorQuadSlices.Id => colorQuadSlicesId;

			readonly List<ColoredEntry> coloredEntries = new();

			readonly HashSet<ColoredEntry> collectedEntries = new();

			/// <summary>
			/// Starts at the type's full HitCount. Levels are visited in key order, empty levels
			/// are skipped, and kinds are handed out in a cycle: three non-empty levels with two
			/// kinds get kinds 0, 1, 0. With no kinds, no entries are made.
			/// </summary>
			public ColorQuadSlices(Node container, IMechanicType type, ColorQuadSlicesExtra extra) : base(container, type, type.HitCount)
			{
				colorQuadSlicesId = "ColorQuadSlices";

				var idx = 0;
				foreach (var (_, parts) in partsByLevel.OrderBy(pair => pair.Key))
				{
					if (extra.OrderedKinds.Count == 0) break;
					if (parts.Count == 0)
					{
						// Пропускаем пустые уровни.
						continue;
					}
						
					if (idx >= extra.OrderedKinds.Count) idx = 0;
					// The parts list is copied, so the entry does not share the list held in
					// partsByLevel.
					var partsCopy = new List<MechanicPart>(parts);
					coloredEntries.Add(new ColoredEntry(partsCopy, extra.OrderedKinds[idx]));
					idx += 1;
				}

				var usedVisuals = coloredEntries.SelectMany(parts => parts.Parts).Select(part => part.Visual).ToList();

				bool isPart(Node node)
				{
					return node.Components.Contains<MechanicPartTypeComponent>();
				}

				// Visual nodes marked as mechanic parts but not used by any colored entry are
				// unlinked. With no kinds, every part node is removed.
				var otherParts = Visual.Nodes.Where(isPart).Except(usedVisuals).ToList();
				foreach (var part in otherParts)
				{
					part.Unlink();
				}
				
				// The loops run the first coordinate over Width and the second over Height. That
				// gives the same (column, row) coordinates the other mechanics register.
				var hitStrategy = type.IsEachCellDamage ? null : new ColorHitStrategy(HasKind, Lime.Cloner.Clone(type.HitStrategy));
				for (var y = 0; y < Size.Width; y++)
				{
					for (var x = 0; x < Size.Height; x++)
					{
						var strategy = hitStrategy ?? new ColorHitStrategy(HasKind, Lime.Cloner.Clone(type.HitStrategy));
						RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(y, x));
					}
				}
			}

		}
	}
}
