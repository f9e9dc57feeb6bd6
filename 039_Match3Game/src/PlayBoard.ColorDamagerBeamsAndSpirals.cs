/*
 * Fires color-damager beams from a source cell at random cells that can be hit, records what each
 * hit spawns, and spirals items around an effect center before flinging them away.
 * SpreadColorDamagerBeams paces the launches, reserves each target and waits until every launched
 * bolt has reached its target; the caller's targets dictionary is filled as bolts land.
 * SpiralItemsCoroutine locks the board for its whole run and clears the affected cells at the end.
 * CaptureItem and ConcludeItem move an item's visual into another container and back, and
 * AccountStash/RemoveStash keep StashedCornerstones in step with that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Match3.Game.Mechanics;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver,
		ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Each spiralling cell is broken once its own timer passes this many seconds.
		/// </summary>
		const float DyingSpiralDuration = 1.7f;

		/// <summary>
		/// Returns false with both outputs null for a null item; otherwise clones the item's widget
		/// into container and centers the clone there.
		/// </summary>
		bool CaptureItem(Item item, Vector2 originalPosition, Widget container, out Widget originalItemVisual, out Widget concludedItemVisual)
		{
			if (item == null) {
				originalItemVisual = null;
				concludedItemVisual = null;
				return false;
			}
			originalItemVisual = GetItemWidget(item);
			originalItemVisual.TryRunAnimation("OnSwap");
			concludedItemVisual = originalItemVisual.Clone<Widget>();
			concludedItemVisual.AddToNode(container);
			concludedItemVisual.CenterOnParent();
			// Each running animation with a current marker is restarted on the clone at the same
			// marker and advanced by the elapsed time, so the clone carries on where the original
			// was; the original is then rewound.
			foreach (var animation in originalItemVisual.Animations) {
				Marker currentMarker = animation.GetCurrentMarker();
				if (currentMarker != null && animation.IsRunning) {
					bool found = concludedItemVisual.TryFindAnimation(animation.Id, AnimationExtensions.SearchType.Direct, out var animationOfNode);
					if (found && animationOfNode.TryRun(currentMarker.Id)) {
						animationOfNode.RewindAmount(animation.GetElapsedTime());
						animation.Rewind(1);
					}
				}
			}

			// Item and original widget are put back at originalPosition after the clone has taken
			// over the display.
			item.Position = originalPosition;
			originalItemVisual.Position = originalPosition;
			return true;
		}

		/// <summary>
		/// Counterpart of CaptureItem: puts the item back into the cell and moves the original
		/// widget, in frame space, to wherever the clone now sits.
		/// </summary>
		void ConcludeItem(Cell cell, Item capturedItem, Widget originalVisual, Widget concludedVisual)
		{
			RemoveStash(capturedItem);
			cell.Item = capturedItem;
			originalVisual.Visible = true;
			var position = concludedVisual.CalcPositionInSpaceOf(frame);
			originalVisual.Position = position;
		}

		/// <summary>
		/// Only cornerstone items change StashedCornerstones, and RemoveStash undoes this, so
		/// calling the two in pairs restores the count.
		/// </summary>
		void AccountStash(Item item)
		{
			if (item.kind == ItemKind.ItemCornerstoneKind) {
				++StashedCornerstones;
			}
		}

		void RemoveStash(Item item)
		{
			if (item.kind == ItemKind.ItemCornerstoneKind) {
				--StashedCornerstones;
			}
		}

		public IEnumerator<object> SpreadColorDamagerBeams(ItemKind destroyKind, ColorDamagerSettings colorDamagerSettings, IntVector2 sourceCoordinate, bool spreadBolt,
			Dictionary<IntVector2, (Widget, Item)> targets, ItemKind spawnKind)
		{
			// Fresh object for each call; bonuses spawned by this run are tagged with it through
			// bonusSpawnedByFlash.
			var damagerIdentifier = new object();
			// Only idle cells the damager can hit are counted; the count sets the pacing, and with
			// zero cells nothing is launched.
			int cellCount = SpecificCells(c => CanIdleCellBeHitByColorDamager(c, destroyKind)).Count();
			if (targets == null || colorDamagerSettings == null || cellCount == 0) {
				yield break;
			}

			// Example: expected time 1.0 and 10 cells gives 0.1 s per bolt, then clamped between
			// the min and max delays.
			float delay = Mathf.Clamp(colorDamagerSettings.BeamsSpreadingExpectedTime / cellCount.Max(1), colorDamagerSettings.BeamSpreadingMinDelay, colorDamagerSettings.BeamSpreadingMaxDelay);
			// With an assured time of 1.5 and 10 bolts at 0.1 s, this waits 0.5 s first, so
			// spreading lasts at least the assured time.
			float assuredDelay = colorDamagerSettings.BeamsSpreadingAssuredTime - delay * cellCount;
			if (assuredDelay > 0f) {
				yield return assuredDelay;
			}

			int numActiveBolts = 0;
			// Idle cells are preferred, then any hittable cell; the loop ends only when neither is
			// found and no cell is falling, because falling cells may still become targets.
			while (true) {
				if (!trySelectTarget(CanIdleCellBeHitByColorDamager, out var target) && !trySelectTarget(CanCellBeHitByColorDamager, out target)) {
					if (!SpecificCellPositions(c => GetCell(c).state == CellState.Falling).Any()) {
						break;
					}
				}
				if (target.HasValue) {
					launchBolt(target.Value);
				}
				yield return delay;
			}

			// Waits until every launched bolt has reached its target and decremented the counter.
			while (numActiveBolts > 0) {
				yield return null;
			}

			// Positions already in targets are skipped; one of the remaining matches is picked at
			// random.
			bool trySelectTarget(Func<Cell, ItemKind, bool> selector, out IntVector2? selected)
			{
				var positions = SpecificCellPositions(position => {
					if (targets.ContainsKey(position)) {
						return false;
					}
					return selector?.Invoke(GetCell(position), destroyKind) ?? false;
				});
				selected = positions.Any() ? Toolbox.GetRandom(positions, null) : (IntVector2?)null;
				return selected.HasValue;
			}

			void launchBolt(IntVector2 boltTarget)
			{
				var targetCell = GetCell(boltTarget);
				// Taken before the reservation; a target that is not idle gets the fast start
				// marker below.
				bool isTargetBusy = targetCell.state != CellState.Idle;
				if (!cellRaceResolver.TryReserve(boltTarget, reserveByColorDamagerTag)) {
					return;
				}
				targetCell.LockFromFalling(colorDamagerSettings.LockFromFallingTimeBeforeDetonation);
				// Counted only after a successful reservation; onTargetTouched decrements it, and
				// each path past here calls it.
				++numActiveBolts;

				Marker startMarker = null;

				bool tryCreateItem(out Widget effect, out Item item) =>
					TryCreateItemWithEffect(boltTarget, destroyKind, spawnKind, colorDamagerSettings, out effect, out item);

				// On success stores the effect and item in targets; on failure frees the
				// reservation, idles the cell and sets the post-detonation fall lock.
				void onTargetTouched()
				{
					if (targets.ContainsKey(boltTarget)) {
						Log.Instance.Warning(string.Format("Position '{0}' already selected for Flash targets", boltTarget));
					} else if (tryCreateItem(out var effect, out var item)) {
						targets.Add(boltTarget, (effect, item));
						if (ItemKindExtensions.IsBonus(spawnKind)) {
							targetCell.Item.bonusSpawnedByFlash = damagerIdentifier;
						}
					} else {
						cellRaceResolver.Free(boltTarget, reserveByColorDamagerTag);
						targetCell.state = CellState.Idle;
						targetCell.lockedFromFallingTimer = colorDamagerSettings.LockFromFallingTimeAfterDetonation;
					}
					--numActiveBolts;
				}

				// In frame-skip testing mode the hit resolves at once with no visuals.
				if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode) {
					onTargetTouched();
					return;
				}

				// The beam starts at the source center and is stretched to the target center along
				// this angle in degrees.
				var sourcePosition = CellCenter(sourceCoordinate);
				var beamVector = CellCenter(boltTarget) - sourcePosition;
				var angle = beamVector.Atan2Deg;

				var light = CreateEffect(colorDamagerSettings.LightEffectId, BoardLayer.BonusProjectiles);
				if (light != null) {
					light.Position = sourcePosition;
					light.Rotation = angle;
					light.RunAnimation(colorDamagerSettings.LightEffectStartMarkerId);
					// The effect unlinks itself once its default animation stops.
					light.DefaultAnimation.ScheduleAssuredStopped(light.Unlink, true);
					if (ItemKindExtensions.IsMarble(destroyKind)) {
						Colorize(light, destroyKind, 1f);
					}
				} else {
					Log.Instance.Warning("Can't create effect with id: " + colorDamagerSettings.LightEffectId);
				}

				var beamEffectId = spreadBolt ? colorDamagerSettings.BoltEffectId : colorDamagerSettings.BeamEffectId;
				var beam = CreateEffect(beamEffectId, BoardLayer.BonusProjectiles);
				if (beam == null) {
					Log.Instance.Warning("Can't create effect with id: " + beamEffectId);
					onTargetTouched();
					return;
				}
				if (ItemKindExtensions.IsMarble(destroyKind)) {
					Colorize(beam, destroyKind, 1f);
				}
				beam.Position = sourcePosition;
				beam.Width = beamVector.Length;
				beam.Rotation = angle;

				var startMarkerId = isTargetBusy ? colorDamagerSettings.BeamStartFastMarkerId : colorDamagerSettings.BeamStartMarkerId;
				startMarker = beam.DefaultAnimation.Markers.Find(startMarkerId);
				// The hit fires on the first marker after the start marker that is either the
				// touch marker or a Stop; without such a marker it fires immediately.
				var touchMarker = beam.DefaultAnimation.Markers.FirstOrDefault(marker =>
					marker.Frame > startMarker.Frame && (marker.Id == colorDamagerSettings.BeamTouchTargetMarkerId || marker.Action == MarkerAction.Stop));
				if (touchMarker != null) {
					touchMarker.CustomAction += onTargetTouched;
				} else {
					onTargetTouched();
				}
				beam.RunAnimation(startMarkerId);
				beam.DefaultAnimation.ScheduleAssuredStopped(beam.Unlink, true);
			}
		}

		IEnumerator<object> DamageNeighboursAfterDelay(DamageReason damageReason, IntVector2 xy, MatchInfo info, bool galantineOnly, float delay)
		{
			// The current frame's delta is subtracted from the wait before damaging each neighbour
			// not behind a wall.
			yield return delay - Task.Current.Delta;
			foreach (Direction direction in DirectionHelpers.AllDirections) {
				if (!IsWallInDirection(xy, direction)) {
					DamageNeighbour(xy + DirectionHelpers.ToIntVector(direction), damageReason, xy, info, galantineOnly);
				}
			}
		}

		public IEnumerator<object> SpiralItemsCoroutine(List<Cell> affectedCells, Vector2 effectCenter)
		{
			DamageReason spiralFinishDamageReason = new DamageReason("DyingSpiral");

			var time = 0f;
			var explossionTime = Match3GlobalEnvironment.Instance.Config.LightningLightningExplosionTime;
			// The board stays locked until the cells are cleared at the end.
			Locked = true;

			while (time < explossionTime) {
				var delta = Task.Current.Delta;
				time += delta;
				foreach (Cell cell in affectedCells) {
					if (cell.state == CellState.DyingSpiral && cell.Item != null) {
						// Captured before the timer advances, so BreakDyingSpiralItem runs only on
						// the frame the timer crosses DyingSpiralDuration.
						var isTimoutPassed = cell.timer > DyingSpiralDuration;
						cell.timer += delta;
						var deltaVec = (CellCenter(cell.Coordinate) - effectCenter);
						// Eases from 0 to 1 over the first 1.5 s of the cell's timer.
						var visualSpirality = Toolbox.SineSoftMotion(((cell.timer / 1.5f).Min(1f)));
						// A ring 0.8 cells from the center plus 14% of the original offset; the
						// lerp slides the item from its own offset onto this ring.
						var circleVec = deltaVec.Normalized * LogicBoard.fCellSize * 0.8f + deltaVec * 0.14f;
						var distributedVec = Vector2.Lerp(visualSpirality, deltaVec, circleVec);

						// The angle grows with the square of time: at a timer of 0.5 it equals
						// spiralDyingSpeed.
						var baseAngle = Mathf.Pow(cell.timer * 2f, 2f) * cell.spiralDyingSpeed;
						var position = effectCenter + Matrix32.RotationRough(baseAngle) * distributedVec;

						cell.Item.Position = position;
						cell.Item.BaseRotation = Mathf.Pow(cell.timer, 1.5f) * cell.spiralDyingSpeed * 60f;

						if (!isTimoutPassed && cell.timer > DyingSpiralDuration) {
							BreakDyingSpiralItem(cell, spiralFinishDamageReason);
						}
					}
				}
				yield return null;
			}

			// Cells still unbroken when the explosion time ends are broken here.
			foreach (Cell cell in affectedCells) {
				if (cell.state == CellState.DyingSpiral && cell.Item != null) {
					var isTimeoutPassed = cell.timer > DyingSpiralDuration;
					if (!isTimeoutPassed) {
						BreakDyingSpiralItem(cell, spiralFinishDamageReason);
					}
				}
			}

			// Only cells still dying with an item take part in the fling phase, which keeps the
			// lists below index-aligned.
			affectedCells.RemoveAll(c => c.Item == null || !(c.state == CellState.DyingSpiral));
			var affectedCellOldPositions = affectedCells.Select(c => c.Item.Position).ToList();
			var affectedCellSpeedFactors = new float[affectedCells.Count];
			for (var i = 0; i < affectedCellSpeedFactors.Length; ++i) {
				affectedCellSpeedFactors[i] = Mathf.RandomFloat(1f, 2f);
			}

			var rotationSpeed = 0f;

			while (time < Match3GlobalEnvironment.Instance.Config.LightningLightningEffectTime) {
				time += Task.Current.Delta;
				rotationSpeed += Task.Current.Delta;
				var rotation = Matrix32.RotationRough(rotationSpeed);

				for (var i = 0; i < affectedCells.Count; ++i) {
					var diffVec = (affectedCellOldPositions[i] - effectCenter).Normalized;
					// An item exactly at the center would get a zero direction, so it is given
					// Vector2.One to move as well.
					if (diffVec == Vector2.Zero) {
						diffVec = Vector2.One;
					}
					// Distance grows with elapsed fling time at 15 cells per second, scaled by the
					// cell's random factor between 1 and 2.
					var newPosition = affectedCellOldPositions[i] + diffVec * (rotationSpeed * LogicBoard.fCellSize * 15f * affectedCellSpeedFactors[i]);
					affectedCells[i].Item.Position = effectCenter + rotation * (newPosition - effectCenter);
				}

				yield return null;
			}

			// Items are unanimated and cells emptied and idled before the board is unlocked.
			foreach (var ac in affectedCells)
			{
				UnAnimateItem(ac.Item);
				ac.Item = null;
				ac.state = CellState.Idle;
			}
			Locked = false;
		}
	}
}
