/*
 * Advances the whole board by one frame. A grid scan first moves every cell's item through its
 * state: swap completion, falling, flying, the dying effects, flash locks and idle effects. The
 * same scan counts down the timers and applies any damage that fell due this frame, queuing hit
 * bonuses for later. After the scan, the queued bonuses fire and the pending swap is checked.
 * Matches are then found, and matches that touch cells still in motion are deferred. The remaining
 * matches become bonus spawns, score, flying marbles and butter. Swaps that produced no match are
 * reverted, modifier bonuses fire and new bonus items spawn. Last come cornerstone delivery, idle
 * tracking, the moves finder and per-frame helpers. Reservations in cellRaceResolver, tagged for
 * swap, match or color damager, are the state that ties these stages together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using Match3.Game.Mechanics.CellMechanic;
using Yuzu;

namespace Match3.Game
{
    public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, Match3.Game.Common.Components.IMatch3EventReactionStrategy.IEnvironment
    {
        /// <summary>
        /// Called once per frame with the elapsed time. Rendering positions use the raw dt, while
        /// the spring and ballistic motions use the capped delta. If CheckSwap rejects a swap, the
        /// method returns early and skips everything after it, including the moves finder and the
        /// hidden object updates.
        /// </summary>
        void UpdateState(float dt)
        {
            // c1 and c2 are the two coordinates of the swap being resolved this frame. They start
            // from the saved swap when savedSwapItem1 is valid, and otherwise come from cells that
            // finish a forward swap during the scan.
            IntVector2? c1 = null;
            IntVector2? c2 = null;
            // Becomes true once any cell finishes its forward swap this frame. This turns on the
            // pass near the end that swaps back pairs that are still waiting in TestingForMatch.
            var hasSwappedForward = false;
            // The turn events come only from the saved swap; a swap detected during the scan
            // passes null to CheckSwap.
            HashSet<TurnEvent> turnEvents = null;
            if (savedSwapItem1 != LogicBoard.InvalidCell) {
                c1 = savedSwapItem1;
                c2 = savedSwapItem2;
                turnEvents = savedTurnEvents;
            }
            // Bonuses hit during the grid scan are collected here and fired only after every cell
            // has been visited. Each entry holds the coordinate, the break type and the damage
            // reason to pass on to FireBonus.
            List<Tuple<IntVector2, BreakType, DamageReason>> fireBonusesAfterTurn = null;
            // don't break during debugging
            var delta = Mathf.Min(dt, 0.06f);
            // Visits every cell column by column; null entries are holes in the board shape and
            // are skipped.
            for (var x = 0; x < Width; x++) {
                for (var y = 0; y < Height; y++) {
                    Cell c = Cells[x, y];
                    if (c == null) {
                        continue;
                    }
                    // Holds at most one damage for this cell for this frame. The sources are an
                    // expired auto-destroy timer, a blasting blocker bomb or an expired delayed
                    // damage, and a later source overwrites an earlier one in that order.
                    DamageReason damageReason = null;
                    BreakType damageAttribute = BreakType.Default;
                    // Set only when the delayed damage carries butter and the cell passes the long
                    // content exclusion check below; the later branches may clear it again.
                    var tryButterGettingToIngredient = false;
                    if (c.Item != null) {
                        // The implosion timer counts down for every item whatever its state, and
                        // never drops below zero.
                        c.Item.bombImplosionEffectTimer = Mathf.Max(0, c.Item.bombImplosionEffectTimer - dt);
                    }
                    // The swap animation ends in SwappedForward or SwappedBackward. A forward swap
                    // moves to TestingForMatch so that the match pass can decide whether it
                    // stands. A backward swap simply returns to Idle. In both cases the swap
                    // reservation is released.
                    if (c.state.IsSwapping()) {
                        if (c.state == CellState.SwappedForward) {
                            c.state = CellState.TestingForMatch;
                            hasSwappedForward = true;
                            // Only the first two forward-swapped cells are recorded; slots already
                            // filled from the saved swap are kept.
                            if (c1 == null) {
                                c1 = new IntVector2(x, y);
                            } else if (c2 == null) {
                                c2 = new IntVector2(x, y);
                            }
                            cellRaceResolver.Free(c.Coordinate, reserveBySwapTag);
                        } else if (c.state == CellState.SwappedBackward) {
                            c.state = CellState.Idle;
                            cellRaceResolver.Free(c.Coordinate, reserveBySwapTag);
                        }
                    } else if (c.Item != null) {
                        Item item = c.Item;
                        float clipping = 0;
                        Direction clipDirection = Direction.Up;
                        // c.timer runs from 0 to 1 as the item crosses one cell, and the item is
                        // drawn (1 - timer) cells away toward its fall source. For example, a
                        // timer of 0.25 puts it 0.75 CellSize from the center. A side fall adds
                        // the same amount again along the source direction rotated clockwise,
                        // scaled by sideFall.
                        if (c.state == CellState.Falling) {
                            float factor = 1 - c.timer;
                            var itemOffset = factor * LogicBoard.CellSize;
                            var fallingItemPosition =
                                CellCenter(x, y) + c.currentFallSource.ToVector() * itemOffset;
                            if (c.sideFall != 0) {
                                fallingItemPosition += c.currentFallSource.RotateCW().ToVector() * c.sideFall *
                                    itemOffset;
                            }
                            item.Position = fallingItemPosition;
                            // Spawner cells and teleport exits clip an item that enters straight
                            // along the fall axis, and clipping is the part still outside the
                            // cell. When the item is leaving a teleport, the pair offset points to
                            // where its other half sits in the source cell at the same timer,
                            // relative to the current position. An item entering from a teleport
                            // spawner for the first time, with no teleports yet, gets no pair.
                            if (c.spawner || c.teleportSource != LogicBoard.InvalidCell) {
                                if (c.sideFall == 0 && c.currentFallSource == c.FallDirection.Inverse()) {
                                    clipping = factor;
                                    clipDirection = c.currentFallSource;
                                    var isTeleportingFirst = item.teleports == null && c.teleportSpawner;
                                    if (c.teleportSource != LogicBoard.InvalidCell && c.sideFall == 0 && !isTeleportingFirst) {
                                        item.clippingPairOffset = CellCenter(c.teleportSource) +
                                            GetCell(c.teleportSource).FallDirection.ToVector() * c.timer * LogicBoard.CellSize -
                                            fallingItemPosition;
                                        item.clippingPairDirection = GetCell(c.teleportSource).FallDirection;
                                    } else {
                                        item.clippingPairOffset = Vector2.Zero;
                                        item.clippingPairDirection = Direction.Undefined;
                                    }
                                }
                            }
                            // The speed grows by ItemFallAcceleration per second up to
                            // ItemFallMaxSpeed. The timer then advances by speed times dt, further
                            // scaled by ItemSideFallSpeedFactor for diagonal falls.
                            item.fallingSpeed = Mathf.Min(ItemFallMaxSpeed, item.fallingSpeed + dt * ItemFallAcceleration);
                            var wasTimerValue = c.timer;
                            if (c.sideFall != 0) {
                                var k = Match3GlobalEnvironment.Instance.Config.ItemSideFallSpeedFactor;
                                c.timer += item.fallingSpeed * dt * k;
                            } else {
                                c.timer += item.fallingSpeed * dt;
                            }
                            // The checked neighbor is one step along FallDirection, the cell this
                            // item is falling into. If that cell's item is also falling and is
                            // behind this one, this item drops back to the base ItemFallSpeed and
                            // its timer is clamped to at most 1, which keeps it from running ahead
                            // of the item below.
                            var cIntCurrentFallSource = c.Coordinate + c.FallDirection.ToIntVector();
                            if (TryGetCell(cIntCurrentFallSource, out var cellwCorrectClipping) &&
                                cellwCorrectClipping.state == CellState.Falling &&
                                cellwCorrectClipping.Item != null) {
                                if (cellwCorrectClipping.timer < c.timer) {
                                    item.fallingSpeed = ItemFallSpeed;
                                    c.timer = c.timer.Clamp(0, 1);
                                }
                            }
                            // On reaching 1 the cell lands, or it becomes LockedByFlash when a
                            // color damager has reserved it. Subtracting 1 carries the overshoot
                            // forward: 1.08 becomes 0.08, which LockedByFlash then uses as the
                            // start of its approach.
                            if (c.timer >= 1) {
                                if (cellRaceResolver.IsReservedBy(c.Coordinate, reserveByColorDamagerTag)) {
                                    c.state = CellState.LockedByFlash;
                                } else {
                                    c.state = CellState.Landed;
                                }
                                c.timer -= 1;
                            }
                            // The skip counter counts down one per frame. When it reaches zero,
                            // the widget animation and the chip animator return to normal speed 1.
                            if (item.fallAnimationSkipFrames > 0) {
                                item.fallAnimationSkipFrames--;
                                if (item.fallAnimationSkipFrames == 0 && item.widget != null) {
                                    item.widget.AnimationSpeed = 1;
                                }
                                if (item.fallAnimationSkipFrames == 0 && Chips.TryGetValue(c.Coordinate, out var chip)) {
                                    chip.Animator.Speed = 1;
                                }
                            }
                        } else if (c.state == CellState.FlyingTo) {
                            // The flight time depends on the distance: length/600 clamped to [0.4,
                            // 0.8] seconds. An offset of 300 gives 0.5 s and one of 120 gives the
                            // 0.4 s minimum.
                            var delay = 0f;
                            c.timer += dt;
                            if (c.timer >= delay) {
                                var timer = c.timer - delay;
                                var dist = c.flyingOffset.Length;
                                var duration = (dist / 600).Clamp(0.4f, 0.8f);
                                var time = (Mathf.Min(1, timer / duration));
                                var timeSine = Toolbox.SineSoftMotion(time);
                                // vr is perpendicular to the offset at 20% of its length. Scaled
                                // by sin(pi * t), it bends the path into an arc that is zero at
                                // both ends and widest halfway.
                                var vr = new Vector2(-c.flyingOffset.Y, c.flyingOffset.X) * 0.2f;
                                item.Position = CellCenter(x, y) + (1 - timeSine) * c.flyingOffset + vr * Mathf.Sin(timeSine * Mathf.Pi);
                                // Landing returns the cell to Idle and sets the rotation speed to
                                // 110, which the rotation spring below then damps back to rest.
                                if (timer >= duration) {
                                    c.state = CellState.Idle;
                                    item.rotationSpeed = 110;
                                }
                            } else {
                                item.Position = CellCenter(x, y) + c.flyingOffset;
                            }
                        } else if (c.state == CellState.DyingSpecial) {
                            // A ballistic fall: velocity gains 1500 units per second squared along
                            // +Y and rotation follows rotationSpeed, all using the capped delta.
                            // Position is taken from BasePosition, and any chip at the coordinate
                            // copies the rotation.
                            item.velocity += new Vector2(0, 1500) * delta;
                            item.Position = item.BasePosition + item.velocity * delta;
                            item.BaseRotation += item.rotationSpeed * delta;
                            if(TryFindChip(c.Coordinate, out var _, out var chipToRotate)) {
                                chipToRotate.ItemRotation = item.BaseRotation;
                            }
                        } else if (c.state == CellState.DyingSpiral) {
                            // Spiral-dying items are lifted to the flying-items layer so that they
                            // draw above the board.
                            if (item.widget != null) {
                                item.widget.Layer = BoardLayerResolver.Resolve(BoardLayer.FlyingItems);
                            }
                        } else if (c.state == CellState.LockedByPowerUp) {
                        } else if (c.state == CellState.LockedByFlash) {
                            // Works on a local copy of c.timer, which is not written back. Each
                            // frame the item is lerped from where it is toward the cell center by
                            // the clamped value of c.timer plus one frame of fall progress.
                            var lockedByFlashTimer = c.timer;
                            if (lockedByFlashTimer < 1f) {
                                item.fallingSpeed = Mathf.Min(ItemFallMaxSpeed, item.fallingSpeed + dt * ItemFallAcceleration);
                                if (c.sideFall != 0) {
                                    var k = Match3GlobalEnvironment.Instance.Config.ItemSideFallSpeedFactor;
                                    lockedByFlashTimer += item.fallingSpeed * dt * k;
                                } else {
                                    lockedByFlashTimer += item.fallingSpeed * dt;
                                }
                                item.Position = Vector2.Lerp(
                                    lockedByFlashTimer.Clamp(0, 1),
                                    item.Position,
                                    CellCenter(x, y));
                            }
                        } else {
                            // Every other state, including Idle, Landed and Dying, snaps the item
                            // to the center. The squat and implosion effects below then offset
                            // BasePosition from there.
                            item.Position = CellCenter(x, y);
                            // When the auto-destroy countdown crosses zero, its stored reason
                            // becomes this cell's damage for this frame.
                            if (item.autoDestroyTimer > 0) {
                                item.SetAutoDestroyTimer(item.autoDestroyTimer - dt, item.autoDestroyReason);
                                if (item.autoDestroyTimer <= 0) {
                                    damageReason = item.autoDestroyReason;
                                }
                            }
                            if (item.squatTime > 0) {
                                // t runs from 0 to 4 across WaveItemTime. The squat eases in until
                                // t reaches 0.3, then eases back out over the
                                // next 0.7.
                                var t = (1 - (item.squatTime / WaveItemTime)) * 4;
                                // For example, squatTime at 0.975 of WaveItemTime gives t = 0.1,
                                // so the squat is SineSoftMotion(0.333). The offset is squat times
                                // 8 units along FallDirection.
                                var squat = t < 0.3f ?
                                    Toolbox.SineSoftMotion(t / 0.3f) :
                                    Toolbox.SineSoftMotion(1 - ((t - 0.3f) / 0.7f));
                                item.BasePosition += c.FallDirection.ToVector() * (squat * 8);
                            }
                            // Applies only while the timer is strictly between 0 and the full
                            // duration. t goes from 0 to 3, and |sin(3t)| * 0.4^t gives a bounce
                            // that dies away. At t = 1.5 this is about 0.977 * 0.253 = 0.247, and
                            // the result is scaled by the force and the average cell size.
                            if (item.bombImplosionEffectTimer > 0f &&
                                item.bombImplosionEffectTimer < BombImplosionEffectDuration) {
                                var t = (1 - (item.bombImplosionEffectTimer / BombImplosionEffectDuration)) * 3;
                                t = Mathf.Abs(Mathf.Sin(t * 3f) * Mathf.Pow(0.4f, t));
                                var cellSize = (LogicBoard.CellSize.X + LogicBoard.CellSize.Y) / 2f;
                                item.BasePosition += item.bombImplosionEffectForce * t * cellSize;
                            }
                            // A live item in a cell reserved by a color damager is held in
                            // LockedByFlash; Dying items are left alone.
                            if (c.state != CellState.Dying && cellRaceResolver.IsReservedBy(c.Coordinate, reserveByColorDamagerTag)) {
                                c.state = CellState.LockedByFlash;
                            }
                        }
                        // Clipping is reset every frame and is non-zero only when the falling
                        // spawner or teleport branch above set it.
                        item.clipping = clipping;
                        item.clipDirection = clipDirection;
                        // An item whose animation cannot be overridden loses its animation, except
                        // for blocker bombs and a running TurnCountArrow animation.
                        if (item.widget != null && !CanOverrideAnimation(item) && item.kind != ItemKind.ItemBlockerBombKind) {
                            var countDownChangingAnimation = item.widget.CurrentAnimation == "TurnCountArrow" && item.widget.DefaultAnimation.IsRunning;
                            if (!countDownChangingAnimation) {
                                UnAnimateItem(item);
                            }
                        }
                        if (item.widget != null) {
                            item.widget.Position = item.Position;
                        }
                        // Only the frozen-pack flag is used, and only to keep frozen packs from
                        // playing a shake animation.
                        CheckMechanicFreezesContent(c, out _, out var isPackFrozen);
                        item.DontMatchTimer = Mathf.Max(0, item.DontMatchTimer - dt);
                        item.bobEffectTimer = Mathf.Max(0, item.bobEffectTimer - dt);
                        item.matchHighlightTimer = Mathf.Max(0, item.matchHighlightTimer - dt);
                        item.montpensierFadeOutTimer = Mathf.Max(0, item.montpensierFadeOutTimer - dt);
                        item.dontShowBonusWidgetTimeout = Mathf.Max(0, item.dontShowBonusWidgetTimeout - dt);
                        // When the combo highlight expires it is re-armed to ComboHighlightTime +
                        // MatchTipAgainTimer - MatchHighlightTime, so the highlight keeps cycling
                        // once started.
                        if (item.comboHighlightTimer > 0) {
                            item.comboHighlightTimer -= dt;
                            if (item.comboHighlightTimer <= 0) {
                                item.comboHighlightTimer = ComboHighlightTime + Match3GlobalEnvironment.Instance.Config.MatchTipAgainTimer - LogicBoard.MatchHighlightTime;
                            }
                        }
                        // While the shake timer runs, the board mesh is marked for recalculation.
                        // When the timer expires, ShakeEffectTime is reset. The item then plays a
                        // directional shake only if it is idle, overridable, not frozen, iced,
                        // galantined, desert-blocked or locked, and its cell is not reserved.
                        if (c.ShakeEffectTimer > 0) {
                            c.ShakeEffectTimer -= dt;
                            IsNeedCalculatedMesh = true;
                            if (c.ShakeEffectTimer <= 0) {
                                c.ShakeEffectTime = LogicBoard.ShakeEffectTime;
                                if (c.state == CellState.Idle &&
                                    CanOverrideAnimation(item) &&
                                    !isPackFrozen &&
                                    !c.IsGalantine &&
                                    !c.IsIce &&
                                    c.blocked != CellBlocker.Desert &&
                                    c.blocked != CellBlocker.DeepDesert &&
                                    c.blocked != CellBlocker.Lock &&
                                    !cellRaceResolver.IsReserved(c.Coordinate)) {
                                    var isAxisDirection = false;
                                    string suffix;
                                    // Adding 90 to the force angle and then 22.5 shifts the angle
                                    // so that each 45 degree sector maps to one suffix. For
                                    // example, a force along +X gives 0 + 90 + 22.5 = 112.5, which
                                    // is Right.
                                    var shakeEffectAngle = c.ShakeEffectForce.Atan2Deg + 90;
                                    if (shakeEffectAngle < 0) {
                                        shakeEffectAngle += 360;
                                    }
                                    shakeEffectAngle += 22.5f;
                                    if (shakeEffectAngle < 45) {
                                        suffix = "Up";
                                        isAxisDirection = true;
                                    } else if (shakeEffectAngle < 90) {
                                        suffix = "UpRight";
                                    } else if (shakeEffectAngle < 135) {
                                        suffix = "Right";
                                        isAxisDirection = true;
                                    } else if (shakeEffectAngle < 180) {
                                        suffix = "DownRight";
                                    } else if (shakeEffectAngle < 225) {
                                        suffix = "Down";
                                        isAxisDirection = true;
                                    } else if (shakeEffectAngle < 270) {
                                        suffix = "DownLeft";
                                    } else if (shakeEffectAngle < 315) {
                                        suffix = "Left";
                                        isAxisDirection = true;
                                    } else {
                                        suffix = "UpLeft";
                                    }
                                    // Weak axis-aligned shakes, with force length under 5, use the
                                    // stronger "More" variant; diagonal suffixes never get it.
                                    if (isAxisDirection && c.ShakeEffectForce.SqrLength < 5f.Sqr()) {
                                        suffix += "More";
                                    }
                                    AnimateItem(item, GetItemAnimationWidgetId(item.kind), suffix, BoardLayer.Items);
                                    if (item.widget != null) {
                                        // The shake animation is removed as soon as its default
                                        // animation stops, so the item returns to its plain
                                        // widget.
                                        item.widget.DefaultAnimation.ScheduleAssuredStopped(() => UnAnimateItem(item), true);
                                    }
                                }
                            }
                        }
                        // A damped spring pulls rotation back to zero. The angular acceleration is
                        // -100 * rotation minus ItemRotationDamping * speed, integrated with the
                        // capped delta. Flying and dying-special or spiral items are skipped
                        // because they keep their own rotation.
                        if (c.state != CellState.FlyingTo && c.state != CellState.DyingSpecial && c.state != CellState.DyingSpiral) {
                            var rotationSpeedDecreasing = item.rotationSpeed * -ItemRotationDamping;
                            var rotationSpeedIncreasing = item.BaseRotation * -100.0f;
                            item.rotationSpeed += rotationSpeedIncreasing * delta + rotationSpeedDecreasing * delta;
                            var prevSign = item.BaseRotation > 0;
                            item.BaseRotation += item.rotationSpeed * delta;
                            var currentSign = item.BaseRotation > 0;
                            // When the rotation crosses zero while moving slower than
                            // ItemRotationStopSpeed, it is snapped to rest so that the spring does
                            // not jitter forever, and any chip at the cell is reset with it.
                            if (prevSign != currentSign && item.rotationSpeed.Abs() < ItemRotationStopSpeed)
                            {
                                item.rotationSpeed = 0;
                                item.BaseRotation = 0;
                                if(TryFindChip(c.Coordinate, out var _, out var chipForRotationStop)) {
                                    chipForRotationStop.ItemRotation = 0;
                                }
                            }
                        }
                        item.squatTime = Math.Max(item.squatTime - dt, 0);
                        // When the wave timer expires, the item gets one rotation kick. With a
                        // modified fall direction, items falling Left or Up turn the opposite way
                        // and also start a squat; otherwise the kick is always positive.
                        if (item.waveTimer > 0) {
                            item.waveTimer -= dt;
                            if (item.waveTimer <= 0) {
                                if(haveModifiedFallDirection) {
                                    if (c.FallDirection == Direction.Left || c.FallDirection == Direction.Up) {
                                        item.rotationSpeed -= ItemRotationSpringAcceleration;
                                    } else {
                                        item.rotationSpeed += ItemRotationSpringAcceleration;
                                    }
                                } else {
                                    item.rotationSpeed += ItemRotationSpringAcceleration;
                                }
                                if (haveModifiedFallDirection) {
                                    item.squatTime = WaveItemTime;
                                }
                            }
                        }
                        // A dying item is removed after TurnLimitDieTime when it has a turn limit
                        // and after DieTime otherwise, or earlier if its widget's default
                        // animation has stopped.
                        if (c.state == CellState.Dying) {
                            c.timer += dt;
                            if (c.timer >= (item.turnLimit > 0 ? TurnLimitDieTime : DieTime) ||
                                item.widget != null && !item.widget.DefaultAnimation.IsRunning) {
                                // A blocker bomb with blockerBombBlast damages its own cell this
                                // frame. It is only unlinked and cleared once its animation has
                                // stopped; otherwise it stays Dying and is checked again next
                                // frame.
                                if (item.kind == ItemKind.ItemBlockerBombKind) {
                                    if (item.blockerBombBlast) {
                                        damageReason = new DamageReason("ItemBlockerBombKind");
                                    }
                                    if (item.widget != null && !item.widget.DefaultAnimation.IsRunning) {
                                        OnItemDying(c);
                                        item.widget.UnlinkAndDispose();
                                        c.Item = null;
                                        c.state = CellState.Idle;
                                    }
                                }
                                else {
                                    OnItemDying(c);
                                    UnAnimateItemSoft(item);
                                    c.Item = null;
                                    c.state = CellState.Idle;
                                }
                                // Recorded damage is cleared whenever the die time is reached,
                                // even for a blocker bomb whose widget is still animating.
                                c.ClearTakenDamage();
                            }
                        }
                    } else if (c.Item == null) {
                        // Empty cells still count down their shake so that the mesh keeps updating
                        // until it settles.
                        if (c.ShakeEffectTimer > 0) {
                            c.ShakeEffectTimer -= dt;
                            IsNeedCalculatedMesh = true;
                            if (c.ShakeEffectTimer <= 0) {
                                c.ShakeEffectTime = LogicBoard.ShakeEffectTime;
                            }
                        }
                    }
                    // These per-cell timers run for every non-null cell whatever its state or
                    // contents.
                    c.teleportVisualEnter?.Update(dt);
                    c.teleportVisualExit?.Update(dt);
                    c.lockedFromFallingTimer = Mathf.Max(0, c.lockedFromFallingTimer - dt);
                    c.lockedFromIdleFallingTimer = Mathf.Max(0, c.lockedFromIdleFallingTimer - dt);
                    // The DyingMatchAround flag lasts exactly as long as the falling lock.
                    if (c.lockedFromFallingTimer <= 0) {
                        c.DyingMatchAround = false;
                    }
                    c.ShakeEffectTime = Mathf.Max(0, c.ShakeEffectTime - dt);
                    // Delayed damage is aged first. Expired damage that has a direction is handed
                    // to the intercellular object on that side of the cell. The loop stops at the
                    // first directional damage that has no intercellular object.
                    c.UpdateDamageTime(dt);
                    while (true) {
                        if (!c.TryPopExpiredDamage(out var expiredDamage, out var direction))
                            break;
                        if (!TryFindIntercellularInDirection(c.Coordinate, direction, out _, out var intercellular))
                            break;
                        var hit = new CellContentHit(expiredDamage.Reason);
                        intercellular.TryHit(hit);
                    }
                    // Undirected expired damage becomes this cell's damage and overrides an
                    // auto-destroy reason set earlier in this frame.
                    if (c.TryPopExpiredDamage(out var delayedDamage)) {
                        damageReason = delayedDamage.Reason;
                        damageAttribute = delayedDamage.Attribute;
                        // Butter may follow the damage only into a cell that can take butter, is
                        // not marked match-around and holds none of the listed mechanics, and that
                        // is not locked from falling by dying mechanics.
                        if (delayedDamage.WithButter &&
                            CanPutButterTo(c) &&
                            !c.IsMatchAround &&
                            !c.IsHoodedQuadSlices &&
                            !c.IsColorQuadSlices &&
                            !c.IsTrashPack &&
                            !c.IsTrashInnateLevelOne &&
                            !c.IsTrashInnateLevelTwo &&
                            !c.IsObstacle &&
                            !c.IsCrawlerArea &&
                            !c.IsSurpriseBox &&
                            !c.IsTrash &&
                            !c.IsHardBrick &&
                            !MechanicFactory.IsPad(c.Content) &&
                            !MechanicFactory.IsPadPack(c.Content) &&
                            !MechanicFactory.IsHardTrash(c.Content) &&
                            !MechanicFactory.IsMovingHardTrash(c.Content) &&
                            !MechanicFactory.IsWalkerTarget(c.Content) &&
                            !MechanicFactory.IsCoverFold(c.Content) &&
                            !MechanicFactory.IsColorBrick(c.Content) &&
                            !MechanicFactory.IsInfinityMarbleDamager(c.Content) &&
                            !MechanicFactory.IsBubblePack(c.Content) &&
                            !MechanicFactory.IsInfinitySlices(c.Content) &&
                            !MechanicFactory.IsHardQuadSlices(c.Content) &&
                            !MechanicFactory.IsMarbleDamager(c.Content) &&
                            !IsLockedFromFallingByDyingMechanics(c.Coordinate)
                            ) {
                            tryButterGettingToIngredient = true;
                        }
                    }
                    // Damage is applied unless the cell is LockedByFlash or already holds this
                    // same reason. This keeps one reason from breaking the same cell twice.
                    if (damageReason != null && c.state != CellState.LockedByFlash && !c.ContainsDamage(damageReason)) {
                        var canClippingFalling = c.IsChained || c.IsGravityCap;
                        // A frozen item is broken in place and the rest is skipped: no score, no
                        // Die and no bob. Butter shows only when the break freed a chained or
                        // capped cell that holds no trash of any kind.
                        if (c.IsItemFrozen && damageAttribute != BreakType.Walker) {
                            BreakCell(x, y, true, damageReason, damageAttribute);
                            if (tryButterGettingToIngredient && canClippingFalling && !c.IsChained && !c.IsGravityCap && !c.IsTrash && !c.IsTrashInnateLevelOne && !c.IsTrashInnateLevelTwo && !MechanicFactory.IsHardTrash(c.Content) && !MechanicFactory.IsMovingHardTrash(c.Content)) {
                                AnimateButterShowing(c);
                            }
                            continue;
                        }
                        // Any blocker counts as frozen trash. Blocked cells other than walker
                        // content, and all trash cells, never receive butter from this hit.
                        var isTrashFrozen = c.blocked != CellBlocker.None;
                        if (isTrashFrozen && !MechanicFactory.IsWalker(c.Content) || c.IsTrash || c.IsTrashInnateLevelOne || c.IsTrashInnateLevelTwo) {
                            tryButterGettingToIngredient = false;
                        }
                        BreakCell(x, y, true, damageReason, damageAttribute);
                        var lightningLightningAffectsBonuses = Match3GlobalEnvironment.Instance.Config.IsLightningLightningAffectsBonuses;
                        // Score and death need an idle item and a hit reason that does not exclude
                        // the item. The item must also be colored (a non-negative kind), a bonus
                        // or flash (flash-on-flash only when the config allows), or trash content.
                        // A shovel-hit blocker bomb or a dying flash bomb also qualifies. Blocked
                        // cells qualify only for walker hits.
                        var isNeedAddScore = c.state == CellState.Idle && c.Item != null && (((int)c.Item.kind >= 0)
                            || (c.Item.IsBonusOrFlash
                                && (lightningLightningAffectsBonuses || damageAttribute != BreakType.FlashAndFlash)
                                || (MechanicFactory.IsTrash(c.Content) ||
                                MechanicFactory.IsHardTrash(c.Content) ||
                                MechanicFactory.IsMovingHardTrash(c.Content) ||
                                MechanicFactory.IsTrashInnateLevelOne(c.Content) ||
                                MechanicFactory.IsTrashInnateLevelTwo(c.Content) ||
                                c.Item.kind == ItemKind.ItemBlockerBombKind && damageAttribute == BreakType.Shovel ||
                                c.Item.kind == ItemKind.ItemFlashBombKind && c.Item.dyingFlashBonus
                                                ))) && (!isTrashFrozen || damageAttribute == BreakType.Walker) && !damageReason.IsHitExcluded(c.Item, true);
                        var config = Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings;
                        // A tapped flash bomb fires its flash straight away instead of being
                        // scored. Its color is the board's major marble kind when the config
                        // selects it, a random marble kind when the bomb has no stored kind, or
                        // the stored kind otherwise.
                        var canActivateFlashBombByTap = c.Item != null && c.state == CellState.Idle && c.Item.kind == ItemKind.ItemFlashBombKind && damageAttribute == BreakType.Tap && config.CanActivateByTap;
                        if (canActivateFlashBombByTap) {
                            isNeedAddScore = false;
                            var canSelectMajorItemKindFromBoard = config.SelectMajorItemKindFromBoardByHit;
                            ItemKind kind;
                            if (canSelectMajorItemKindFromBoard) {
                                kind = GetMajorMarbleKindFromBoardForLightning();
                            } else if (c.Item.dyingFlashBonusKind == ItemKind.None) {
                                kind = GetRandomMarbleKindFromBoard(true);
                            } else {
                                kind = c.Item.dyingFlashBonusKind;
                            }
                            FireFlashBonus(c, kind, damageReason, c.Coordinate, LogicBoard.InvalidCell, null);
                            OnFireBonus?.Invoke(c.Item, damageReason);
                        }
                        if (isNeedAddScore) {
                            // When the reason does not absorb the score itself, a score popup is
                            // created at the cell; shovel hits draw it above the power-up effect.
                            if (damageReason == null || !damageReason.AddScore(ItemScore)) {
                                var item = AddScoreNew(x, y, ItemScore, 0, c.Item.kind);
                                if (damageAttribute == BreakType.Shovel && DamageReason.IsFromShovel(damageReason)) {
                                    item.AbovePowerUpEffect = true;
                                }
                            }
                            var isFromWalker = DamageReason.IsFromWalker(damageReason);
                            
                            // Trash content takes a hit instead of dying. Walker hits break all
                            // nested content and all levels, and shovel hits break all trash
                            // levels when IsShovelBreaksAllTrashLevels is set.
                            if (MechanicFactory.IsTrash(c.Content) || MechanicFactory.IsTrashInnateLevelOne(c.Content) || MechanicFactory.IsTrashInnateLevelTwo(c.Content)) {
                                var cellContentHit = new CellContentHit(damageReason);
                                cellContentHit.IsBreakAllNested = isFromWalker;
                                cellContentHit.IsBreakAllLevels = damageAttribute == BreakType.Shovel && Match3GlobalEnvironment.Instance.Config.IsShovelBreaksAllTrashLevels || isFromWalker;
                                c.Content.TryHit(cellContentHit);
                            } else if (MechanicFactory.IsHardTrash(c.Content) || MechanicFactory.IsMovingHardTrash(c.Content)) {
                                var cellContentHit = new CellContentHit(damageReason);
                                cellContentHit.IsBreakAllNested = isFromWalker;
                                cellContentHit.IsBreakAllLevels = isFromWalker;
                                c.Content.TryHit(cellContentHit);
                            } else {
                                Die(c, damageReason, damageAttribute);
                            }
                            // The area bob is skipped for flash-on-flash, shovel and line breaks,
                            // and for area bomb items and bomb damage, which presumably have their
                            // own effects.
                            if (damageAttribute != BreakType.FlashAndFlash && damageAttribute != BreakType.Shovel &&
                                !damageAttribute.IsLine() &&
                                c.Item.kind != ItemKind.AreaBomb &&
                                !DamageReason.IsFromBomb(damageReason)) {
                                AreaBob(x, y);
                            }
                            // Trash cells that did not start dying from this hit give no butter.
                            if (c.IsTrash || c.IsTrashInnateLevelOne || c.IsTrashInnateLevelTwo) {
                                if (c.state != CellState.Dying && c.state != CellState.DyingSpiral) {
                                    tryButterGettingToIngredient = false;
                                }
                            }
                            if (tryButterGettingToIngredient) {
                                AnimateButterShowing(c);
                            }
                            // Bonus and flash items not under ice and not already dying as flash
                            // bonuses are queued, to fire after the scan.
                            if (c.Item.IsBonusOrFlash && !c.IsIce && !c.Item.dyingFlashBonus) {
                                Toolbox.CreateListAndAdd(ref fireBonusesAfterTurn,
                                    Tuple.Create<IntVector2, BreakType, DamageReason>(new IntVector2(x, y), damageAttribute, damageReason));
                            }
                        } else if (tryButterGettingToIngredient) {
                            AnimateButterShowing(c);
                        }
                    } else if (damageReason != null && tryButterGettingToIngredient && !c.IsItemFrozen && !c.IsPlague) {
                        AnimateButterShowing(c);
                    }
                }
            }
            // chainReactionCounter counts fired bonuses while it is zero or more. The third one
            // sets it to -1 and raises OnChainReaction once, and from then on no further counting
            // happens here.
            if (fireBonusesAfterTurn != null) {
                foreach (var t in fireBonusesAfterTurn) {
                    FireBonus(t.Item1, true, t.Item2, t.Item3);
                    if (chainReactionCounter >= 0) {
                        chainReactionCounter++;
                        if (chainReactionCounter >= 3) {
                            chainReactionCounter = -1;
                            OnChainReaction?.Invoke();
                        }
                    }
                }
            }

            // A rejected swap ends the frame's update here, before any match search.
            SwapData swapData = null;
            if (c1 != null && c2 != null) {
                swapData = new SwapData();
                if (!CheckSwap(c1.Value, c2.Value, turnEvents, swapData)) {
                    return;
                }
            }
            List<IntVector2> cellsWithEffectBonuses = null;
            List<MatchRec> matches = null;
            // FindMatches reports each match as a top-left and bottom-right rectangle, which
            // AddMatch collects into the list.
            matchProcessor.FindMatches(
                (lt, rb) =>
                {
                    AddMatch(ref matches, lt, rb);
                },
                false
            );
            // A match that touches falling or landed cells but none of the swapped cells is
            // suspended, so that it is resolved in a later frame once the cells settle.
            if (matches != null) {
                var removedSuspended = false;
                foreach (var matchRec in matches) {
                    var hasProcessing = false;
                    var hasTestingForMatch = false;
                    foreach (var cell in matchRec.Cells.Select(GetCell)) {
                        if (cell.state == CellState.TestingForMatch) {
                            hasTestingForMatch = true;
                        } else if (cell.state == CellState.Falling || cell.state == CellState.Landed) {
                            hasProcessing = true;
                        }
                    }
                    if (hasProcessing && !hasTestingForMatch) {
                        matchRec.suspended = true;
                        removedSuspended = true;
                    }
                }
                // Suspension spreads to every match that intersects a suspended one, and repeats
                // until a pass changes nothing. For example, with A suspended, B crossing A and C
                // crossing only B, the first pass may reach only B, so a second pass is needed for
                // C.
                if (removedSuspended) {
                    // *** TRICKY CODE ***
                    var again = true;
                    while (again) {
                        again = false;
                        foreach (var mr1 in matches) {
                            if (mr1.suspended) {
                                foreach (var matchRec in matches) {
                                    if (!matchRec.suspended && mr1.CheckIntersection(matchRec)) {
                                        matchRec.suspended = true;
                                        again = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // The list becomes null when everything was suspended, and the null value skips
                // all match handling below.
                matches.RemoveAll(m => m.suspended);
                if (matches.Count == 0) {
                    matches = null;
                }
            }
            MatchInfo matchInfo = null;
            List<IntVector2> lightningSpawning = null;
            List<IntVector2> crossSpawning = null;
            List<IntVector2> lineHSpawning = null;
            List<IntVector2> lineVSpawning = null;
            List<IntVector2> kiteSpawning = null;
            List<(Widget, float)> spawnItemsForSorting = null;
            List<Widget> mergingWidgets = null;
            if (matches != null) {
                // One slot per board cell, filled only for cells inside a match rectangle. Each
                // slot lists the matches that cover the cell and the coordinate where its bonus
                // spawns.
                var MatchedCells = new MatchedCell[Width, Height];
                var matchedCellsButter = false;
                var matchHighlight = new HashSet<IntVector2>();
                var matchHighlightButter = new HashSet<IntVector2>();
                matchInfo = new MatchInfo();
                var allSamePending = false;
                // Every matched cell is flagged as processing. A cell still in TestingForMatch
                // marks the swap cell of its match. Non-frozen cells are reserved under the match
                // tag, so that other mechanics leave them alone.
                foreach (var matchRec in matches) {
                    foreach (var c in matchRec.Cells)
                    {
                        var cell = GetCell(c);
                        cell.matchProcessing = true;
                        if (cell.state == CellState.TestingForMatch)
                        {
                            allSamePending = true;
                            matchRec.swapPoint = c;
                        }
                        if (!cell.IsItemFrozen) {
                            cellRaceResolver.TryReserve(c, reserveByMatchTag);
                        }
                    }
                }
                // A match that includes a swapped cell starts the player's turn, unless the swap
                // activated a bonus by swipe.
                var isByBonus = swapData?.swipeBonusActivation != null;
                if (allSamePending && !isByBonus) {
                    BeginTurn(false);
                }

                // Walls around each processing cell are broken with a match reason of that cell's
                // item color.
                for (var y = 0; y < Height; ++y)
                {
                    for (var x = 0; x < Width; ++x)
                    {
                        if (!IsMatchProcessing(x, y))
                            continue;
                        var cell = GetCell(x, y);
                        var damageReason1 = DamageReason.FromMatch(cell.Item.kind);
                        BreakWalls(cell.Coordinate, damageReason1);
                    }
                }

                // Every cell of each match rectangle records the match. Cells shared by two
                // matches then list both, and the cross check below relies on that.
                foreach (var matchRec in matches) {
                    for (var x = matchRec.lt.X; x <= matchRec.rb.X; ++x) {
                        for (var y = matchRec.lt.Y; y <= matchRec.rb.Y; ++y) {
                            if (MatchedCells[x, y] == null) {
                                MatchedCells[x, y] = new MatchedCell();
                            }
                            MatchedCells[x, y].matches.Add(matchRec);
                        }
                    }
                }

                // Matches of length 5 or more spawn a flash bomb at the coordinate chosen by
                // TryGetCoordinateToSwapMatch, and their cells are consumed for the spawn.
                if (Match3GlobalEnvironment.Instance.Config.EnableLightningSpawn) {
                    foreach (var matchRec in matches.Where(m => m.Length >= 5)) {
                        if (TryGetCoordinateToSwapMatch(matchRec, out var pos)) {
                            Toolbox.CreateListAndAdd(ref lightningSpawning, pos);
                            AddScore(pos, matchRec.breakScore);
                            BreakAreaForBonusSpawn(matchRec, pos, ref MatchedCells);
                        }
                    }
                }
                if (Match3GlobalEnvironment.Instance.Config.EnableBombBonusSpawn) {
                    for (var x = 0; x < Width; ++x) {
                        for (var y = 0; y < Height; ++y) {
                            var mm = MatchedCells[x, y]?.matches;
                            if (mm == null)
                                continue;
                            // A cell covered by at least two non-square matches shorter than 5 is
                            // a cross. The first two recorded matches are flagged and scored. An
                            // area bomb spawns only if neither was used already, placed at this
                            // cell when it is the swap point, and otherwise at the swap coordinate
                            // of the second match and then of the first.
                            if (mm.Count(m => m.Type != MatchType.Square && m.Length < 5) >= 2)
                            {
                                var match1 = mm[0];
                                var match2 = mm[1];
                                match1.crossSpawn = true;
                                match2.crossSpawn = true;
                                AddScore(x, y, match1.breakScore + match2.breakScore);
                                if (!match1.usedInBonusSpawn && !match2.usedInBonusSpawn)
                                {
                                    var pos = new IntVector2(x, y);
                                    if (IsSwapPoint(pos) || TryGetCoordinateToSwapMatch(match2, out pos) || TryGetCoordinateToSwapMatch(match1, out pos))
                                    {
                                        Toolbox.CreateListAndAdd(ref crossSpawning, pos);
                                        BreakAreaForBonusSpawn(match1, pos, ref MatchedCells);
                                        BreakAreaForBonusSpawn(match2, pos, ref MatchedCells);
                                        match1.crossMatch = match2;
                                        match2.crossMatch = match1;
                                    }
                                }
                            }
                        }
                    }
                }
                // A four-in-a-row spawns a line bomb crossing it: a horizontal match gives a
                // vertical bomb and a vertical match gives a horizontal one. A match already used
                // keeps its score but spawns nothing.
                if (Match3GlobalEnvironment.Instance.Config.EnableLineBonusSpawn) {
                    foreach (var matchRec in matches.Where(m => m.Length == 4 && !(m.Type == MatchType.Square))) {
                        if (TryGetCoordinateToSwapMatch(matchRec, out var pos)) {
                            if (!matchRec.usedInBonusSpawn) {
                                if (matchRec.Type == MatchType.Horizontal) {
                                    Toolbox.CreateListAndAdd(ref lineVSpawning, pos);
                                } else {
                                    Toolbox.CreateListAndAdd(ref lineHSpawning, pos);
                                }
                                BreakAreaForBonusSpawn(matchRec, pos, ref MatchedCells);
                            }
                            AddScore(pos, matchRec.breakScore);
                        }
                    }
                }
                // Square matches of four spawn a kite at the swap coordinate, with the same rule
                // for matches already used.
                if (Match3GlobalEnvironment.Instance.Config.EnableKiteBonusSpawn) {
                    foreach (var matchRec in matches.Where(m => m.Length == 4 && m.Type == MatchType.Square)) {
                        if (TryGetCoordinateToSwapMatch(matchRec, out var pos)) {
                            if (!matchRec.usedInBonusSpawn) {
                                Toolbox.CreateListAndAdd(ref kiteSpawning, pos);
                                BreakAreaForBonusSpawn(matchRec, pos, ref MatchedCells);
                            }
                            AddScore(pos, matchRec.breakScore);
                        }
                    }
                }

                // In each match used for a spawn, every cell without a target points to the spawn
                // cell from FindItemSpawnCell. That cell is computed once per match, at its first
                // unassigned cell.
                foreach (var matchRec in matches.Where(m => m.usedInBonusSpawn)) {
                    IntVector2? itemPosition = null;
                    foreach (var c in matchRec.Cells) {
                        if (!MatchedCells[c.X, c.Y].spawnsBonus.HasValue) {
                            if (itemPosition == null) {
                                itemPosition = FindItemSpawnCell(matchRec, MatchedCells);
                            }
                            MatchedCells[c.X, c.Y].spawnsBonus = itemPosition;
                        }
                    }
                }

                // Plain three-matches are scored at the integer midpoint of their rectangle. For
                // example, lt (2,5) and rb (4,5) give (3,5).
                foreach (var matchRec in matches.Where(m => m.Length == 3 && !m.usedInBonusSpawn)) {
                    var p = (matchRec.lt + matchRec.rb) / 2;
                    AddScoreByMarbleCount(p.X, p.Y, matchRec.Length, matchRec.color);
                    AddScore(p, matchRec.breakScore);
                }
                // One reason per color is shared by all matches this frame. A cell covered by two
                // same-color matches is therefore killed only once, through the ContainsDamage
                // check.
                var damageReasonByColor = new Dictionary<ItemKind, DamageReason>();
                var crossSwapDamageReasons = new Dictionary<MatchRec, DamageReason>(0);
                var butteredSwapCell = (LogicBoard.InvalidCell, Direction.Undefined);
                // Swap matches are walked from the end. If an earlier match holds the cell one
                // step from this match's swap point in that cell's direction, both matches share
                // one swipe reason and both leave the list. After the earlier entry is removed,
                // index is decremented so that RemoveAt still drops this match. With [A, B], B
                // pairs with A, A is removed, index becomes 0 and B is removed.
                if (Match3GlobalEnvironment.Instance.Config.IsMatchDamageFromSwipeUnique) {
                    var matchRecsForSwipeDamageReason = matches.Where(m => m.swapPoint != LogicBoard.InvalidCell).ToList();
                    for (var index = matchRecsForSwipeDamageReason.Count - 1; index > 0; index--) {
                        var mr1 = matchRecsForSwipeDamageReason[index];
                        var dir = GetCell(mr1.swapPoint).direction;
                        var swapMovingNextMarbleCell = mr1.swapPoint + dir;
                        for (var i = index - 1; i >= 0; i--) {
                            var mr2 = matchRecsForSwipeDamageReason[i];
                            if (!mr2.Cells.Contains(swapMovingNextMarbleCell)) continue;
                            var damageReason = DamageReason.FromSwipe(dir, null);
                            crossSwapDamageReasons.Add(mr1, damageReason);
                            crossSwapDamageReasons.Add(mr2, damageReason);
                            matchRecsForSwipeDamageReason.RemoveAt(i);
                            index--;
                            break;
                        }
                        matchRecsForSwipeDamageReason.RemoveAt(index);
                    }
                }
                HashSet<MatchRec> usedCrossMatches = new HashSet<MatchRec>();
                foreach (var matchRec in matches) {
                    if(!damageReasonByColor.TryGetValue(matchRec.color, out var damageReason)) {
                        // Matches without a swap point are auto matches. The reason links the
                        // bonus swipe activation when there is one, and otherwise the shared
                        // cross-swap reason.
                        damageReason = matchRec.swapPoint == LogicBoard.InvalidCell ?
                            DamageReason.FromAutoMatch(matchRec.color, swapData?.swipeBonusActivation ?? crossSwapDamageReasons.GetValueOrDefault(matchRec)) :
                            DamageReason.FromMatch(matchRec.color, swapData?.swipeBonusActivation ?? crossSwapDamageReasons.GetValueOrDefault(matchRec));
                        damageReasonByColor.Add(matchRec.color, damageReason);
                    }
                    // A flying container is created for each match and disposed again if no marble
                    // used it.
                    var marbleFlyingContainer = CreateContainerForFlyingMarble?.Invoke();
                    var isMarbleFlyingContainerUsed = false;
                    var ignoredCellForCrossMatch = LogicBoard.InvalidCell;
                    // Bonus-spawn matches fly their marbles as rows. A cross pair is handled once,
                    // when both matches point at each other and neither has been used. The second
                    // row is passed the first match's swap coordinate as its ignored cell.
                    if (matchRec.usedInBonusSpawn) {
                        var flightDelay = Match3GlobalEnvironment.Instance.Config.GoalMarbleFlightDelayBonusSpawn;
                        var flightTime = 0f;
                        if (matchRec.crossSpawn) {
                            var crossMatch1 = matchRec;
                            var crossMatch2 = matchRec.crossMatch;
                            if (crossMatch1.crossMatch != null && crossMatch2.crossMatch != null &&
                                crossMatch1.crossMatch == crossMatch2 && crossMatch2.crossMatch == crossMatch1 &&
                                !usedCrossMatches.Contains(crossMatch1) && !usedCrossMatches.Contains(crossMatch2)) {
                                MakeMarblesFlyUpRow(crossMatch1, flightDelay, ref flightTime, damageReason, marbleFlyingContainer, ignoredCellForCrossMatch, ref isMarbleFlyingContainerUsed);
                                usedCrossMatches.Add(crossMatch1);
                                TryGetCoordinateToSwapMatch(crossMatch1, out ignoredCellForCrossMatch);
                                MakeMarblesFlyUpRow(crossMatch2, flightDelay, ref flightTime, damageReason, marbleFlyingContainer, ignoredCellForCrossMatch, ref isMarbleFlyingContainerUsed);
                                usedCrossMatches.Add(crossMatch2);
                            }
                        } else {
                            MakeMarblesFlyUpRow(matchRec, flightDelay, ref flightTime, damageReason, marbleFlyingContainer, ignoredCellForCrossMatch, ref isMarbleFlyingContainerUsed);
                        }
                    } else {
                        MakeMarblesFlyUpMark(matchRec,
                            Match3GlobalEnvironment.Instance.Config.GoalMarbleFlightDelayVertical,
                            Match3GlobalEnvironment.Instance.Config.GoalMarbleFlightDelayHorizontal,
                            damageReason, marbleFlyingContainer, ignoredCellForCrossMatch, ref isMarbleFlyingContainerUsed);
                    }
                    if (!isMarbleFlyingContainerUsed) {
                        marbleFlyingContainer?.UnlinkAndDispose();
                    }
                    // Covers every coordinate in the match, and highlights each one except pads.
                    foreach (var cellCoordinate in GetAllCoordinateInMatches(matchRec)) {
                        var cell = GetCell(cellCoordinate);
                        if (!MechanicFactory.IsPad(cell.Content)) {
                            matchHighlight.Add(cell.Coordinate);
                        }
                        // Cells not already dying or holding this reason die toward their spawn
                        // target and record the reason, except items flagged autoDestroyBonus.
                        // Widgets that start a Collapse animation are collected with their
                        // distance to the spawn cell, to be merged and sorted.
                        if (cell.state != CellState.Dying && !cell.ContainsDamage(damageReason)) {
                            var item = cell.Item;
                            var hasModifier = item != null && (int)item.kind >= 0 && item.modifier != ModType.None;
                            if (item == null || !item.autoDestroyBonus) {
                                var spawnBonusCoordinate = MatchedCells[cellCoordinate.X, cellCoordinate.Y].spawnsBonus;
                                Die(cell, damageReason, BreakType.Default, matchInfo, spawnBonusCoordinate);
                                cell.TryAddDamage(damageReason);
                                if (cell.Item?.widget?.CurrentAnimation?.StartsWith("Collapse") ?? false) {
                                    var distance = spawnBonusCoordinate.Value.Distance(cell.Position);
                                    Toolbox.CreateListAndAdd(ref mergingWidgets, cell.Item.widget);
                                    Toolbox.CreateListAndAdd(ref spawnItemsForSorting, (cell.Item.widget, distance));
                                }
                            }
                            // The state is read after Die, so this check sees whether the cell has
                            // just entered a dying state.
                            var state = cell.state;
                            matchRec.breakScore += BreakCellHelper(cellCoordinate.X, cellCoordinate.Y, false, damageReason, BreakType.Default);
                            // Cells that died, or whose chain and gravity cap have no hit points
                            // left, count as hit for butter. Their modifier items are queued to
                            // fire as effect bonuses.
                            if (state == CellState.Dying || state == CellState.DyingSpiral ||
                                cell.GetChainHitPoints() == 0 && cell.GetGravityCapHitPoints() == 0) {
                                if (hasModifier) {
                                    Toolbox.CreateListAndAdd(ref cellsWithEffectBonuses, cellCoordinate);
                                }
                                matchHighlightButter.Add(cellCoordinate);
                            }
                            AreaBob(cellCoordinate.X, cellCoordinate.Y);
                        }
                        if (cell.hasButter) {
                            matchedCellsButter = true;
                        }
                    }
                    // Once per frame, a swapped cell outside this match that has butter and is not
                    // a pad is remembered, with the direction toward the other swapped cell. It
                    // can later spread butter through the swap.
                    if (butteredSwapCell.Item1 == LogicBoard.InvalidCell)
                    {
                        if (c1 != null && !matchRec.Cells.Contains(c1.Value) &&
                            TryGetCell(c1.Value, out var cell) && cell.hasButter && !MechanicFactory.IsPad(cell.Content)) {
                            var dir = c2 != null ? DirectionHelpers.ToDirection(c2.Value - c1.Value) : Direction.Undefined;
                            butteredSwapCell = (c1.Value, dir);
                            matchedCellsButter = true;
                        } else if (c2 != null && !matchRec.Cells.Contains(c2.Value) &&
                            TryGetCell(c2.Value, out cell) && cell.hasButter && !MechanicFactory.IsPad(cell.Content)) {
                            var dir = c1 != null ? DirectionHelpers.ToDirection(c1.Value - c2.Value) : Direction.Undefined;
                            butteredSwapCell = (c2.Value, dir);
                            matchedCellsButter = true;
                        }
                    }
                }

                // Merging widgets are sorted farthest first, and each is pushed to the front of
                // its parent's nodes. The result leaves the widget nearest its spawn cell at index
                // 0.
                spawnItemsForSorting?.Sort((w1, w2) => w2.Item2.CompareTo(w1.Item2));
                foreach (var x in spawnItemsForSorting ?? Enumerable.Empty<(Widget, float)>()) {
                    var parent = x.Item1.Parent;
                    if (parent.Nodes[0] != x.Item1) {
                        x.Item1.Unlink();
                        parent.PushNode(x.Item1);
                    }
                }

                // put butters again if butters have been put before
                var isButterFillingBySwap = Match3GlobalEnvironment.Instance.Config.IsButterFillingBySwap;
                // Each pass scans the matches and looks only at highlighted cells whose chain and
                // cap are broken. A match with butter and a freshly hit cell spreads butter to its
                // hit cells. Otherwise, when IsButterFillingBySwap is set, the remembered swap
                // cell spreads butter once in its swap direction. Passes repeat while any butter
                // is placed, so butter can chain across matches that share cells.
                while (matchedCellsButter) {
                    var putIt = false;
                    foreach (var matchRec in matches) {
                        var bFreeCell = false;
                        var bHittedCell = false;
                        foreach (var c in matchRec.Cells) {
                            var cell = GetCell(c);
                            if (cell.GetChainHitPoints() > 0 || cell.GetGravityCapHitPoints() > 0 ||
                                !matchHighlight.Contains(c)) {
                                continue;
                            }
                            if (cell.hasButter) {
                                bFreeCell = true;
                            } else if (matchHighlightButter.Contains(c)) {
                                bHittedCell = true;
                            }
                        }

                        if (!bHittedCell) continue;
                        if (bFreeCell) {
                            foreach (var c in matchRec.Cells) {
                                if (matchHighlight.Contains(c) && matchHighlightButter.Contains(c)) {
                                    AnimateButterShowing(GetCell(c));
                                }
                            }
                            putIt = true;
                        } else if (isButterFillingBySwap) {
                            if (butteredSwapCell.Item1 != LogicBoard.InvalidCell) {
                                var cell = butteredSwapCell.Item1 + butteredSwapCell.Item2.ToIntVector();
                                AnimateButterShowing(GetCell(cell), butteredSwapCell.Item2);
                                butteredSwapCell.Item1 = LogicBoard.InvalidCell;
                                putIt = true;
                            }
                        }
                    }
                    if (!putIt)
                        break;
                }

                // The swap result receives the set of cells this frame's matches actually broke.
                if (swapData != null) {
                    swapData.hitCellsByMatch = matchHighlightButter;
                }
            }
            // After matching, any cell still in TestingForMatch produced no match. If its swap
            // partner at cell.direction is also waiting, both are reserved and their items and
            // chips are exchanged back. The animation runs from the swap target's side when this
            // cell is the target. A cell without a waiting partner simply goes Idle.
            if (hasSwappedForward)
            {
                for (var x = 0; x < Width; x++) {
                    for (var y = 0; y < Height; y++) {
                        var cell = Cells[x, y];
                        if (cell == null) continue;
                        if (cell.state != CellState.TestingForMatch) continue;
                        var cell2 = Cells[x + cell.direction.X, y + cell.direction.Y];
                        if (cell2 != null && cell2.state == CellState.TestingForMatch)
                        {
                            cellRaceResolver.TryReserve(cell.Coordinate, reserveBySwapTag);
                            cellRaceResolver.TryReserve(cell2.Coordinate, reserveBySwapTag);
                            cell.state = CellState.SwappingBackward;
                            cell.timer = 0;
                            cell2.state = CellState.SwappingBackward;
                            cell2.timer = 0;
                            SwapChips(cell, cell2);
                            SwapItems(cell, cell2);
                            var isHorizontal = DirectionHelpers.IsHorizontal(cell.direction.ToDirection());
                            if (cell.swapTarget) {
                                var direction = isHorizontal ? Direction.Right : Direction.Down;
                                TryAnimateSwap(direction, cell2, cell, false);
                            }
                            else {
                                var direction = isHorizontal ? Direction.Left : Direction.Up;
                                TryAnimateSwap(direction, cell, cell2, false);
                            }
                        }
                        else {
                            cell.state = CellState.Idle;
                        }
                    }
                }
            }
            // Modifier items fire as bonuses, except mystery bags on a cell where a new bonus
            // spawns this frame. Opened mystery bags are recorded in the match info when there is
            // one.
            if (cellsWithEffectBonuses != null) {
                foreach (var c in cellsWithEffectBonuses) {
                    var cell = GetCell(c);
                    if (cell.Item.modifier == ModType.MysteryBag) {
                        if (Toolbox.SafeContains(lightningSpawning, c) ||
                            Toolbox.SafeContains(crossSpawning, c) ||
                            Toolbox.SafeContains(lineVSpawning, c) ||
                            Toolbox.SafeContains(lineHSpawning, c) ||
                            Toolbox.SafeContains(kiteSpawning, c)) {
                            continue;
                        }
                        if (matchInfo != null) {
                            Toolbox.CreateListAndAdd(ref matchInfo.OpenedMysteryBoxes, c);
                        }
                    }
                    FireBonus(c, true);
                }
            }
            // Spawns one bonus kind at each position and excludes the new item from the bonus
            // swipe's hits. Because playMatchSoundOfType is overwritten on each call, the last
            // non-empty list below decides the match sound.
            void SpawnBonusMatch3(List<IntVector2> bonusToSpawn, ItemKind itemKind)
            {
                playMatchSoundOfType = itemKind;
                foreach (var c in bonusToSpawn) {
                    var cell = SpawnBonus(c, itemKind, mergingWidgets);
                    if (swapData != null) {
                        swapData.swipeBonusActivation?.ExcludeHit(cell.Item);
                    }
                }
            }
            // The spawn order is flash bomb, area bomb, vertical, horizontal, then kite.
            if (lightningSpawning != null) {
                SpawnBonusMatch3(lightningSpawning, ItemKind.ItemFlashBombKind);
            }
            if (crossSpawning != null) {
                SpawnBonusMatch3(crossSpawning, ItemKind.AreaBomb);
            }
            if (lineVSpawning != null) {
                SpawnBonusMatch3(lineVSpawning, ItemKind.VerticalBomb);
            }
            if (lineHSpawning != null) {
                SpawnBonusMatch3(lineHSpawning, ItemKind.HorizontalBomb);
            }
            if (kiteSpawning != null) {
                SpawnBonusMatch3(kiteSpawning, ItemKind.Kite);
            }

            if (matches != null)
            {
                // Clears the matchProcessing flags set on matched cells above; this runs only when
                // matches were handled.
                ResetMatchProcessingFlags();
            }

            // A final scan delivers cornerstones and tracks whether the board is still busy.
            for (var x = 0; x < Width; x++) {
                for (var y = 0; y < Height; y++) {
                    var c = Cells[x, y];
                    if (c == null) continue;
                    // An idle cornerstone on its target cell is delivered only when nothing holds
                    // it: no longboard lock, chain, ice, gravity cap, blocker, or wall in its fall
                    // direction. It dies, scores DeliverCornerstoneScore, plays its sound, raises
                    // CornerstoneDropped and locks the cell from falling for 0.2 s.
                    if (c.Item != null && c.state == CellState.Idle &&
                        c.cornerstoneTarget && c.Item.kind == ItemKind.ItemCornerstoneKind && !c.isLockedByLongboard &&
                        !c.IsChained && !c.IsIce && !c.IsGravityCap && !IsWallInDirection(c.Coordinate, c.FallDirection) && c.blocked == CellBlocker.None) {
                        Die(c, new DamageReason("Cornerstone fall"));
                        AddScore(c.Coordinate, Match3GlobalEnvironment.Instance.Config.DeliverCornerstoneScore);
                        Match3GlobalEnvironment.Instance.PlaySound(
                            "CornerStoneDown", "CornerStoneDown", 0f, 200);
                        UnAnimateItem(c.Item);
                        CornerstoneDropped?.Invoke(c.Item);
                        c.LockFromFalling(0.2f);
                    }
                    // Any moving item, falling lock, pending damage or reservation resets
                    // idleSteps to DefaultIdleSteps. This keeps the board counted as busy.
                    if (c.Item != null && c.state != CellState.Idle || c.lockedFromFallingTimer > 0 || c.DamagePending || cellRaceResolver.IsReserved(c.Coordinate)) {
                        idleSteps = DefaultIdleSteps;
                    }
                }
            }
            // Outside a turn, the moves finder is run to completion within this frame. Each
            // completed Advance reports whether any move remains after exclusions.
            if (!IsProcessingTurn()) {
                while (!movesFinder.AreAllMovesFound()) {
                    if (movesFinder.Advance()) {
                        OnAllMovesFound.Invoke(AvailableMovesCountWithExclusions(movesFinder.FoundMoves) > 0);
                    }
                }
            }
            // Hidden objects and the infinity slices manager update every frame that reaches this
            // point.
            foreach (var obj in HiddenObjects) {
                obj.Update(this, dt);
            }
            infinitySlicesManager.Update();
        }
    }
}
