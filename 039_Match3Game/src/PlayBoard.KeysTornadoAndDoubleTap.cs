/*
 * Runs several board mechanics: it re-targets collapse animation keyframes to a cell offset, flies
 * marbles into blocker bombs and blasts full ones, matches keys to locks and flies them there,
 * spawns tornadoes, draws debug and pointer overlays, and decides shovel and double-tap
 * eligibility. The two flight routines are coroutines that advance one frame per yield. They
 * change shared board state only at fixed points: when a flight ends, or when an animation marker
 * passes. That shared state includes cells, overlays, blockerBombs, tornados and numFlyingKeys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Native;
using Match3.Game.Mechanics;

namespace Match3.Game
{
    public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver,
        IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver,
        IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
    {
        /// <summary>
        /// Rewrites the current collapse segment so the marble group ends offset cells away from
        /// its start. Intermediate pause keys and the whoosh key are shifted by the same delta. For
        /// example, with cell size c, a start key of (0,0), an offset of (1,0) and an old end key
        /// of (0,c), the end key becomes (c,0) and animOffset is (c,-c).
        /// </summary>
        private void AdjustCollapseAnimation(Widget widget, IntVector2 offset)
        {
            var markers = widget.DefaultAnimation.Markers;
            var markerStart = markers.Find(widget.CurrentAnimation);
            Marker markerEnd = null;
            // The segment ends at the first marker after the start marker that carries an action.
            // Without one there is no frame to bound the keyframe search, so an exception is
            // thrown.
            for (int i = markers.IndexOf(markerStart) + 1; i < markers.Count; i++)
                if (markers[i].Action != MarkerAction.None)
                {
                    markerEnd = markers[i];
                    break;
                }

            if (markerEnd == null)
                throw new Lime.Exception("No stop marker for {0}", widget.CurrentAnimation);

            var group = widget["MarbleGroup"];
            var groupKeys = (group.Animators["Position"] as Animator<Vector2>).Keys;
            // The start key must sit exactly on the start marker's frame. The end key is the last
            // key in the range (start frame, end frame].
            int groupKeyStart = groupKeys.FindLastIndex(kf => kf.Frame == markerStart.Frame);
            int groupKeyEnd = groupKeys.FindLastIndex(kf => kf.Frame <= markerEnd.Frame && kf.Frame > markerStart.Frame);
            if (groupKeyStart == -1 || groupKeyEnd == -1)
                throw new Lime.Exception("Incorrect \"MarbleGroup\" position animation for {0}", widget.CurrentAnimation);

            Vector2 startCellPos = groupKeys[groupKeyStart].Value;
            Vector2 prevEndPos = groupKeys[groupKeyEnd].Value;
            Vector2 endCellPos = startCellPos + (Vector2) offset * LogicBoard.CellSize;
            Vector2 animOffset = endCellPos - prevEndPos;
            groupKeys[groupKeyEnd].Value = endCellPos;

            // Update pause keyframes. Also player can continue after pause, so there can be more than 1 pause keyframe.
            for (int i = groupKeyEnd - 1; i > groupKeyStart; i--)
            {
                var value = groupKeys[i].Value;
                // A key counts as a pause at the old end position if it lies within 1 pixel of it
                // on both axes. Only those keys move, so other motion keys keep their shape.
                if (Mathf.Abs(value.X - prevEndPos.X) < 1f && Mathf.Abs(value.Y - prevEndPos.Y) < 1f)
                    groupKeys[i].Value += animOffset;
            }

            // Update whoosh movement.
            var whoosh = widget["Whoosh"];
            var whooshKeys = (whoosh.Animators["Position"] as Animator<Vector2>).Keys;
            int whooshKeyIndex = whooshKeys.FindLastIndex(kf => kf.Frame <= markerEnd.Frame && kf.Frame > markerStart.Frame);
            if (whooshKeyIndex == -1)
                throw new Lime.Exception("Incorrect \"Whoosh\" position animation for {0}", widget.CurrentAnimation);
            whooshKeys[whooshKeyIndex].Value += animOffset;
        }

        /// <summary>
        /// Flies a marble clone along a spline into a blocker bomb and then advances the bomb's
        /// fill counter and progress bar. When the counter reaches exactly BlockerBombCapacity, the
        /// bomb arms and later fires line bonuses in two directions.
        /// </summary>
        private IEnumerator<object> CollectBlockerBombItemTask(Item blocker, Item item)
        {
            var flyingClone = BoardAnimsFrame["BlockerBombMarbleFly"].Clone<Widget>();
            Widget spline = flyingClone["Spline"];
            SplinePoint start = spline.Find<SplinePoint>("Start");
            SplinePoint end = spline.Find<SplinePoint>("End");
            start.Position = item.Position / spline.Size;
            TexturizeMarble(flyingClone, GetMarbleTexture(item.kind, MarbleTextureType.OnlyItem));
            flyingClone.PushToNode(overlays);
            flyingClone.RunAnimation("Fly");
            while (flyingClone.DefaultAnimation.IsRunning)
            {
                // The end point is re-aimed every frame so the clone follows the blocker if it
                // moves during the flight.
                end.Position = blocker.Position / spline.Size;
                yield return null;
            }
            blocker.blockerBombCollectedItems++;
            if (blocker.widget.TryFindNode("FillGroup") is Widget blockerBombProgress)
                Toolbox.SetProgressBar(blockerBombProgress, "Start", "End", (double)blocker.blockerBombCollectedItems / BlockerBombCapacity);
            flyingClone.UnlinkAndDispose();
            if (blocker.blockerBombCollectedItems == BlockerBombCapacity)
            {
                // The bomb leaves blockerBombs as soon as it is full. Arming waits until its cell
                // has stopped falling.
                blockerBombs.Remove(blocker);
                while (blocker.cell.state == CellState.Falling)
                    yield return null;
                double activeTime = blocker.widget.DefaultAnimation.Markers["Active"].Time;
                double blastTime = blocker.widget.DefaultAnimation.Markers["Blast"].Time;
                // Locks the cell against falling for exactly the time between the Active and Blast
                // markers, so the bomb stays in place until it blasts.
                blocker.cell.lockedFromFallingTimer = (float)(blastTime - activeTime);
                blocker.cell.state = CellState.Dying;
                blocker.widget.RunAnimation("Active");
                DestroyBlockerBombChain(blocker, false);
                var marker = blocker.widget.DefaultAnimation.Markers["Blast"];
                marker.CustomAction += () =>
                {
                    // If the cell has switched to DyingSpecial by blast time, the line bonuses are
                    // skipped. AfterBlockerBombBlast is raised either way.
                    if (blocker.cell.state != CellState.DyingSpecial)
                    {
                        blocker.blockerBombBlast = true;
                        FireLineBonus(GetCellCoords(blocker), IntVector2.Down, false, null, false);
                        FireLineBonus(GetCellCoords(blocker), IntVector2.Right, false, null, false);
                    }
                    AfterBlockerBombBlast?.Invoke();
                };
            }
        }

        /// <summary>
        /// Picks the target lock for a key, or returns null when none qualifies. Locks with a key
        /// already incoming are skipped. A lock qualifies if it has no colour (LockColor &lt; 0) or
        /// its colour equals the marble kind minus one. Non-marble keys use -1, so they only fit
        /// uncoloured locks.
        /// </summary>
        private IntVector2? FindLockForKey(Item key)
        {
            int color = key.IsMarble ? (int)key.kind - 1 : -1;
            IntVector2? best = null;
            float bestDist = 0;
            bool bestWithExactColor = false;
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (!IsValidCell(x, y))
                        continue;
                    var cell = GetCell(x, y);
                    if (cell.blocked != CellBlocker.Lock || cell.KeyIncoming)
                        continue;
                    if (cell.LockColor < 0 || cell.LockColor == color)
                    {
                        float dist = (CellCenter(x, y) - key.Position).SqrLength;
                        bool withExactColor = cell.LockColor >= 0;
                        // An exact-colour lock always beats an uncoloured one, whatever the
                        // distance. Only among locks of the same class does the smaller squared
                        // distance win. For example, an uncoloured lock at distance² 100 found
                        // first is replaced by a matching coloured lock at distance² 400.
                        if (bestWithExactColor && !withExactColor)
                            continue;
                        if (!best.HasValue || dist < bestDist || (!bestWithExactColor && withExactColor))
                        {
                            best = new IntVector2(x, y);
                            bestDist = dist;
                            bestWithExactColor = withExactColor;
                        }
                    }
                }
            }
            return best;
        }

        private IEnumerator<object> KeyFlyingIntoLockTask(Item key, IntVector2 target)
        {
            // If the lock's centre is left of the key (smaller X), FlyLeft plays; otherwise
            // FlyRight.
            bool lockIsRight = CellCenter(target).X < key.Position.X;
            string animation = lockIsRight ? "FlyLeft" : "FlyRight";
            var flyingClone = BoardAnimsFrame["FlyingKey"].Clone<Widget>();
            flyingClone.Position = Vector2.Zero;
            Widget spline = flyingClone["Spline"];
            SplinePoint start = spline.Find<SplinePoint>("Start");
            SplinePoint end = spline.Find<SplinePoint>("End");
            start.Position = key.Position / spline.Size;
            end.Position = CellCenter(target) / spline.Size;
            flyingClone.PushToNode(overlays);
            flyingClone.RunAnimation(animation);
            // The lock opens and numFlyingKeys drops when the "<animation>Stop" marker passes.
            // This happens before the clone is yielded and disposed.
            yield return Toolbox.WaitMarkerPass(flyingClone, animation + "Stop", null);
            GetCell(target).blocked = CellBlocker.None;
            numFlyingKeys--;
            yield return flyingClone;
            flyingClone.UnlinkAndDispose();
        }

        /// <summary>
        /// Places a tornado at the cell from GetPosForTornado(). If that cell is invalid it retries
        /// with GetPosForTornado(false), and if that fails too no tornado is spawned. The chosen
        /// cell gets blockedByTornado = 2 and is broken with tornado damage.
        /// </summary>
        public void SpawnTornado()
        {
            var pos = GetPosForTornado();
            if (!IsValidCell(pos))
            {
                pos = GetPosForTornado(false);
                if (!IsValidCell(pos))
                    return;
            }
            Tornado tornado = new Tornado
            {
                currentCell = pos,
                previousCell = LogicBoard.InvalidCell,
                widget = BoardAnimsFrame.FindNode("Tornado").Clone<Widget>()
            };
            tornado.widget.Position = CellCenter(pos);
            tornado.widget.RunAnimation("Run");
            overlays.AddNode(tornado.widget);
            tornados.Add(tornado);

            var cell = Cells[pos.X, pos.Y];
            cell.blockedByTornado = 2;
            var damageReason = new DamageReason("SpawnTornado");
            BreakCellHelper(tornado.currentCell.X, tornado.currentCell.Y, true, damageReason, BreakType.Tornado);
            // BreakCellHelper may leave an item in the cell. Any item still there afterwards is
            // killed with the same damage reason.
            if (cell.Item != null)
                Die(cell, damageReason, BreakType.Tornado);
        }

        protected override void Render()
        {
            base.Render();
            RenderDecals();
            if (isDebugCellsVisible)
            {
                // Kite fly points are drawn on the editor error layer only while debug cells are
                // shown. The previous layer is restored afterwards.
                var previousLayer = SetRenderingLayer(BoardLayer.EditorCellsWithErrors);
                foreach (var (_, kites) in flyingKites)
                {
                    foreach (var flyPoint in kites)
                        flyPoint.RenderFlyPoints(frame, circleTexture);
                }

                SetRenderingLayer(previousLayer);
            }

            // The pointer highlight needs the native flag, a valid hovered cell and unlocked
            // controls. It is drawn only over an idle, unblocked cell that holds an item.
            if (NativeEnvironment.Instance.ShowPointerHighlightOnBoard && IsValidCell(mouseCell) && !LockControl())
            {
                SetRenderingLayer(BoardLayer.CellMouseHighlight);
                var cell = GetCell(mouseCell);
                if (cell.Item != null && cell.state == CellState.Idle && cell.blocked == CellBlocker.None)
                {
                    // The sprite goes at the cell's grid corner, lowered by the configured marble
                    // Y offset so it lines up with the marbles.
                    var pos = LogicBoard.CellSize * (Vector2)mouseCell;
                    pos.Y += Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;
                    RendererWrapper.Current.DrawSprite(highlightTextures[0], Color4.White, pos, LogicBoard.CellSize, Vector2.Zero, Vector2.One);
                }
            }
        }

        /// <summary>
        /// A cell is shovel-breakable if it is squeezed, blocked or holds an item, unless an
        /// exclusion applies. The exclusions are: a cornerstone with no ice, gravity cap, chain or
        /// galantine; a full waffle; deep desert; match-around; hooded or colour quad slices; a
        /// lock; or a walker target.
        /// </summary>
        public bool IsBreakableByShovel(Cell cell) =>
            (cell.isSqueezed ||
            cell.blocked != CellBlocker.None ||
            cell.Item != null) &&
            !(cell.Item is { kind: ItemKind.ItemCornerstoneKind } && !cell.IsIce && !cell.IsGravityCap &&
              !cell.IsChained && !cell.IsGalantine) &&
            !(cell.IsWaffle && cell.IsWaffleFull) &&
            !(cell.blocked == CellBlocker.DeepDesert) &&
            !cell.IsMatchAround &&
            !cell.IsHoodedQuadSlices &&
            !cell.IsColorQuadSlices &&
            cell.blocked != CellBlocker.Lock &&
            !MechanicFactory.IsWalkerTarget(cell.Content);

        public bool CanDoubleTapCell(Cell c)
        {
            // Scans the opened marbles on the board for one whose kind equals the flash bomb's
            // dyingFlashBonusKind.
            bool HasValidTargets(ItemKind targetKind) => EnumerateOpenedMarblesFromBoard().Any(cell => cell.Item.kind == targetKind);
            
            // Because && binds tighter than ||, any bonus qualifies. A flash bomb qualifies only
            // when tap activation is enabled and a target marble exists. Both cases also need an
            // idle, unblocked cell with an item that is not longboard-locked.
            return !c.isLockedByLongboard && c.state == CellState.Idle && c.blocked == CellBlocker.None && c.Item != null &&
                   (c.Item.IsBonus || 
                    Match3GlobalEnvironment.Instance.BonusConfig.DiscoBallSettings.CanActivateByTap && 
                    c.Item.kind == ItemKind.ItemFlashBombKind && HasValidTargets(c.Item.dyingFlashBonusKind));
        }

        public void PerformDoubleTap(Cell c)
        {
            // Double taps are ignored while the board is squeezed unless AllowDoubleTapInSqueeze
            // is set.
            if (IsSqueezed && !AllowDoubleTapInSqueeze)
                return;
            // Rather than breaking the item directly, the tap sets a 0.01 s auto-break timer with
            // a tap damage reason. The turn then begins and the selection is cleared.
            c.SetAutoBreakTimer(0.01f, DamageReason.FromTap(), BreakType.Tap, false);
            BeginTurn(false);
            ResetSelectedCell();
        }
    }
}
