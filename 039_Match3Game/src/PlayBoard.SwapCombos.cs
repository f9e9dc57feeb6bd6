/*
 * Turns a swap of two cells into its effect. If a cell is empty, a bonus in the other cell fires.
 * If the ItemSwapping handler cancels the swap, it is saved. Otherwise CheckSwap picks one bonus
 * combo branch, removes the swapped items, starts break timers or fires bonuses, adds score and
 * counters and calls BeginTurn. The double-flash branch shares its distance-based delay formula
 * with the wall-breaking helper and the FlashAndFlashTask coroutine. The remaining helpers show
 * butter, move widgets frame by frame and wait on the shared waitForStaticFieldFlag.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common;
using Match3;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;
using Match3.Game.Tutorial;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, Cyvinix.Core1.Common.Utils.IContextSeeker,
		IPlagueResolver,
		IMovingHardTrashResolver,
		ICellRaceResolver,
		ILinkedBrickResolver,
		ISyncLinkedBrickResolver,
		ISpawnerResolver,
		IColorDamagerResolver,
		IGoalsResolver,
		IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Names of the line and bomb combo effect, its animations and its markers.
		/// </summary>
		private static class AnimationConstants
		{
			/// <summary>
			/// Through nameof, each value equals its own identifier, so renaming a constant changes
			/// the effect, animation or marker name that CreateEffect, TryRunAnimation,
			/// TryFindAnimation and Markers.TryFind look up.
			/// </summary>
			public const string LineBombCombo = nameof(LineBombCombo);
			public const string LineOrientations = nameof(LineOrientations);
			public const string Horizontal = nameof(Horizontal);
			public const string Vertical = nameof(Vertical);
			public const string HorizontalSwipe = nameof(HorizontalSwipe);
			public const string VerticalSwipe = nameof(VerticalSwipe);
			public const string Start = nameof(Start);
			public const string Fire = nameof(Fire);
		}

		/// <summary>
		/// Returns false only when ItemSwapping cancels a swap while no swap is saved; the cells
		/// and events are then stored in savedSwapItem1, savedSwapItem2 and savedTurnEvents. The
		/// next call finds them set, clears them and proceeds without raising the event again.
		/// Every other path returns true, including pairs that match no combo branch.
		/// </summary>
		bool CheckSwap(IntVector2 p1, IntVector2 p2, HashSet<TurnEvent> events, SwapData swapData)
		{
			var c1 = GetCell(p1);
			var c2 = GetCell(p2);
			// When both cells are empty, bonusCell resolves to c2 and its null item skips the
			// block, so the swap still reports true. Example: a bonus at (3,2) moved toward an
			// empty (2,2) fires with swipe vector (1,0).
			if (c1.Item == null || c2.Item == null)
			{
				Cell bonusCell = c1.Item != null ? c1 : c2;
				if (bonusCell.Item != null && bonusCell.Item.IsBonus)
				{
					var middleCell = c1 == bonusCell ? c2 : c1;
					swapData.swipeBonusActivation = DamageReason.FromBonusSwipe(bonusCell.Coordinate - middleCell.Coordinate);
					FireBonus(bonusCell.Coordinate, reason: swapData.swipeBonusActivation);
				}
				return true;
			}
			if (savedSwapItem1 == LogicBoard.InvalidCell)
			{
				var arg = new SwapArgs(c1.Item, c2.Item);
				arg.Events = events;
				ItemSwapping?.Invoke(this, arg);
				if (arg.Cancel)
				{
					savedSwapItem1 = p1;
					savedSwapItem2 = p2;
					savedTurnEvents = arg.Events;
					return false;
				}
			}
			else
			{
				savedSwapItem1 = LogicBoard.InvalidCell;
				savedSwapItem2 = LogicBoard.InvalidCell;
				savedTurnEvents = null;
			}
			// The cell flagged swapTarget becomes the center: c1 when its flag is set, otherwise
			// c2. Combos play their effects and breaks around center.
			IntVector2 center = c1.swapTarget ? p1 : p2, side = c1.swapTarget ? p2 : p1;
			Cell centerCell = GetCell(center), sideCell = GetCell(side);
			bool Result = false;
			bool isCenterWithPadExtra = MechanicFactory.IsPad(centerCell.Content);
			// Butter spreads if the center has it and is not a pad. It also spreads if the side
			// has it, neither cell is a pad, and the config flag for the side item's kind allows
			// it: the bonus-swap flag for a bonus or flash, the plain-swap flag for any other
			// item.
			var butter = centerCell.hasButter && !isCenterWithPadExtra || sideCell.hasButter && !isCenterWithPadExtra && !MechanicFactory.IsPad(sideCell.Content) && (sideCell.Item.IsBonusOrFlash && Match3GlobalEnvironment.Instance.Config.IsButterFillingByBonusSwap || !sideCell.Item.IsBonusOrFlash && Match3GlobalEnvironment.Instance.Config.IsButterFillingBySwap);
			// Runs before the combo branches, so pairs that match none of them are marked too.
			MarkComboAsUsed(c1.Item.kind, c2.Item.kind);
			if (c1.Item.IsBonusOrFlash && c2.Item.IsBonusOrFlash)
			{
				OnFireBonusCombo?.Invoke(c1.Item, c2.Item);
			}
			// One cell holds a flash and the other holds an item with kind >= 0 or a bonus. This
			// is checked before the two-flash branch below.
			if (	c1.Item.kind == ItemKind.ItemFlashBombKind && (c2.Item.kind >= 0 || c2.Item.IsBonus) ||
				c2.Item.kind == ItemKind.ItemFlashBombKind && (c1.Item.kind >= 0 || c1.Item.IsBonus))
			{
				var flashCell = sideCell;
				var otherCell = centerCell;
				var flashItem = flashCell.Item;
				var otherItem = otherCell.Item;
				// combining is decided from the original items before the flash is moved. It
				// selects between the merge path and the plain-swipe path.
				bool combining = centerCell.Item.IsBonus || sideCell.Item.IsBonus;
				if (centerCell.Item.kind == ItemKind.ItemFlashBombKind)
				{
					flashCell = centerCell;
					otherCell = sideCell;
					flashItem = flashCell.Item;
					otherItem = otherCell.Item;
				}
				if (combining)
				{
					// When combining, the flash is moved onto the center cell so it fires from
					// there. The other cell is then emptied and set idle with its fall lock
					// cleared.
					if (sideCell == flashCell)
					{
						centerCell.Item = flashItem;
						flashItem.Position = CellCenter(centerCell.Coordinate);
						sideCell.Item = null;
						flashCell = centerCell;
						otherCell = sideCell;
					}
					if (otherItem != null)
					{
						RemoveBonusWidget(otherItem);
						UnAnimateItem(otherItem);
					}
					otherCell.Item = null;
					otherCell.lockedFromFallingTimer = 0;
					otherCell.state = CellState.Idle;
				}
				// otherItem was captured before its cell was emptied, so its kind is still
				// available here. That kind is passed to FireFlashBonus along with the coordinate
				// of the emptied cell.
				FireFlashBonus(flashCell, otherItem.kind, null, center, otherCell.Coordinate, swapData);
				if (!combining)
				{
					// Without combining, the swipe vector is c2 minus c1. For example, c1 at (1,1)
					// and c2 at (2,1) give (1,0).
					swapData.swipeBonusActivation = DamageReason.FromBonusSwipe(c2.Coordinate - c1.Coordinate);
					OnFireBonus?.Invoke(flashItem, swapData.swipeBonusActivation);
				}
				BeginTurn(false, events);
			}
			else if (c1.Item.kind == ItemKind.ItemFlashBombKind && c2.Item.kind == ItemKind.ItemFlashBombKind)
			{
				// For two flashes, the alternative-animation flag picks which config times and
				// which effect group name are used.
				bool useAlternativeAnimation = Match3GlobalEnvironment.Instance.Config
					.IsLightningLightningUseAlternativeAnimation;
				bool bonusesPeekAlso = Match3GlobalEnvironment.Instance.Config
					.IsLightningLightningAffectsBonuses;
				bool useSpirals = Match3GlobalEnvironment.Instance.Config.IsLightningLightningUseSpiralEffect;
				float explosionTime = useAlternativeAnimation ?
					Match3GlobalEnvironment.Instance.Config.AlternativeLightningLightningExplosionTime :
					Match3GlobalEnvironment.Instance.Config.LightningLightningExplosionTime;
				float markerTime = useAlternativeAnimation ?
					Match3GlobalEnvironment.Instance.Config.AlternativeLightningLightningEffectTime :
					Match3GlobalEnvironment.Instance.Config.LightningLightningEffectTime;
				var explosionEffectName = useAlternativeAnimation ? "FlashHoleEffectGroupAlternative" :
					"FlashHoleEffectGroup";
				// frameNode may be missing. The alternative-animation path then skips moving it,
				// while the default path falls back to boardCenter.
				var frameNode = frame?.GetRoot()?.TryFind<Widget>(explosionEffectName);
				var effectCenter = Vector2.Zero;
				if (useAlternativeAnimation)
				{
					effectCenter = CellCenter(center);
					if (frameNode != null)
					{
						// The cell center is in frame space. Inverting the transition from the
						// node's parent to the frame converts the center into the parent's space,
						// which is where Position is measured.
						var trns = frameNode.ParentWidget.CalcTransitionToSpaceOf(frame);
						var invTrns = trns.CalcInversed();
						frameNode.Position = invTrns.TransformVector(effectCenter);
					}
				}
				else
				{
					effectCenter = frameNode?.CalcPositionInSpaceOf(frame) ?? boardCenter;
				}
				var damageReason = DamageReason.FromDoubleFlash();
				// AccumulatedScore is zeroed on each combo reason in this file, and each branch
				// adds a fixed config score through AddScore.
				damageReason.AccumulatedScore = 0;
				ComboDieImmediately(c1, damageReason);
				ComboDieImmediately(c2, damageReason);
				if (butter)
					AnimateButterShowing(centerCell, DirectionHelpers.ToDirection(center - side));
				var affectedCells = new List<Cell>();
				// Every cell not locked by a longboard is checked. A cell is hit if it is in an
				// active state and holds something breakable, or if it is empty without butter
				// while butter is spreading.
				foreach (var cell in EnumerateCells())
				{
					if (!cell.isLockedByLongboard)
					{
						bool itemsPeek = cell.Item != null
							&& (
								cell.Item.IsMarble
								|| cell.IsTrash
								|| cell.IsTrashInnateLevelOne
								|| cell.IsTrashInnateLevelTwo
								|| MechanicFactory.IsHardTrash(cell.Content)
								|| MechanicFactory.IsMovingHardTrash(cell.Content)
								|| (bonusesPeekAlso && cell.Item.IsBonusOrFlash)
							);
						bool frogPr = cell.Item?.kind == ItemKind.ItemCornerstoneKind;
						// An empty cell with no butter is only a target so that butter can spread
						// into it.
						bool butterPeek = cell.Item == null && !cell.hasButter;
						bool itemCanBePeeked = itemsPeek
							|| cell.blocked > CellBlocker.None
							|| cell.blocked == CellBlocker.Chain
							|| frogPr
							|| MechanicFactory.IsPad(cell.Content)
							|| MechanicFactory.IsBubble(cell.Content);
						bool cellActiveForPeek = cell.state == CellState.Idle
							|| cell.state == CellState.Falling
							|| cell.state == CellState.Landed
							|| cell.state == CellState.Dying;
						if (cellActiveForPeek && itemCanBePeeked || butterPeek && butter)
						{
							// Butter is not placed into trash packs, match-around cells or hooded
							// quad slices, even though these cells still break.
							bool butterForPeek = butter
								&& !cell.IsTrashPack
								&& !cell.IsMatchAround
								&& !cell.IsHoodedQuadSlices;
							// With spirals, each cell's delay depends on its distance from
							// effectCenter. Without them, every cell breaks at explosionTime.
							float delay = useSpirals ? GetBreakDelayForDoubleFlash(effectCenter, CellCenter(cell.Coordinate)) : explosionTime;
							cell.SetAutoBreakTimer(delay, damageReason, BreakType.FlashAndFlash, butterForPeek);
							// Cells stay locked from falling for markerTime, so the marker effect
							// plays over items that have not yet moved.
							cell.lockedFromFallingTimer = markerTime;
							affectedCells.Add(cell);
						}
					}
				}
				FireBoardAnimation(useAlternativeAnimation ? "AltDiscoballsComboFX" :
					"DiscoballsComboFX");
				if (frameNode != null)
				{
					Toolbox.DeleteAllParticles(frameNode);
					var windToy = frameNode["WindToy"];
					var windAnimator = windToy.Animators["Position"] as Lime.Animator<Vector2>;
					var windKeyframes = windAnimator.Keys;
					// Only a first keyframe at frame 0 is moved. It is set to the swap center in
					// the wind toy's parent space, and ResetCache makes the animator read the
					// changed key.
					if (windKeyframes.Count > 0 && windKeyframes[0].Frame == 0)
					{
						var tr = frame.CalcTransitionToSpaceOf(windToy.ParentWidget);
						windKeyframes[0].Value = tr.TransformVector(CellCenter(center));
						windToy.Position = windKeyframes[0].Value;
						windAnimator.ResetCache();
						foreach (var effectFrame in WidgetExtensions.DescendantsOf<Lime.Frame>(overlays, "MarbleLightEffect"))
						{
							effectFrame.Layer = Match3GlobalEnvironment.Instance.OverMixerSwapLayer;
						}
					}
				}
				DestroyWallsByDoubleFlash(effectCenter, damageReason);
				c1.lockedFromFallingTimer = markerTime;
				c2.lockedFromFallingTimer = markerTime;
				AddScore(center, Match3GlobalEnvironment.Instance.Config.FireDoubleFlashBombScore);
				Result = true;
				// With spirals, FlashAndFlashTask later resets the break timers of affectedCells
				// in steps. Otherwise the task only waits explosionTime.
				var task = useSpirals ? new Task(FlashAndFlashTask(affectedCells, effectCenter)) :
					Task.Delay(explosionTime, () => { });
				tasks.Add(task);
				ExplodedLightningBombs += 2;
				comboOpportunities = 0;
				BeginTurn(false, events);
				// The hole effect starts 0.1 s after explosionTime.
				softTasks.Add(Task.Delay(explosionTime + 0.1f, () =>
				{
					if (useAlternativeAnimation)
						FireBoardAnimation("AlternativeLightFlashHoleFX");
					else
						FireBoardAnimation("FlashHoleFX");
				}));
			}
			else if (c1.Item.IsLineBonus && c2.Item.IsLineBonus)
			{
				var damageReason = DamageReason.FromDoubleLine();
				damageReason.AccumulatedScore = 0;
				// The center item dies with a transform animation, and the callback fires the
				// center's line bonus with the double-line reason. The side item dies immediately.
				var animator = ComboDieWithAnimation(centerCell, "Transform", "LineCombo", damageReason, () =>
				{
					FireBonus(centerCell.Coordinate, reason: damageReason);
				});
				FixLineBonusFrontPlane(animator);
				animator.DefaultAnimation.ScheduleAssuredStopped(animator.Unlink);
				ComboDieImmediately(sideCell, damageReason);
				if (butter)
					AnimateButterShowing(centerCell, DirectionHelpers.ToDirection(center - side));
				bool cascade = Match3GlobalEnvironment.Instance.BonusConfig.LineSettings.CascadeFalling;
				// Each AutoBreakInDirection call returns how many cells it hit and their longest
				// delay. Without cascade falling, both arms of an axis are locked from falling for
				// the larger delay of that axis.
				var direction = IntVector2.Right;
				(int destroyed1, float delay1) = AutoBreakInDirection(center, direction, damageReason, butter);
				(int destroyed2, float delay2) = AutoBreakInDirection(center, -direction, damageReason, butter);
				float delay = Mathf.Max(delay1, delay2);
				if (!cascade)
				{
					LockFromFallInDirection(center, direction, destroyed1, delay);
					LockFromFallInDirection(center, -direction, destroyed2, delay);
				}
				direction = IntVector2.Down;
				(int destroyed3, float delay3) = AutoBreakInDirection(center, direction, damageReason, butter);
				(int destroyed4, float delay4) = AutoBreakInDirection(center, -direction, damageReason, butter);
				float delayY = Mathf.Max(delay3, delay4);
				if (!cascade)
				{
					LockFromFallInDirection(center, direction, destroyed3, delayY);
					LockFromFallInDirection(center, -direction, destroyed4, delayY);
				}
				// The center is locked for the longest delay across both axes and breaks after
				// 0.05 s.
				centerCell.LockFromFalling(Mathf.Max(delay, delayY));
				centerCell.AutoBreak(0.05f, damageReason, BreakType.Default, butter);
				var comboColorItemKind = GetColorSafe(center);
				AddScore(center, Match3GlobalEnvironment.Instance.Config.FireDoubleLineBombScore, 0, comboColorItemKind);
				ExplodedLineBombs += 2;
				// bonusPitchIndex and bonusPitchTimer are reset to zero.
				bonusPitchIndex = 0;
				bonusPitchTimer = 0;
				FireBoardAnimation("LineBonusVerticalHorizontal", 0.1f, false);
				comboOpportunities = 0;
				BeginTurn(false, events);
			}
			else if (c1.Item.kind == ItemKind.AreaBomb && c2.Item.kind == ItemKind.AreaBomb)
			{
				var damageReason = new DamageReason("MatchTwoAreaBombs");
				var animator = ComboDieWithAnimation(centerCell, "HideBombComboToWoody", "BombCombo", damageReason);
				ComboDieImmediately(sideCell, damageReason);
				if (butter)
					AnimateButterShowing(centerCell, DirectionHelpers.ToDirection(center - side));
				// The combined explosion runs from the center cell only. Both area bombs are
				// counted in ExplodedAreaBombs.
				RunBigAreaBombExplosion(center, damageReason, butter);
				ExplodedAreaBombs += 2;
				comboOpportunities = 0;
				BeginTurn(false, events);
			}
			else if (c1.Item.IsLineBonus && c2.Item.kind == ItemKind.AreaBomb ||
				c2.Item.IsLineBonus && c1.Item.kind == ItemKind.AreaBomb)
			{
				var damageReason = DamageReason.FromLineAndBomb();
				damageReason.AccumulatedScore = 0;
				var bomb = c1.Item.kind == ItemKind.AreaBomb ? c1 : c2;
				var line = c1.Item.kind == ItemKind.AreaBomb ? c2 : c1;
				// The line's own orientation picks the orientation animation. The direction
				// between the swapped cells picks the swipe animation.
				bool isHorizontal = line.Item.kind == ItemKind.HorizontalBomb;
				bool areSwipedHorizontal = DirectionHelpers.IsHorizontal(
					DirectionHelpers.ToDirection(c1.Coordinate - c2.Coordinate)
				);
				ComboDieImmediately(line, damageReason);
				ComboDieImmediately(bomb, damageReason);
				if (butter)
					AnimateButterShowing(centerCell, DirectionHelpers.ToDirection(center - side));
				var lineAnimation = CreateEffect(nameof(AnimationConstants.LineBombCombo), BoardLayer.DyingBonusWidgets);
				lineAnimation.Position = CellCenter(center);
				lineAnimation.TryRunAnimation(isHorizontal ? nameof(AnimationConstants.Horizontal) :
					nameof(AnimationConstants.Vertical), nameof(AnimationConstants.LineOrientations));
				lineAnimation.TryFindAnimation(areSwipedHorizontal ? nameof(AnimationConstants.HorizontalSwipe) :
					nameof(AnimationConstants.VerticalSwipe), default, out var swipeAnimation);
				float delay = 0.05f;
				// If the swipe animation starts and has a Fire marker, five line fires are queued
				// at the marker time plus 0.55 s. Otherwise two lines fire through the center
				// right away, and the center's break waits the fallback delay of 0.05 s.
				if (swipeAnimation?.TryRun(nameof(AnimationConstants.Start)) == true &&
					swipeAnimation.Markers.TryFind(nameof(AnimationConstants.Fire), out Marker fireMarker))
				{
					delay = (float)fireMarker.Time;
					float timerTime = delay + 0.55f;
					FireLineBombCombo(center, timerTime);
					FireLineBombCombo(center + IntVector2.Up, timerTime);
					FireLineBombCombo(center + IntVector2.Down, timerTime);
					FireLineBombCombo(center + IntVector2.Left, timerTime);
					FireLineBombCombo(center + IntVector2.Right, timerTime);
				}
				else
				{
					FireLineBonus(center, IntVector2.Right, butter, damageReason);
					FireLineBonus(center, IntVector2.Down, butter, damageReason);
				}
				GetCellSafe(center)?.SetAutoBreakTimer(delay, damageReason, BreakType.Default, butter);
				swipeAnimation?.ScheduleAssuredStopped(DestroyAnimationHandler);

				// A neighbour above or below fires a horizontal line, one to the side a vertical
				// line, and the center fires both, so the combo clears a cross three cells wide.
				void FireLineBombCombo(IntVector2 position, float timerTime)
				{
					// Example with center (4,4): (4,3) shares X and fires a horizontal line on row
					// 3, (3,4) shares Y and fires a vertical line on column 3, and (4,4) fires
					// both. Positions off the board are skipped when the timer runs.
					softTasks.Add(Task.Delay(timerTime, () => {
						if (!IsValidCell(position)) {
							return;
						}
						if (position.X == center.X) {
							FireLineBonus(position, IntVector2.Right, butter, damageReason);
						}
						if (position.Y == center.Y) {
							FireLineBonus(position, IntVector2.Down, butter, damageReason);
						}
					}));
				}

				void DestroyAnimationHandler() => lineAnimation.UnlinkAndDispose();
				AddScore(center, Match3GlobalEnvironment.Instance.Config.FireLineAnd3x3BombScore);
				ExplodedLineBombs++;
				ExplodedAreaBombs++;
				comboOpportunities = 0;
				FireBoardAnimation("BombLineCombo", 0.1f, false);
				BeginTurn(false, events);
			}
			else if (c1.Item.kind == ItemKind.Kite && (c2.Item.IsLineBonus || c2.Item.kind == ItemKind.AreaBomb) ||
				c2.Item.kind == ItemKind.Kite && (c1.Item.IsLineBonus || c1.Item.kind == ItemKind.AreaBomb))
			{
				// The kite carries the other bonus's kind, passed to FireKite as spawnedItemKind.
				var spawnedItemKind = c1.Item.kind == ItemKind.Kite ? c2.Item.kind : c1.Item.kind;
				var damageReason = new DamageReason("Kite+bonus");
				ComboDieImmediately(c1, damageReason);
				ComboDieImmediately(c2, damageReason);
				if (butter)
					AnimateButterShowing(centerCell, DirectionHelpers.ToDirection(center - side));
				FireKiteTakeoffExplosion(center, false, null, butter);
				FireKite(center, damageReason, spawnedItemKind, butter);
				AddScore(center, Match3GlobalEnvironment.Instance.Config.FireKiteAndOtherBonusScore);
				comboOpportunities = 0;
				BeginTurn(false, events);
			}
			else if (c1.Item.kind == ItemKind.Kite && c2.Item.kind == ItemKind.Kite)
			{
				var damageReason = new DamageReason("Kite+Kite");
				ComboDieImmediately(c1, damageReason);
				ComboDieImmediately(c2, damageReason);
				if (butter)
					AnimateButterShowing(centerCell, DirectionHelpers.ToDirection(center - side));
				// One kite is fired per entry in DoubleKiteTakeoff, each with ItemKind.None and
				// that entry's settings. The takeoff explosion is called with true here and false
				// in the kite-and-bonus branch.
				var takeoffSettings = Match3GlobalEnvironment.Instance.BonusConfig.KiteSettings.DoubleKiteTakeoff;
				FireKiteTakeoffExplosion(center, true, null, butter);
				foreach (var settings in takeoffSettings)
					FireKite(center, damageReason, ItemKind.None, butter, settings);
				comboOpportunities = 0;
				BeginTurn(false, events);
			}
			else if (c1.Item.IsBonus != c2.Item.IsBonus)
			{
				// This branch is reached only when exactly one item is a bonus and no earlier
				// combo branch matched.
				var bonusCell = c1.Item.IsBonus ? c1 : c2;
				var middleCell = c1 == bonusCell ? c2 : c1;
				swapData.swipeBonusActivation = DamageReason.FromBonusSwipe(bonusCell.Coordinate - middleCell.Coordinate);
				FireBonus(bonusCell.Coordinate, reason: swapData.swipeBonusActivation);
				// As a swapped flash does, the bonus fires where it was swapped to and the swap
				// stands (a lone testing cell goes idle), and it is a move.
				bonusCell.state = CellState.Idle;
				BeginTurn(false, events);
			}
			// Only the double-flash branch sets Result, so only that combo resets
			// chainReactionCounter to -1.
			if (Result)
				chainReactionCounter = -1;
			return true;
		}

		/// <summary>
		/// Does nothing if the cell already has butter or a butter effect is already registered at
		/// that position. The animation is named by direction.ToString(), so the effect needs one
		/// animation per Direction name, including Undefined for the default. hasButter is set at
		/// once and does not wait for the animation to finish.
		/// </summary>
		void AnimateButterShowing(Cell cell, Direction direction = Direction.Undefined)
		{
			var position = cell.Coordinate;
			if (cell.hasButter || animatedButter.ContainsKey(position))
				return;
			float butterPositionOffsetY =
				Match3GlobalEnvironment.Instance.Config.ButterPositionOffsetY;
			var effect = CreateEffect("Butter", BoardLayer.AnimatedButter);
			effect.Position = CellCenter(position) + new Vector2(0, butterPositionOffsetY);
			animatedButter[position] = effect;
			float speedFactor;
			if (BoardSpeedFactors.TryGet("ButterFilling", out speedFactor))
			{
				BoardSpeedFactors.ApplyToVisual(effect, speedFactor);
			}
			if (effect.TryRunAnimation(direction.ToString()))
			{
				effect.DefaultAnimation.ScheduleAssuredStopped(() =>
				{
					// When the animation stops, the effect is disposed and its position is freed
					// for a later butter effect.
					effect.UnlinkAndDispose();
					animatedButter.Remove(position);
				});
			}
			cell.hasButter = true;
			BoardMonitor?.Change(editor =>
			{
				// Showing butter removes the Butter target from the adaptive-hint monitor's
				// MissingBonusTimes.
				editor.MissingBonusTimes.Remove(AdaptiveHintTargets.Butter);
			});
		}

		/// <summary>
		/// A cell can give butter only if it has butter, has no blocker, has no pad content and has
		/// no PadExtra.
		/// </summary>
		bool CanPeekButterFrom(Cell cell)
		{
			return cell.hasButter
				&& cell.blocked == CellBlocker.None
				&& !MechanicFactory.IsPad(cell.Content)
				&& !CellExtraFactory.Contains<PadExtra>(cell.Extras);
		}

		/// <summary>
		/// Pads block butter either as content or as a PadExtra.
		/// </summary>
		bool CanPutButterTo(Cell cell)
		{
			return !MechanicFactory.IsPad(cell.Content)
				&& !CellExtraFactory.Contains<PadExtra>(cell.Extras);
		}

		/// <summary>
		/// Explodes a single area bomb at the center and adds the double-bomb score, using the
		/// center color GetColorSafe returns.
		/// </summary>
		void RunBigAreaBombExplosion(IntVector2 center, DamageReason reason, bool butter)
		{
			int score = Match3GlobalEnvironment.Instance.Config.FireDouble3x3BombScore;
			Explode(center, ItemKind.AreaBomb, butter: butter, reason, false);
			AddScore(center, score, 0, GetColorSafe(center));
		}

		/// <summary>
		/// Sets the break timers of affectedCells one cell per 0.1 s step. Each delay is measured
		/// from the moment the coroutine started.
		/// </summary>
		IEnumerator<object> FlashAndFlashTask(List<Cell> affectedCells, Vector2 effectCenter)
		{
			var damageReason = DamageReason.FromDoubleFlash();
			damageReason.AccumulatedScore = 0;
			float elapsed = 0f;
			foreach (var cell in affectedCells)
			{
				float breakDelay = GetBreakDelayForDoubleFlash(effectCenter, CellCenter(cell.Coordinate));
				// Subtracting elapsed keeps each break at its distance-based time. For example,
				// the eleventh cell is reached after 1.0 s, so a 1.3 s delay becomes 0.3 s, and
				// Max makes overdue cells break at once.
				cell.AutoBreak(Mathf.Max(0f, breakDelay - elapsed), damageReason, BreakType.FlashAndFlash, false);
				// Break timers are set once every 0.1 s per cell, spreading the work over frames.
				// The delay still comes from distance, less the time already spent here.
				yield return Task.Delay(0.1f);
				elapsed += 0.1f;
			}
		}

		void DestroyWallsByDoubleFlash(Vector2 center, DamageReason reason)
		{
			foreach (var (coordinate, list) in Intercellulars)
			{
				foreach (var intercellular in list)
				{
					// Each wall sits half a cell from its cell center toward its anchor, so its
					// delay follows its own distance from the effect center.
					var otherCellPosition = CellCenter(coordinate) +
						DirectionHelpers.ToVector(intercellular.Anchor) * 0.5f * CellSize;
					GetCellSafe(coordinate)?.AutoBreakIntercellular(
						GetBreakDelayForDoubleFlash(center, otherCellPosition),
						reason,
						intercellular.Anchor,
						BreakType.FlashAndFlash
					);
				}
			}
		}

		float GetBreakDelayForDoubleFlash(Vector2 effectCenter, Vector2 cellCenter)
		{
			// The delay is 0.5 s plus the distance divided by 4.5 × fCellSize. For example, a cell
			// 3 × fCellSize away breaks after 0.5 + 3 / 4.5 ≈ 1.17 s, and the effect center itself
			// breaks after 0.5 s.
			return 0.5f + (cellCenter - effectCenter).Length / (fCellSize * 4.5f);
		}

		/// <summary>
		/// Moves the widget toward the target at speed units per second. It snaps to the target on
		/// the frame where the step reaches it, yields each frame until then, and unsubscribes
		/// afterwards.
		/// </summary>
		IEnumerator<object> MoveWidget(Widget widget, Vector2 target, float speed)
		{
			bool done = false;
			UpdateHandler onUpdate = delta =>
			{
				Vector2 toTarget = target - widget.Position;
				float distance = speed * delta;
				if (distance >= toTarget.Length)
				{
					widget.Position = target;
					done = true;
				}
				else
				{
					toTarget = toTarget.Normalized;
					widget.Position += toTarget * distance;
				}
			};
			widget.Updated += onUpdate;
			while (!done)
			{
				yield return null;
			}
			widget.Updated -= onUpdate;
		}

		/// <summary>
		/// Moves the widget linearly from its starting position by offset over moveTime, yielding
		/// each frame until the accumulated time reaches moveTime. With moveTime 0, the handler is
		/// removed before any frame runs.
		/// </summary>
		IEnumerator<object> MoveWidgetBy(Widget widget, Vector2 offset, float moveTime)
		{
			var start = widget.Position;
			float time = 0;
			UpdateHandler onUpdate = delta =>
			{
				time += delta;
				widget.Position = start + offset * (time / moveTime);
			};
			widget.Updated += onUpdate;
			while (time < moveTime)
			{
				yield return null;
			}
			widget.Updated -= onUpdate;
		}

		/// <summary>
		/// waitForStaticFieldFlag passes through three states: 0 idle, 1 requested, 2 reached. A
		/// waiter first waits for the flag to return to 0, then sets 1, waits for it to become 2,
		/// and resets it to 0, so only one waiter holds the flag at a time.
		/// </summary>
		IEnumerator<object> WaitForStaticField()
		{
			while (waitForStaticFieldFlag != 0)
				yield return null;
			waitForStaticFieldFlag = 1;
			while (waitForStaticFieldFlag != 2)
				yield return null;
			waitForStaticFieldFlag = 0;
		}
	}
}
