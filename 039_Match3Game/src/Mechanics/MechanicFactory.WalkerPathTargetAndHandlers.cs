/*
 * Defines the walker mechanic's board pieces: the walker, the path tiles it follows and the target
 * it arrives at, plus shared handler delegates. A hit on the walker does not lower its level; it
 * adds charge. While moving, the walker draws itself one cell ahead, and it reports moves through
 * Moving and Moved events whose CancelEventArgs let listeners veto a step. Path tiles reject every
 * hit; entering the final tile or leaving any tile raises MechanicBreak, then Broken once the
 * break animation stops. A target accepts only walker damage, absorbs other hits, and is forced to
 * level 0 once its lost levels reach the count given in its extra.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
    public static partial class MechanicFactory
    {
        private partial class Walker : Blocker, IWalker
        {
            /// <summary>
            /// Shared identity object for the walker kind; each walker CellContent passes it to its
            /// base.
            /// </summary>
            public static readonly object Id = new object();

            /// <summary>
            /// Per-cell content of the walker; damage caused by a walker skips the base hit path
            /// and is applied directly.
            /// </summary>
            private class CellContent : GenericCellContent<WalkerExtra>
            {
                public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid) { }

                /// <summary>
                /// Applies the damage without the walker check of TryHit and without raising a hit.
                /// </summary>
                public void ExcludeDamage(DamageReason damage)
                {
                    ApplyDamage(damage);
                }

                public override bool TryHit(CellMechanic.CellContentHit hit)
                {
                    // Damage not caused by a walker goes through the normal strategy path.
                    if (!DamageReason.IsFromWalker(hit.DamageReason)) return base.TryHit(hit);

                    ThrowIfDisposed();

                    // The hit is raised only when ApplyDamage reports success, so rejected walker
                    // damage stays silent.
                    return ApplyDamage(hit.DamageReason) && RaiseHit(hit);
                }
            }

            protected override bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit)
            {
                // A walker in motion ignores all hits; otherwise the base rules decide.
                return base.IsHitAllowed(sender, hit) && State != WalkerState.Moving;
            }

            protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
            {
                // A hit here never lowers the walker's level: it adds charge, raises an empty part
                // hit and consumes the hit with no animation.
                var wasCharged = Charge > 0;

                Charge += GetChargeFromHit(hit);

                // The charging animation starts only when charge goes from zero to positive; e.g.
                // charge 0 plus 2 starts it, while charge 2 plus 2 does not.
                if (!wasCharged && Charge > 0)
                {
                    TryRunChargeState(isCharging: true);
                }

                RaisePartHit(new MechanicHitData());
                animation = null;
                hit.Consume();
            }

            protected override SimpleRenderJob GetRenderJob(IntVector2 coordinate, Vector2 offset, byte? stencilValue)
            {
                // A resting walker renders at its own cell.
                if (moveDirection == Direction.Undefined)
                {
                    return base.GetRenderJob(coordinate, offset, stencilValue);
                }

                // While moving, the walker is drawn at the neighbouring cell in its move
                // direction, one priority step below the order computed for that cell.
                var squeakCoordinate = coordinate + moveDirection.ToIntVector();
                var playerThrown = base.GetRenderJob(squeakCoordinate, offset, stencilValue);
                playerThrown.Priority = CalcRenderOrder(squeakCoordinate, offset, -1) - 1;
                return playerThrown;
            }

            /// <summary>
            /// Every part takes walker damage through its own content; the order tells walkers
            /// apart and goes into each damage the walker creates.
            /// </summary>
            public Walker(Node container, IMechanicType type, WalkerExtra extra)
                : base(container, type, extra.Level, true)
            {
                // The extra's order is stored before the visual is touched.
                order = extra.Order;
                // Falls back to a detached widget when the visual has no Content node, so the
                // field is never null.
                content = Visual.TryFind<Widget>("Content") ?? new Widget();
                moveDirection = Direction.Undefined;
                State = WalkerState.Idle;

                // Each cell of the footprint gets its own content with its own cloned strategy
                // instance.
                for (var y = 0; y < Size.Height; y++)
                {
                    for (var x = 0; x < Size.Width; x++)
                    {
                        RegisterPart(new CellContent(type.HitStrategy.Clone(), IsSolid), new IntVector2(x, y));
                    }
                }
            }

            protected override void BreakMechanic(int fromLevel, Animation animation) { }

            /// <summary>
            /// Listeners get a fresh CancelEventArgs and may set Cancel to veto the move; the
            /// caller reads args afterwards.
            /// </summary>
            private void RaiseMoving(Direction direction, out CancelEventArgs args)
            {
                args = new CancelEventArgs();
                Moving?.Invoke(this, direction, args);
            }

            private void RaiseMoved(Direction direction)
            {
                Moved?.Invoke(this, direction);
            }

            protected override void PerformDispose()
            {
                // Clears all four event subscriptions before the base disposal, so a disposed
                // walker neither calls nor holds any listener.
                Moving = null;
                Moved = null;
                DamageCreated = null;
                RequestCurrentPossibleDamageCount = null;
                base.PerformDispose();
            }

            private bool TryRunChargeState(bool isCharging)
            {
                // Tries the Charging or Discharging marker of the Charge animation and falls back
                // to its Default marker; returns false when neither runs.
                return Visual.TryRunAnimation(isCharging ? "Charging" : "Discharging", "Charge") ||
                       Visual.TryRunAnimation("Default", "Charge");
            }

            private bool TryRunMovementState(Direction direction, out Animation animation, Action callback = null)
            {
                // Runs the Movement animation at the marker named after the direction, or at
                // Default.
                if (Visual.Animations.TryFind("Movement", out animation))
                {
                    if (animation.TryRun(direction.ToString()) || animation.TryRun("Default"))
                    {
                        if (callback != null)
                        {
                            // The callback then runs when the animation stops.
                            animation.SubscribeStopped(callback);
                        }
                        return true;
                    }
                }

                // When no movement animation starts, the callback runs at once, so the caller's
                // continuation happens either way.
                callback?.Invoke();

                return false;
            }

            private static int GetChargeFromHit(CellMechanic.CellContentHit hit)
            {
                // Without a hit or a damage reason, the walker gains no charge.
                if (hit?.DamageReason is null)
                {
                    return 0;
                }

                // Non-flash bonus damage and any power-up damage use the bonus amount from config;
                // all other damage, flash included, uses the default amount.
                var isFromBonus = (DamageReason.IsFromBonus(hit.DamageReason) && !DamageReason.IsFromFlash(hit.DamageReason)) || DamageReason.IsFromPowerUp(hit.DamageReason);

                return isFromBonus ? Match3GlobalEnvironment.Instance.Config.WalkerDamageFromBonus : Match3GlobalEnvironment.Instance.Config.WalkerDamageDefault;
            }
        }

        /// <summary>
        /// Path tile: From and To give where the walker comes from and goes to, and an undefined To
        /// marks the destination tile.
        /// </summary>
        private class WalkerPath : LayeredMechanic, IWalkerPath
        {
            public static readonly object Id = new object();
            /// <summary>
            /// Break data with value zero, shared by every break of any path tile.
            /// </summary>
            private static readonly MechanicBreakData EmptyBreakData = new MechanicBreakData(0);

            public override object KindId => Id;

            public override BoardLayer BoardLayer => BoardLayer.WalkerPath;

            public Direction From { get; }

            public Direction To { get; }

            public int Order { get; }

            public WalkerPath(Node container, IMechanicType type, WalkerPathExtra extra) : base(container, type, 1)
            {
                void LogErrorOfFormatExtra(string message)
                {
                    Log.Instance.Error("WalkerPathExtra is invalid", new FormatException(message));
                }

                // Invalid direction pairs are only logged; construction goes on with the given
                // values.
                if (extra.From == Direction.Undefined && extra.To == Direction.Undefined)
                {
                    LogErrorOfFormatExtra("At least one direction must be specified.");
                }
                else if (extra.From == extra.To)
                {
                    LogErrorOfFormatExtra("Directions can not be equals.");
                }

                From = extra.From;
                To = extra.To;
                // An order below 1 is raised to 1.
                Order = extra.Order.Max(1);

                // Shows the animation for this direction pair, or its Default marker, then colours
                // the tile by order.
                Animations.TryRunOrDefault(Visual, Animations.GetAnimationId(From, To), nameof(Animations.Default));
                Animations.TryRunOrDefault(Visual, Animations.Color, Markers.GetMarkerId(Order));
            }

            public void WalkerEnter()
            {
                var animationId = Animations.GetAnimationId(From, To);

                // Reaching the destination ends the tile; any other tile plays its Start marker.
                if (To == Direction.Undefined)
                {
                    BreakWithAnimation(animationId);
                }
                else
                {
                    Animations.TryRunOrDefault(Visual, animationId, Markers.Start);
                }
            }

            public void WalkerLeave()
            {
                // Leaving always breaks the tile, using the animation for an undefined From and
                // this tile's To.
                BreakWithAnimation(Animations.GetAnimationId(Direction.Undefined, To));
            }

            /// <summary>
            /// Path tiles take no damage, so they report none possible.
            /// </summary>
            public override int GetCurrentPossibleDamageCount()
            {
                return 0;
            }

            private void BreakWithAnimation(string animationId)
            {
                // MechanicBreak fires before the animation starts; Broken follows only when the
                // animation stops, or at once if none runs.
                MechanicBreak?.Invoke(this, EmptyBreakData);

                if (Animations.TryRunOrDefault(Visual, animationId, Markers.Start, out var breakAnimation, nameof(Animations.Default)))
                {
                    breakAnimation.SubscribeStopped(RaiseBroken);
                }
                else
                {
                    RaiseBroken();
                }
            }

            protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
            {
                // Draws at the cell position with zero offset, whatever cell offset is passed in.
                var zeroOffset = Vector2.Zero;
                base.PrepareForRender(renderer, cellPosition, zeroOffset, cellSize, scaleFactor, color);
            }

            protected override bool IsHitAllowed(ICellContent sender, CellMechanic.CellContentHit hit)
            {
                // Path tiles reject every hit.
                return false;
            }

            protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
            {
                animation = null;
            }

            protected override SimpleRenderJob GetRenderJob(IntVector2 coordinate, Vector2 offset, byte? stencilValue)
            {
                // Destination tiles are layered by the side they are entered from: Up -20, Left
                // -10, Right +10, Down +20, and 0 for anything else.
                int DirectionPriority(Direction from)
                {
                    switch (from)
                    {
                        case Direction.Up:
                            return -20;
                        case Direction.Down:
                            return +20;
                        case Direction.Left:
                            return -10;
                        case Direction.Right:
                            return +10;
                        default:
                            return 0;
                    }
                }

                var walkerPath = base.GetRenderJob(coordinate, offset, stencilValue);
                var isDestination = To == Direction.Undefined;
                // Non-destination tiles sit 5 below their base priority; e.g. a destination
                // entered from Down sits 20 above its own.
                walkerPath.Priority += isDestination ? DirectionPriority(From) : -5;
                return walkerPath;
            }

            protected override void BreakMechanic(int fromLevel, Animation animation) { }
        }

        /// <summary>
        /// Target that walkers arrive at; it shows one placeholder node per level and gives up its
        /// remaining levels once enough have been lost.
        /// </summary>
        private class WalkerTarget : Blocker, IWalkerTarget
        {
            public static readonly object Id = new object();
            /// <summary>
            /// Placeholder names are this prefix plus a two-digit index; e.g. index 3 gives
            /// WalkerNeutral03.
            /// </summary>
            private const string WalkerPlaceholderPrefix = "WalkerNeutral";
            /// <summary>
            /// Maps a level index to its placeholder node; indexes with no matching node are
            /// absent.
            /// </summary>
            private readonly Dictionary<int, Node> walkerPlaceholder;
            /// <summary>
            /// Count still to go, taken from the extra's level and lowered by the levels each hit
            /// removes.
            /// </summary>
            private int walkersLeft;

            public override object KindId => Id;

            public override BoardLayer BoardLayer => BoardLayer.Walker;

            public int Order { get; }

            private class CellContent : GenericCellContent<WalkerTargetExtra>
            {
                public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid) { }

                public override bool TryHit(CellMechanic.CellContentHit hit)
                {
                    // A hit that the strategy rejects is absorbed rather than passed on, and is
                    // reported as not taken.
                    if (base.TryHit(hit)) return true;

                    hit.Absorb();
                    return false;
                }
            }

            /// <summary>
            /// Lets through only walker damage; CanHit applies the same filter as
            /// IsApplicableDamage.
            /// </summary>
            private class FromWalkerOnlyHitStrategy : FilterHitStrategy
            {
                public FromWalkerOnlyHitStrategy(IHitStrategy underlying) : base(underlying) { }

                public override bool CanHit(DamageReason damageReason)
                {
                    return IsApplicableDamage(damageReason);
                }

                protected override bool IsApplicableDamage(DamageReason damageReason)
                {
                    return DamageReason.IsFromWalker(damageReason);
                }
            }

            public WalkerTarget(Node container, IMechanicType type, WalkerTargetExtra extra)
                : base(container, type, type.HitCount, true)
            {
                var hitCount = type.HitCount;

                // The remaining count comes from the extra, separate from the level set by
                // HitCount.
                walkersLeft = extra.Level;
                walkerPlaceholder = new Dictionary<int, Node>(hitCount);
                // Order is clamped to 1 through the configured target colour count; e.g. 7 with 4
                // colours becomes 4.
                Order = extra.Order.Clamp(1, Match3GlobalEnvironment.Instance.Config.WalkerTargetColorCount);

                Animations.TryRunOrDefault(Visual, Animations.Color, Markers.GetMarkerId(Order));

                // Indexes run from 1 to HitCount, matching the levels a hit can start from.
                for (var i = 1; i <= hitCount; i++)
                {
                    var placeholderName = WalkerPlaceholderPrefix + $"{i:00}";

                    if (Visual.TryFind(placeholderName, out Node placeholder))
                    {
                        walkerPlaceholder.Add(i, placeholder);
                    }
                }

                // With per-cell damage, each cell gets its own filtered strategy; otherwise every
                // cell shares one instance.
                var sharedStrategy = IsEachCellDamage ? null : new FromWalkerOnlyHitStrategy(type.HitStrategy.Clone());

                for (var y = 0; y < Size.Height; y++)
                {
                    for (var x = 0; x < Size.Width; x++)
                    {
                        var strategy = sharedStrategy ?? new FromWalkerOnlyHitStrategy(type.HitStrategy.Clone());
                        RegisterPart(new CellContent(strategy, IsSolid), new IntVector2(x, y));
                    }
                }
            }

            public override int GetCurrentPossibleDamageCount()
            {
                return 0;
            }

            protected override void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
            {
                // Each hit lowers the count by the levels it removes; e.g. with 2 left, a hit from
                // 3 to 2 leaves 1, and the next hit leaves 0 and forces destination level 0.
                walkersLeft -= startLevel - destinationLevel;

                if (walkersLeft <= 0)
                {
                    destinationLevel = 0;
                }

                // The base applies the possibly lowered destination level.
                base.HitParts(hit, startLevel, destinationLevel, out animation);

                // For walker damage, the placeholder of the starting level takes the walker's
                // order colour and a movement marker named after its direction.
                if (DamageReason.IsFromWalker(hit.DamageReason, out var direction, out var order))
                {
                    if (walkerPlaceholder.TryGetValue(startLevel, out var walker))
                    {
                        Animations.TryRunOrDefault(walker, Animations.Color, Markers.GetMarkerId(order));
                        Animations.TryRunOrDefault(walker, Animations.Movement, direction.ToString());
                        // A tiny update applies the just-started animations to the placeholder at
                        // once.
                        walker.Update(0.001f);
                    }
                }
            }

            protected override void PrepareForRender(ILayeredRenderer renderer, Vector2 cellPosition, Vector2 cellOffset, Vector2 cellSize, Vector2 scaleFactor, Color4 color)
            {
                var zeroOffset = Vector2.Zero;
                // Same zero-offset draw as the path tile.
                base.PrepareForRender(renderer, cellPosition, zeroOffset, cellSize, scaleFactor, color);
            }
        }

        /// <summary>
        /// Handler signatures for mechanic hit, break, broken and free notifications.
        /// </summary>
        public delegate void MechanicHitHandler(IMechanic mechanic, MechanicHitData hitData);
        public delegate void MechanicBreakHandler(IMechanic mechanic, MechanicBreakData breakData);
        public delegate void MechanicBrokenHandler(IMechanic mechanic);
        public delegate void MechanicFreeHandler(IMechanic mechanic);
        private enum MechanicNesting
        {
            Undefined,
            Apart,
            Partial,
            Full
        }

    }
}
