/*
 * Defines several board mechanics nested in the factory: a hard trash chip, a cover fold chain
 * link, colour-keyed quad slices, gravity caps, crawler areas, a crawler, hard bricks and hard
 * quad slices, plus the per-cell contents they register. Most constructors create one cell content
 * for each cell of Size, each with a hit strategy built from a clone of the type's strategy. That
 * strategy is shared by every cell unless IsEachCellDamage is set, in which case each cell gets
 * its own. A cell content filters damage through its strategy and raises Hit, and the owning
 * mechanic reacts in OnPartHit and HitParts. HitParts lowers Level one step at a time and raises a
 * part hit for each step. CoverFold instead takes its strategy later through SetHitStrategy and
 * passes hit decisions to event subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Match3.Game.Common;
using Match3.Game.Common.Extra;
using Match3.Game.Common.Components.Mechanics;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private partial class HardWall : Intercellular, IWall
		{
			private readonly Vector2 renderOffset;
			private readonly ICellContent part;

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.HardWall;
		}

		private class HardTrash : Chip
		{
			public new static readonly object Id = new object();

			public override object KindId => Id;
			/// <summary>
			/// At Level zero the chip moves to the DyingItems layer. Any other level keeps it on
			/// HardTrash.
			/// </summary>
			protected override BoardLayer ChipLayer => Level != 0 ? BoardLayer.HardTrash : BoardLayer.DyingItems;

			public HardTrash(Node container, IMechanicType type, HardTrashExtra extra)
				: base(container, extra.Level, type)
			{
				// With IsEachCellDamage false, one wrapped strategy is made here and reused for
				// every cell, so damage to any cell counts against the same strategy. With it
				// true, this is null and the loop builds a fresh wrapped clone per cell.
				var commonHitStrategy = IsEachCellDamage ? null : new HardTrashHitStrategy(Cloner.Clone(type.HitStrategy));
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = commonHitStrategy ?? new HardTrashHitStrategy(Cloner.Clone(type.HitStrategy));
						RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			/// <summary>
			/// Walks the levels from startLevel - 1 down to destinationLevel inclusive, setting
			/// Level at each step. For example, with HitCount 3, startLevel 3 and destinationLevel
			/// 1, refLevel takes 2 and then 1. That looks up partsByLevel keys 1 and 2 and raises
			/// two part hits.
			/// </summary>
			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);

				// Hack to force advance visual
				void HackForForceAdvanceVisual()
				{
					// Saves the parent's visibility, forces it visible, ticks the visual by 0.01
					// seconds, then restores the saved flag. The tick therefore happens whatever
					// the parent's visibility was.
					var isVisible = outerContainer.ParentWidget.Visible;
					outerContainer.ParentWidget.Visible = true;
					Visual.Update(0.01f);
					outerContainer.ParentWidget.Visible = isVisible;
				}
				HackForForceAdvanceVisual();

				for (var refLevel = startLevel - 1; refLevel >= destinationLevel; refLevel--)
				{
					Level = refLevel;
					var level = HitCount - refLevel;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(level, out var parts))
					{
						hitData.Parts.AddRange(parts);
					}
					RaisePartHit(hitData);
					// The shadow is hidden only on the step that reaches level zero, and only if
					// that part hit reported a part thrown into flight.
					if (refLevel == 0 && hitData.IsPartThrownIntoFly)
					{
						HideShadow();
					}
				}

				// The hit is consumed once, after every level step has been raised.
				hit.Consume();
			}

			private class HardTrashHitStrategy : FilterHitStrategy
			{
				public HardTrashHitStrategy(IHitStrategy underlying) : base(underlying) { }
				/// <summary>
				/// Returns true only for bonus, power-up, walker or cheat damage. Any other reason
				/// returns false.
				/// </summary>
				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					return DamageReason.IsFromBonus(damageReason)
						|| DamageReason.IsFromPowerUp(damageReason)
						|| DamageReason.IsFromWalker(damageReason)
						|| DamageReason.IsFromCheat(damageReason);
				}
			}

			private class CellContent : GenericCellContent<HardTrashExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid)
					: base(Id, hitStrategy, isSolid)
				{
				}
			}
		}

		/// <summary>
		/// A link in a chain described by From and To directions. Its cells do not apply damage
		/// themselves. Hits go to the Hit subscribers, and actual level damage happens when the
		/// owner calls Fold. Tuck clears From, which turns the link into the last link.
		/// </summary>
		private class CoverFold : Blocker, ICoverFold
		{
			public new static readonly object Id = new object();
			private readonly Direction visualFrom;
			/// <summary>
			/// Stays null until SetHitStrategy is called. Every cell's lazy strategy reads this
			/// field at hit time, so the strategy can be supplied after construction.
			/// </summary>
			private IHitStrategy sharedStrategy;

			public event Func<ICoverFold, CellMechanic.CellContentHit, bool> Hit;
			public event Func<ICoverFold, int> RequestCurrentPossibleDamageCount;

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.CoverFold;

			public Direction From { get; private set; }
			public Direction To { get; }

			/// <summary>
			/// True once From is undefined but To is still set, for example after Tuck has cleared
			/// From.
			/// </summary>
			public bool IsLastLink => From == Direction.Undefined && To != Direction.Undefined;

			public CoverFold(Node container, IMechanicType type, CoverFoldExtra extra)
				: base(container, type, extra.Level, true)
			{
				void LogErrorOfFormatExtra(string message)
					=> Log.Instance.Error($"{nameof(CoverFoldExtra)} is invalid", new FormatException(message));
				// Invalid extras are only logged, and construction continues. Both directions
				// undefined gives the first error. Equal directions, such as both Left, gives the
				// second.
				if (extra.From == Direction.Undefined && extra.To == Direction.Undefined)
					LogErrorOfFormatExtra("At least one direction must be specified.");
				else if (extra.From == extra.To)
					LogErrorOfFormatExtra("Directions can not be equals.");

				// visualFrom keeps the original From, so animation ids stay the same after Tuck
				// clears From.
				visualFrom = extra.From;
				From = extra.From;
				To = extra.To;
				Animations.TryRunOrDefault(Visual, Animations.GetAnimationId(visualFrom, To), "Default");

				// A single lazy strategy is shared by every cell. Its Request handlers return
				// whatever sharedStrategy holds when a hit arrives.
				var strategy = new LazyHitStrategy();
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						strategy.Request += () => sharedStrategy;
						var content = new CellContent(this, strategy, IsSolid);
						RegisterPart(content, new IntVector2(x, y));
					}
				}
			}

			public void SetHitStrategy(IHitStrategy hitStrategy)
			{
				ThrowIfDisposed();
				sharedStrategy = hitStrategy;
			}

			/// <summary>
			/// The last link always reports zero. Otherwise the count comes from the subscriber,
			/// and with no subscriber it is zero.
			/// </summary>
			public override int GetCurrentPossibleDamageCount()
			{
				if (IsLastLink)
					return 0;

				return RequestCurrentPossibleDamageCount?.Invoke(this) ?? 0;
			}

			/// <summary>
			/// A disallowed hit is logged and returns false without being consumed. An allowed hit
			/// is decided by the Hit subscriber (true if there is none) and is consumed either way.
			/// Level damage is not applied here.
			/// </summary>
			protected override bool OnPartHit(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				if (!IsHitAllowed(sender, hit))
				{
					Log.Instance.Warning($"Try to hit {nameof(CoverFold)} with Level {Level}");
					return false;
				}

				var result = Hit?.Invoke(this, hit) ?? true;
				hit.Consume();
				return result;
			}

			/// <summary>
			/// Calls the base part-hit handling with a null sender, skipping the routing in this
			/// class's override so the hit actually damages the link.
			/// </summary>
			bool ICoverFold.Fold(CellMechanic.CellContentHit contentHit) => base.OnPartHit(null, contentHit);

			/// <summary>
			/// Clears From and then runs the tuck animation. The animation is still chosen by the
			/// original visualFrom and To.
			/// </summary>
			bool ICoverFold.Tuck()
			{
				From = Direction.Undefined;

				var animationId = Animations.GetAnimationId(visualFrom, To);
				return Animations.TryRunOrDefault(Visual, animationId, "StartTuck", out _, "Tucked");
			}

			/// <summary>
			/// Collapse-cover-fold damage is always allowed, in addition to whatever the base
			/// allows.
			/// </summary>
			protected override bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit)
				=> DamageReason.IsCollapseCoverFold(hit.DamageReason) || base.IsHitAllowed(sender, hit);

			protected override bool TryRunVisualState(int fromLevel, int toLevel, out Animation animation)
			{
				// When To is set and IsPerpendicular reports false for visualFrom and To, the
				// state animation is looked up with an undefined start direction. Otherwise
				// visualFrom is used.
				var junctionClose = To != Direction.Undefined && !DirectionHelpers.IsPerpendicular(visualFrom, To);
				var stateFrom = junctionClose ? Direction.Undefined : visualFrom;

				var animationId = Animations.GetAnimationId(stateFrom, To);
				return Animations.TryRunOrDefault(Visual, animationId, "Start", out animation, "Default");
			}

			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset,
				Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				// The cell offset is replaced with zero, so the link renders at the cell position
				// without an offset.
				base.PrepareForRender(renderer, cellPosition, Vector2.Zero, cellSize, scaleFactor, color);
			}

			protected override void PerformDispose()
			{
				// Subscribers are dropped before base disposal, so no handlers are held after the
				// link is disposed.
				Hit = null;
				RequestCurrentPossibleDamageCount = null;
				base.PerformDispose();
			}

			private class CellContent : GenericCellContent<CoverFoldExtra>
			{
				private ICoverFold coverFold;

				public CellContent(ICoverFold owner, IHitStrategy hitStrategy, bool isSolid)
					: base(Id, hitStrategy, isSolid)
				{
					coverFold = owner;
				}

				/// <summary>
				/// Kite damage can never hit a link that is the last link. Other reasons fall
				/// through to the strategy.
				/// </summary>
				public override bool CanHit(DamageReason reason)
				{
					if (coverFold.IsLastLink && DamageReason.IsFromKite(reason))
						return false;
					return base.CanHit(reason);
				}

				protected override void PerformDispose()
				{
					coverFold = null;
					base.PerformDispose();
				}
			}
		}

		private partial class ColorQuadSlices : Blocker, IColorQuadSlices
		{
			public new static readonly object Id = new object();

			private delegate bool CheckColorDelegate(ItemKind colorKind);
			/// <summary>
			/// Lets colour-carrying damage through only when colorChecker accepts its kind.
			/// </summary>
			private class ColorHitStrategy : FilterHitStrategy
			{
				private readonly CheckColorDelegate colorChecker;

				public ColorHitStrategy(CheckColorDelegate colorChecker, IHitStrategy underlying)
					: base(underlying)
				{
					this.colorChecker = colorChecker;
				}

				protected override bool IsApplicableDamage(DamageReason damageReason)
				{
					// Accepts a match, flash or marble bolt whose kind passes the checker. It also
					// accepts any bonus other than flash, plus power-up, walker, long board
					// clean-up and cheat. Flash is left out of the bonus clause, so a flash of a
					// rejected colour returns false.
					if (!CheckMatch(damageReason, colorChecker)
						&& !CheckFlash(damageReason, colorChecker)
						&& !CheckBolt(damageReason, colorChecker)
						&& (!DamageReason.IsFromBonus(damageReason) || DamageReason.IsFromFlash(damageReason))
						&& !DamageReason.IsFromPowerUp(damageReason)
						&& !DamageReason.IsFromWalker(damageReason)
						&& !DamageReason.IsFromLongBoardCleanUp(damageReason)
						&& !DamageReason.IsFromCheat(damageReason))
					{
						return false;
					}

					return true;
				}

				private static bool CheckMatch(DamageReason reason, CheckColorDelegate checker)
					=> DamageReason.IsFromMatch(reason, out var kind) && checker(kind);

				private static bool CheckFlash(DamageReason reason, CheckColorDelegate checker)
					=> DamageReason.IsFromFlash(reason, out var kind) && checker(kind);

				private static bool CheckBolt(DamageReason reason, CheckColorDelegate checker)
					=> DamageReason.IsFromMarbleDamagerBolt(reason, out var kind) && checker(kind);
			}

			/// <summary>
			/// Groups the parts that share one colour kind. The constructor switches each part's
			/// visual to the animation named after the kind number, at the Kind marker.
			/// </summary>
			private class ColoredEntry
			{
				private const string KindAnimationId = "Kind";
				public List<MechanicPart> Parts { get; }
				public int Kind { get; }

				public ColoredEntry(List<MechanicPart> parts, int kind)
				{
					Parts = parts;
					Kind = kind;
					foreach (var part in parts)
					{
						part.Visual.TryRunAnimation(Kind.ToString(), KindAnimationId);
					}
				}
			}

			private class CellContent : GenericCellContent<ColorQuadSlicesExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid)
					: base(Id, strategy, isSolid)
				{
				}

				/// <summary>
				/// Same as the base TryHit, except that a match hit declined by the strategy is
				/// also absorbed.
				/// </summary>
				public override bool TryHit(CellMechanic.CellContentHit hit)
				{
					ThrowIfDisposed();
					if (ApplyHit(hit))
						return RaiseHit(hit);

					if (DamageReason.IsFromMatch(hit.DamageReason))
						hit.Absorb();

					return false;
				}
			}

			/// <summary>
			/// Disallowed hits go straight to the base handling without collecting anything.
			/// Allowed hits move colour entries from coloredEntries to collectedEntries first, so
			/// that HitParts can report those entries' parts.
			/// </summary>
			protected override bool OnPartHit(ICellContent sender, CellMechanic.CellContentHit hit)
			{
				if (!IsHitAllowed(sender, hit))
					return base.OnPartHit(sender, hit);

				// Break-all hits collect every remaining entry at once.
				if (hit.IsBreakAllLevels)
				{
					collectedEntries.UnionWith(coloredEntries);
					coloredEntries.Clear();
				}
				else
				{
					// The out variable is shared across the chained calls, and the first call that
					// succeeds sets the kind.
					var isFromMatchOrFlashOrHighPriorityBolt =
						DamageReason.IsFromMatch(hit.DamageReason, out var kind)
						|| DamageReason.IsFromFlash(hit.DamageReason, out kind)
						|| DamageReason.IsFromMarbleDamagerBolt(hit.DamageReason, out kind);
					// Colour damage picks a random remaining entry of the matching kind. Any other
					// damage picks any remaining entry. If GetRandom yields null, nothing moves.
					var entry = isFromMatchOrFlashOrHighPriorityBolt
						? coloredEntries.Where(p => p.Kind == (int)kind).GetRandom()
						: coloredEntries.GetRandom();
					if (entry != null)
					{
						coloredEntries.Remove(entry);
						collectedEntries.Add(entry);
					}
				}

				return base.OnPartHit(sender, hit);
			}

			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);
				// Every level step raises one part hit carrying the parts of all collected
				// entries. For startLevel 3 and destinationLevel 1, the same parts are raised
				// twice. Collected entries are cleared only after the loop.
				for (var refLevel = startLevel - 1; refLevel >= destinationLevel; refLevel--)
				{
					Level = refLevel;
					var hitData = new MechanicHitData();
					foreach (var entry in collectedEntries)
					{
						foreach (var part in entry.Parts)
						{
							hitData.Parts.Add(part);
							if (hitData.IsPartThrownIntoFly && refLevel == 0)
							{
								HideShadow();
							}
						}
					}
					RaisePartHit(hitData);
				}
				collectedEntries.Clear();
				hit.Consume();
			}

			/// <summary>
			/// True when any remaining colour entry has this kind. The comparison casts the kind to
			/// int.
			/// </summary>
			private bool HasKind(ItemKind kind)
				=> coloredEntries.Any(p => p.Kind == (int)kind);
		}

		private class GravityCap : Blocker
		{
			public new static readonly object Id = new object();

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.GravityCap;

			public GravityCap(Node container, IMechanicType type, GravityCapExtra extra)
				: base(container, type, extra.Level, true)
			{
				// The same per-cell or shared split as HardTrash, but the cloned strategy is used
				// without a filter wrapper.
				var commonHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = commonHitStrategy ?? Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			private class CellContent : GenericCellContent<GravityCapExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid)
					: base(Id, hitStrategy, isSolid)
				{
				}
			}
		}

		/// <summary>
		/// Builds its cells the same way as GravityCap, on the CrawlerArea layer.
		/// </summary>
		private class CrawlerArea : Blocker, ICrawlerArea
		{
			public new static readonly object Id = new object();

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.CrawlerArea;

			public CrawlerArea(Node container, IMechanicType type, CrawlerAreaExtra extra)
				: base(container, type, extra.Level, true)
			{
				var commonHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = commonHitStrategy ?? Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			private class CellContent : GenericCellContent<CrawlerAreaExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid)
					: base(Id, hitStrategy, isSolid)
				{
				}
			}
		}

		/// <summary>
		/// A single-level mechanic that takes no hits. It moves through ICrawler.Move and is broken
		/// only through ICrawler.Free. An idle animation loops on the visual's late tasks.
		/// </summary>
		private class Crawler : LayeredMechanic, ICrawler
		{
			public new static readonly object Id = new object();

			private const string StartMarkerId = "Start";
			private const string DefaultMarkerId = "Default";

			private readonly Dictionary<Direction, Animation> moveAnimations;
			private readonly Widget content;

			public event CrawlerFlyHandler TakingOff;
			public event CrawlerFlyHandler Landing;

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.Crawler;

			public Crawler(Node container, IMechanicType type, CrawlerExtra crawlerExtra)
				: base(container, type, 1)
			{
				// Only directions with a "Move" + direction animation are stored. Move treats a
				// missing direction as having no animation.
				moveAnimations = new Dictionary<Direction, Animation>(DirectionHelpers.AllDirections.Length);
				foreach (var direction in DirectionHelpers.AllDirections)
				{
					if (Visual.Animations.TryFind("Move" + direction, out var animation))
					{
						moveAnimations.Add(direction, animation);
					}
				}
				// Uses the visual of the first part at the current level, or a new detached widget
				// if there is no such part.
				content = partsByLevel.GetValueOrDefault(Level)?.FirstOrDefault()?.Visual ?? new Widget();
				Visual.LateTasks.Add(IdleRoutine);

				var commonHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = commonHitStrategy ?? Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset,
				Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				base.PrepareForRender(renderer, cellPosition, cellOffset, cellSize, scaleFactor, color);
				// Divides the outer scale by AdditionalScale and gives the content that factor
				// back, so the content's overall scale matches what the base set. For example,
				// with AdditionalScale 2 the outer visual is halved and the content is doubled.
				Visual.Scale /= AdditionalScale;
				content.Scale = AdditionalScale;
			}

			protected override void PerformDispose()
			{
				TakingOff = null;
				Landing = null;
				moveAnimations.Clear();
				base.PerformDispose();
			}

			/// <summary>
			/// Every ordinary hit is refused, and the hit and break overrides do nothing.
			/// </summary>
			protected override bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit) => false;

			protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				animation = null;
			}

			protected override void BreakMechanic(int fromLevel, Animation animation) { }

			/// <summary>
			/// Raises one part hit with the parts stored for the current Level. If there are none,
			/// nothing is raised.
			/// </summary>
			private void HitParts()
			{
				if (!partsByLevel.TryGetValue(Level, out var parts))
					return;

				var hitData = new MechanicHitData();
				hitData.Parts.AddRange(parts);
				RaisePartHit(hitData);
			}

			/// <summary>
			/// Waits a random delay between the configured minimum and maximum seconds, plays Idle
			/// from its Start marker and waits for it, then repeats. It stops when there is no Idle
			/// animation or the marker cannot be run.
			/// </summary>
			private IEnumerator<object> IdleRoutine()
			{
				if (!Visual.Animations.TryFind("Idle", out var idleAnimation))
					yield break;

				while (true)
				{
					yield return global::Lime.Mathf.RandomFloat(Match3GlobalEnvironment.Instance.Config.CrawlerIdleDelayMinSec,
						Match3GlobalEnvironment.Instance.Config.CrawlerIdleDelayMaxSec);
					if (!idleAnimation.TryRun(StartMarkerId))
						yield break;
					yield return idleAnimation;
				}
			}

			/// <summary>
			/// TakingOff is always raised first. Landing follows when the move animation stops,
			/// after the animation is reset to Default. If there is no animation for the direction,
			/// or it cannot start, Landing is raised at once.
			/// </summary>
			void ICrawler.Move(Direction direction)
			{
				TakingOff?.Invoke(this, direction);
				if (moveAnimations.TryGetValue(direction, out var moveAnimation) && moveAnimation.TryRun(StartMarkerId))
				{
					moveAnimation.SubscribeStopped(() =>
					{
						moveAnimation.TryRun(DefaultMarkerId);
						Landing?.Invoke(this, direction);
					});
				}
				else
				{
					Landing?.Invoke(this, direction);
				}
			}

			/// <summary>
			/// MechanicFree is raised before the part hit for the current level.
			/// </summary>
			void ICrawler.Free()
			{
				MechanicFree?.Invoke(this);
				HitParts();
			}

			private class CellContent : GenericCellContent<CrawlerExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid)
					: base(Id, hitStrategy, isSolid)
				{
				}
			}
		}

		/// <summary>
		/// Builds its cells the same way as GravityCap, on the Obstacles layer.
		/// </summary>
		private class HardBrick : Blocker
		{
			public new static readonly object Id = new object();

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.Obstacles;

			public HardBrick(Node container, IMechanicType type, HardBrickExtra extra)
				: base(container, type, extra.Level, true)
			{
				var commonHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = commonHitStrategy ?? Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			private class CellContent : GenericCellContent<HardBrickExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid)
					: base(Id, hitStrategy, isSolid)
				{
				}
			}
		}

		private class HardQuadSlices : Blocker
		{
			public new static readonly object Id = new object();

			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.HardQuadSlices;

			public HardQuadSlices(Node container, IMechanicType type, HardQuadSlicesExtra extra)
				: base(container, type, extra.Level, true)
			{
				var commonHitStrategy = IsEachCellDamage ? null : Cloner.Clone(type.HitStrategy);
				for (var y = 0; y < Size.Height; y++)
				{
					for (var x = 0; x < Size.Width; x++)
					{
						var strategy = commonHitStrategy ?? Cloner.Clone(type.HitStrategy);
						RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset,
				Vector2 cellSize, Vector2 scaleFactor, Color4 color)
			{
				// The cell offset is replaced with zero, as in CoverFold.
				base.PrepareForRender(renderer, cellPosition, Vector2.Zero, cellSize, scaleFactor, color);
			}

			private class CellContent : GenericCellContent<HardQuadSlicesExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid)
					: base(Id, hitStrategy, isSolid)
				{
				}
			}
		}

		/// <summary>
		/// Base cell content that holds a hit strategy and a Hit event. Composition and
		/// decomposition throw NotSupportedException.
		/// </summary>
		private class GenericCellContent<TExtra> : Disposable, ICellContent where TExtra : ICellExtraData
		{
			private IHitStrategy hitStrategy;

			public object KindId { get; }
			public bool IsSolid { get; }
			public event CellContentHitHandler Hit;

			protected GenericCellContent(object id, IHitStrategy strategy, bool isSolid)
			{
				hitStrategy = strategy;
				KindId = id;
				IsSolid = isSolid;
			}

			public bool TryCompose(int interactionLayer, ICellContent content)
			{
				throw new NotSupportedException();
			}

			public bool TryDecompose(int interactionLayer, out ICellContent decomposedContent)
			{
				throw new NotSupportedException();
			}

			public bool TryDecompose(out IReadOnlyDictionary<int, ICellContent> decomposedContents)
			{
				throw new NotSupportedException();
			}

			public virtual bool CanHit(DamageReason reason)
			{
				ThrowIfDisposed();
				return hitStrategy.CanHit(reason);
			}

			/// <summary>
			/// The strategy is asked first, and Hit is raised only if it accepts the damage. A
			/// declined hit is marked as declined. With no Hit subscriber, an accepted hit returns
			/// true.
			/// </summary>
			public virtual bool TryHit(CellMechanic.CellContentHit hit)
			{
				ThrowIfDisposed();
				return ApplyHit(hit) && RaiseHit(hit);
			}

			public virtual void ResetDamage()
			{
				ThrowIfDisposed();
				hitStrategy.Reset();
			}

			/// <summary>
			/// Pops an extra of type TExtra through CellExtraFactory. If none is popped,
			/// removedExtra is null and the result is false.
			/// </summary>
			public virtual bool TryRemoveExtraData(ICollection<ICellExtraData> extras, out ICellExtraData removedExtra)
			{
				if (CellExtraFactory.TryPop(extras, out TExtra removedExtraTyped))
				{
					removedExtra = removedExtraTyped;
					return true;
				}
				removedExtra = null;
				return false;
			}

			public bool Equals(ICellContent other)
			{
				// A composite content performs the comparison from its own side. Otherwise the
				// static object.Equals(object, object) is used.
				return other is CompositeCellContent c ? c.Equals(this) : Equals(this, other);
			}

			protected bool ApplyHit(CellMechanic.CellContentHit hit)
			{
				if (ApplyDamage(hit.DamageReason))
					return true;

				hit.Decline();
				return false;
			}

			protected bool ApplyDamage(DamageReason reason)
			{
				return hitStrategy.TryHit(reason);
			}

			protected bool RaiseHit(CellMechanic.CellContentHit hit)
			{
				return Hit?.Invoke(this, hit) ?? true;
			}

			/// <summary>
			/// Drops subscribers and the strategy. Later calls to CanHit, TryHit or ResetDamage
			/// throw through ThrowIfDisposed.
			/// </summary>
			protected override void PerformDispose()
			{
				Hit = null;
				hitStrategy = null;
			}
		}

		/// <summary>
		/// Inert content with one kind id: it is never solid, refuses every hit, ignores
		/// subscriptions and holds nothing to dispose.
		/// </summary>
		private sealed class EmptyCellContent : ICellContent
		{
			public object KindId => Id;
			public bool IsSolid => false;

			public event CellContentHitHandler Hit { add { } remove { } }

			public bool CanHit(DamageReason reason)
			{
				return false;
			}

			public bool TryHit(CellMechanic.CellContentHit hit)
			{
				return false;
			}

			public void ResetDamage()
			{
			}

			public bool TryRemoveExtraData(ICollection<ICellExtraData> extras, out ICellExtraData removedExtra)
			{
				removedExtra = null;
				return false;
			}

			public void Dispose()
			{
			}

			public bool TryCompose(int interactionLayer, ICellContent content)
			{
				return false;
			}

			public bool TryDecompose(int interactionLayer, out ICellContent decomposedContent)
			{
				decomposedContent = null;
				return false;
			}

			public bool TryDecompose(out IReadOnlyDictionary<int, ICellContent> decomposedContents)
			{
				// Returns an empty dictionary rather than null, even though the result is false.
				decomposedContents = new Dictionary<int, ICellContent>(0);
				return false;
			}

			public bool Equals(ICellContent other)
			{
				return other is CompositeCellContent c ? c.Equals(this) : Equals(this, other);
			}

			public static readonly object Id = new object();
		}
	}
}
