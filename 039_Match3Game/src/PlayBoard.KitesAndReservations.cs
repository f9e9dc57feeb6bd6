/*
 * Implements a group of board-side resolver and environment interfaces, mostly by forwarding to
 * board state, alongside decal placement and the kite flight life cycle. A kite launch builds its
 * flight widget and spline, then registers the kite under its target cell in flyingKites with a
 * visible target effect. When the flight animation stops, the hit handler unregisters the kite and
 * applies the break, line blast or area explosion. A per-frame coroutine retargets kites still in
 * the air, but only while the dirty flag is set. Decals are chosen once by GenerateDecals and
 * drawn on each render pass by RenderDecals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Extensions;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class PlayBoard :
		Board,
		IPlayBoard,
		IMatch3BoardMonitorContext,
		IContextSeeker,
		IPlagueResolver,
		IMovingHardTrashResolver,
		ILinkedBrickResolver,
		ISyncLinkedBrickResolver,
		ISpawnerResolver,
		IMatch3EventReactionStrategy.IEnvironment,
		IColorDamagerResolver,
		ICellRaceResolver,
		IGoalsResolver
	{
		/// <summary>
		/// Keyed by ItemKind; a lookup for a kind that is not listed here finds no entry.
		/// </summary>
		private static readonly Dictionary<ItemKind, string> MatchSoundIds = new Dictionary<ItemKind, string> {
			{ItemKind.ItemMarble1, "Resource1"}, {ItemKind.ItemMarble2, "Resource2"}, {ItemKind.ItemMarble3, "Resource3"}, // Resources 1/2/3
			{ItemKind.ItemMarble4, "Marble1"}, {ItemKind.ItemMarble5, "Marble2"}, {ItemKind.ItemMarble6, "Marble3"}, {ItemKind.ItemMarble7, "Marble4"}, {ItemKind.ItemMarble8, "Marble5"}, // Main marbles
			{ItemKind.ItemMarble9, "Marble6"}, {ItemKind.ItemMarble10, "Marble7"}, {ItemKind.ItemMarble11, "Marble8"}, {ItemKind.ItemMarble12, "Marble9"}, {ItemKind.ItemMarble13, "Marble10"}, {ItemKind.ItemMarble14, "Marble11"}, // Thematic marbles
			{ItemKind.ItemMarble15, "Marble12"}, {ItemKind.ItemMarble16, "Marble13"}, // Thematic marbles
			{ItemKind.HorizontalBomb, "HorizontalLine"}, {ItemKind.VerticalBomb, "VerticalLine"}, // Line bonuses
			{ItemKind.Kite, "Kite"}, {ItemKind.AreaBomb, "Bomb"}, {ItemKind.ItemFlashBombKind, "DiscoBall"}, // Area bonuses
		};

		/// <summary>
		/// Tries every direction from the source. A direction counts only when the neighbour cell
		/// exists, holds a marble (an empty cell fails the `== true` test) and CanSwap allows the
		/// shift. The list is pre-sized to the direction count, so it never has to grow.
		/// </summary>
		ICollection<Direction> IMovingHardTrashResolver.GetSwapDirections(IntVector2 source)
		{
			var result = new List<Direction>(DirectionHelpers.AllDirections.Length);
			foreach (var dir in DirectionHelpers.AllDirections) {
				var shift = DirectionHelpers.ToIntVector(dir);
				var neighborPosition = source + shift;
				if (TryGetCell(neighborPosition, out Cell cell)) {
					if (cell.Item?.IsMarble == true && CanSwap(source, shift)) {
						result.Add(dir);
					}
				}
			}
			return result;
		}

		int IMovingHardTrashResolver.GetCurrentTurn()
		{
			return TurnsMade;
		}

		/// <summary>
		/// The reservation members below forward unchanged to cellRaceResolver; the board adds no
		/// checks of its own.
		/// </summary>
		bool ICellRaceResolver.IsReserved(IntVector2 position)
		{
			return cellRaceResolver.IsReserved(position);
		}

		public bool IsReservedBy(IntVector2 position, ICellRaceLockTag lockTag)
		{
			return cellRaceResolver.IsReservedBy(position, lockTag);
		}

		bool ICellRaceResolver.TryReserve(IntVector2 position, ICellRaceLockTag lockTag)
		{
			return cellRaceResolver.TryReserve(position, lockTag);
		}

		bool ICellRaceResolver.TryReserve(IntVector2 position, float busyTime, ICellRaceLockTag lockTag)
		{
			return cellRaceResolver.TryReserve(position, busyTime, lockTag);
		}

		void ICellRaceResolver.Free(IntVector2 position, ICellRaceLockTag lockTag)
		{
			cellRaceResolver.Free(position, lockTag);
		}

		/// <summary>
		/// Runs as a delayed soft task, so the positions sequence is enumerated only when the delay
		/// elapses. A lazy sequence therefore sees board state from that later moment.
		/// </summary>
		void ILinkedBrickResolver.ScheduleDamage(IEnumerable<IntVector2> positions)
		{
			float delay = Match3GlobalEnvironment.Instance.Config.LinkedBrickBreakingDelay;
			// I cannot use tasks due the game controller progress mechanism.
			// This feature should work faster than actual activation mechanics when a move will be completed.
			softTasks.Add(Task.Delay(delay, () => {
				var reason = DamageReason.FromLinkedBrickBreak(null);
				foreach (var position in positions) {
					// By the time the delay runs, a position may have no cell or may hold other
					// content, so each position is checked again before it breaks.
					if (!TryGetCell(position, out Cell cell)) {
						continue;
					}
					if (cell.Content.IsLinkedBrick()) {
						cell.AutoBreak(0.001f, reason, BreakType.Default);
					}
				}
			}));
		}

		/// <summary>
		/// Same per-cell filter as the delayed version, but the damage is applied immediately
		/// within the call.
		/// </summary>
		void ISyncLinkedBrickResolver.ExecuteDamage(IEnumerable<IntVector2> positions)
		{
			var reason = DamageReason.FromSyncLinkedBrickBreak(null);
			foreach (var position in positions) {
				if (!TryGetCell(position, out Cell cell)) {
					continue;
				}
				if (cell.Content.IsSyncLinkedBrick()) {
					cell.AutoBreak(0.001f, reason, BreakType.Default);
				}
			}
		}

		/// <summary>
		/// Linear scan of blockerDescriptions for the first entry whose blocker equals the spawner.
		/// A missing cell or an unknown spawner yields false.
		/// </summary>
		public bool IsSpawnerMechanicInLocalArea(ISpawnerMechanic spawner)
		{
			foreach (var (_, (cellPosition, blocker, _, _)) in blockerDescriptions) {
				if (blocker.Equals(spawner)) {
					return GetCellSafe(cellPosition)?.isLongboardExclusive ?? false;
				}
			}
			return false;
		}

		/// <summary>
		/// When no handler is attached, an empty sequence is returned instead of null.
		/// </summary>
		IEnumerable<GoalType> GetGoalTypes(bool isIncompleteOnly)
		{
			return RequestGoalTypes?.Invoke(isIncompleteOnly) ?? Enumerable.Empty<GoalType>();
		}

		IEnumerable<GoalType> IGoalsResolver.GetGoalTypes(bool isIncompleteOnly)
		{
			return GetGoalTypes(isIncompleteOnly);
		}

		/// <summary>
		/// Returns null when no handler is attached.
		/// </summary>
		int? IGoalsResolver.GetGoalCountLeft(GoalType goalType)
		{
			return RequestGoalCountLeft?.Invoke(goalType);
		}

		/// <summary>
		/// Uses GetCell, so the position must be a valid cell. Pending damage is cleared before the
		/// colour routine is queued, and the routine receives the cell's butter flag and a fresh
		/// damage from the sender.
		/// </summary>
		void IColorDamagerResolver.ActivateColorSpawning(IntVector2 position, IColorDamager sender, ItemKind selectedColor)
		{
			var cell = GetCell(position);
			cell.ClearPendingDamage();
			tasks.Add(MarbleColorDamagerRoutine(sender, cell.Coordinate, selectedColor, ItemKind.None, cell.hasButter, sender.CreateDamage()));
		}

		/// <summary>
		/// True only when there are no idle steps and the board is not locked.
		/// </summary>
		bool IColorDamagerResolver.IsFieldStatic()
		{
			return !HasIdleSteps() && !Locked;
		}

		void IMatch3EventReactionStrategy.IEnvironment.IncreaseResource(ItemKind kind, int amount)
		{
			var goalType = BoardGoal.GetGoalType(kind);
			// Kind values start the array at slot 0: kind value 1 writes index 0.
			MatchedMarbles[(int)kind - 1] += amount;
			int currentResourceCount = 0;
			// The monitor's resource count changes only when a monitor exists and already has an
			// entry for this goal type. Otherwise only MatchedMarbles is increased.
			if (BoardMonitor?.ResourceCount.TryGetValue(goalType, out currentResourceCount) == true) {
				BoardMonitor?.Change(editor => {
					editor.ResourceCount[goalType] = currentResourceCount + amount;
				});
			}
		}

		private void GenerateDecals()
		{
			// Reset to an empty list first, so RenderDecals still has a list to iterate when there
			// are no decal nodes.
			decaledCells = new List<Decal>(0);
			var decalNodeList = BoardAnimsFrame["Decal"].Nodes;
			if (decalNodeList.Count == 0) {
				return;
			}
			var decaledTextures = new ITexture[decalNodeList.Count];
			for (int i = 0; i < decaledTextures.Length; i++) {
				decaledTextures[i] = ((Image)decalNodeList[i]).Texture;
			}
			float decalFillingPercentage = Match3GlobalEnvironment.Instance.Config.DecalFillingPercentage.Clamp(0, 1);
			// The share is clamped to [0,1] and the product truncates. For example, 70 cells at
			// 0.25 gives 17.5, which becomes 17 decals.
			int decalsTotal = (int)(EnumerateCells().Count() * decalFillingPercentage);
			var set = new HashSet<IntVector2>();
			// Random coordinates are drawn until the set holds enough distinct valid cells;
			// repeats and invalid cells do not advance the counter.
			for (int i = 0; i < decalsTotal;) {
				var check = new IntVector2(Mathf.RandomInt(Width), Mathf.RandomInt(Height));
				if (IsValidCell(check) && set.Add(check)) {
					i++;
				}
			}
			decaledCells = new List<Decal>(decalsTotal);
			foreach (var item in set) {
				var texture = Toolbox.Random(decaledTextures);
				var textureSpriteSize = (Vector2)texture.ImageSize;
				// The offset places the sprite at a random spot within its cell, limited so that a
				// sprite smaller than the cell stays inside it.
				var offset = new Vector2(Mathf.RandomFloat(0, CellSize.X - textureSpriteSize.X), Mathf.RandomFloat(0, CellSize.Y - textureSpriteSize.Y));
				decaledCells.Add(new Decal(item, texture, offset));
			}
		}

		private void RenderDecals()
		{
			if (IsBoardDrawingDisabled) {
				return;
			}
			SetRenderingLayer(BoardLayer.Field);
			var drawingArea = GetDrawingArea();
			foreach (var decal in decaledCells) {
				// Only decals whose cell lies in the current drawing area are drawn. Position and
				// alpha go through the transition helpers, so decals move and fade together with
				// their cells.
				if (drawingArea.Contains(decal.CellPosition)) {
					var color = ModulateAlpha(globalColor, TransitedAlpha(decal.CellPosition));
					var size = (Vector2)decal.Texture.ImageSize;
					var position = TransitedPosition(decal.CellPosition) * LogicBoard.CellSize + decal.Offset;
					RendererWrapper.Current.DrawSprite(decal.Texture, color, position, size, Vector2.Zero, Vector2.One);
				}
			}
		}

		/// <summary>
		/// Set by InvalidateCellValueness; cleared only when ValidateKiteFlightRoutine completes a
		/// full revalidation pass.
		/// </summary>
		private bool IsCellValuenessDirty { get; set; } = false;

		private void SelectCellKiteTarget(KiteFlyData kiteFlyData, Vector2 effectTargetPosition)
		{
			// An invalid target is not registered, so it has no target effect either.
			if (!IsValidCell(kiteFlyData.Target)) {
				return;
			}
			// flyingKites keeps a collection of kites per target cell, so several kites can aim at
			// one cell.
			flyingKites.AppendValueCollectionOrCreate(kiteFlyData.Target, kiteFlyData);
			var effect = CreateEffect("KiteTarget", BoardLayer.KiteTarget);
			// The id is derived only from the target coordinates, which lets
			// UnselectCellKiteTarget find the effect again without storing it.
			effect.Id = BuildKiteTargetEffectId(kiteFlyData.Target);
			effect.Position = effectTargetPosition;
			effect["Back"].Layer = BoardLayerResolver.Resolve(BoardLayer.CellDeathHighlights);
			effect.RunAnimation("Show");
		}

		/// <summary>
		/// Called when the flight animation stops. The kite is unregistered first, so the target
		/// cell no longer counts as claimed by this kite.
		/// </summary>
		private void OnKiteHit(KiteFlyData kiteFlyData)
		{
			var target = kiteFlyData.Target;
			var cell = GetCell(target);
			UnselectCellKiteTarget(kiteFlyData);
			// Under any of these cell states the kite does not spread butter, even when it carries
			// butter.
			var isDisable = cell.IsObstacle || cell.IsMatchAround || cell.IsHoodedQuadSlices || cell.IsColorQuadSlices
				|| cell.IsTrashPack || cell.IsHardBrick || cell.IsGalantine || cell.IsGalantineEgg || cell.IsPlague
				|| cell.IsCrawlerArea || cell.Content.IsPad() || cell.Content.IsPadPack() || cell.Content.IsTrash()
				|| cell.Content.IsTrashInnateLevelOne() || cell.Content.IsTrashInnateLevelTwo() || cell.Content.IsHardTrash() || cell.Content.IsMovingHardTrash()
				|| cell.Content.IsCoverFold() || cell.Content.IsBubblePack() || cell.Content.IsHardQuadSlices()
				|| (cell.GetChainHitPoints() >= 1 && cell.Extras.Contains<GravityCapExtra>())
				|| cell.GetGravityCapHitPoints() > 1 || cell.Content.IsColorBrick() || cell.Content.IsInfinityMarbleDamager()
				|| cell.Content.IsSurpriseBox() || cell.Content.IsMarbleDamager()
				|| IsLockedFromFallingByDyingMechanics(cell.Coordinate);
			var butter = !isDisable && kiteFlyData.WithButter;
			// Only a kite without a bonus breaks the cell directly; bonus kites damage it through
			// the blast fired below.
			if (!kiteFlyData.WithBonus.IsBonus()) {
				cell.AutoBreak(0.01f, kiteFlyData.HitReason, BreakType.Kite, butter);
			}
			// A plain kite whose target still holds an item after the break stops here, without
			// firing the board animation.
			if (cell.Item != null && !kiteFlyData.WithBonus.IsBonus()) {
				switch (kiteFlyData.WithBonus) {
				case (ItemKind.HorizontalBomb or ItemKind.VerticalBomb):
					ExplodedLineBombs++;
					break;
				case ItemKind.AreaBomb:
					ExplodedAreaBombs++;
					break;
				}
				return;
			}
			var bonusKind = kiteFlyData.WithBonus;
			// With RotateSequentialLine on, a line kite that lands on a line bonus of the same
			// kind fires the other orientation. For example, a HorizontalBomb kite hitting a
			// HorizontalBomb fires a vertical line.
			if (Match3GlobalEnvironment.Instance.BonusConfig.LineSettings.RotateSequentialLine 
				&& cell.Item != null && cell.Item.kind == kiteFlyData.WithBonus && kiteFlyData.WithBonus.IsLineBonus()) {
				bonusKind = kiteFlyData.WithBonus == ItemKind.HorizontalBomb ? ItemKind.VerticalBomb : ItemKind.HorizontalBomb;
			}
			if (bonusKind.IsLineBonus()) {
				// The score is reset before the blast so that this blast's score builds up fresh.
				// It is committed at the target once the fall physics of the effect complete.
				kiteFlyData.HitReason.AccumulatedScore = 0;
				Widget bonusEffect;
				if (bonusKind == ItemKind.HorizontalBomb) {
					FireLineBonus(target, IntVector2.Right, butter, kiteFlyData.HitReason);
					bonusEffect = CreateEffect("LineHoriz", BoardLayer.DyingBonusWidgets);
				} else {
					FireLineBonus(target, IntVector2.Down, butter, kiteFlyData.HitReason);
					bonusEffect = CreateEffect("LineVert", BoardLayer.DyingBonusWidgets);
				}
				bonusEffect.Position = CellCenter(target);
				bonusEffect.RunAnimation("HideFast");
				FixLineBonusFrontPlane(bonusEffect);
				SetupLineBonusFallPhysics(bonusEffect, () => CommitAccumulatedScore(target, kiteFlyData.HitReason));
			} else if (bonusKind == ItemKind.AreaBomb) {
				kiteFlyData.HitReason.AccumulatedScore = 0;
				ExplodeAreaBomb(target, null, butter, kiteFlyData.HitReason, ItemKind.Kite);
				var kiteExplosion = CreateEffect("BonusBomb", BoardLayer.DyingBonusWidgets);
				kiteExplosion.Position = CellCenter(target);
				kiteExplosion.RunAnimationAndDie("KiteDrop");
			}
			// Reached by bonus kites and by plain kites whose target cell is left empty.
			FireBoardAnimation("Kite");
		}

		private void UnselectCellKiteTarget(KiteFlyData kiteFlyData)
		{
			if (!IsValidCell(kiteFlyData.Target)) {
				return;
			}
			// Empty per-cell collections are dropped, so a cell with no kites left has no key in
			// flyingKites.
			flyingKites.TryRemoveFromValueCollection(kiteFlyData.Target, kiteFlyData, keepEmptyValue: false);
			if (TryFindEffect(BuildKiteTargetEffectId(kiteFlyData.Target), out var effect)) {
				effect.RunAnimationAndDie("Hide");
			}
		}

		/// <summary>
		/// Reuses the kite widget from the source cell when that cell holds a kite; otherwise it
		/// clones the template. A null takeoffSettings falls back to the single-kite takeoff from
		/// config.
		/// </summary>
		private void BuildKiteFlightAnimationUniversal(
			IntVector2 source,
			IntVector2 target,
			ItemKind withBonus,
			bool withButter,
			bool isSpecialKite,
			DamageReason hitReason,
			DamageReason implicitParentReason,
			KiteBonusSettings.TakeoffSettings takeoffSettings)
		{
			var sourceCell = GetCellSafe(source);
			takeoffSettings = takeoffSettings ?? Match3GlobalEnvironment.Instance.BonusConfig.KiteSettings.SingleKiteTakeoff;
			Widget kiteProjectile = null;
			if (sourceCell?.Item?.kind == ItemKind.Kite) {
				kiteProjectile = RemoveBonusWidget(sourceCell.Item);
			}
			if (kiteProjectile == null) {
				kiteProjectile = BoardAnimsFrame[Board.GetBonusWidgetId(ItemKind.Kite)].Clone<Widget>();
			}
			// Sets Number on descendant AudioSourceWithPitch nodes: 1 for a line-bonus kite, 0
			// otherwise.
			new LimeReferenceHelper<INumberAcceptor>(new OnceCitronLifeCycleProvider(kiteProjectile), string.Empty, ReferenceTargetPathTypeEnum.Descendants, false, true, "AudioSourceWithPitch", s => s.Number = withBonus.IsLineBonus() ? 1 : 0, null, null);
			var animName = "Takeoff";
			string stopAni = "Hide";
			if (withBonus == ItemKind.AreaBomb) {
				animName = "TakeOff_Bomb";
				stopAni = "Hide_Bomb";
			} else if (withBonus.IsLineBonus()) {
				var nodeName = withBonus == ItemKind.HorizontalBomb ? "Horizontal" : "Vertical";
				kiteProjectile.TryFindNode("KiteBonus")?.TryRunAnimation(nodeName, "LineOrientations");
				animName = "TakeOff_Line";
				stopAni = "Hide_Line";
			}
			else if (DamageReason.IsFromBonusSwipe(implicitParentReason)) {
				animName = "TakeOff_Swipe";
			}
			// Falls back to the generic marker names when the projectile's animation lacks the
			// bonus-specific markers.
			if (!kiteProjectile.DefaultAnimation.Markers.TryFind(animName, out _)) {
				animName = "Takeoff";
			}
			if (!kiteProjectile.DefaultAnimation.Markers.TryFind(stopAni, out _)) {
				stopAni = "Hide";
			}
			kiteProjectile.RunAnimation(animName);
			var curvePosition = CellCenter(source);
			var anim = BoardAnimsFrame.FindNode("KiteFlight").Clone<Widget>();
			anim.AddToNode(overlays);
			anim.Layer = Match3GlobalEnvironment.Instance.FlyingKiteLayer;
			anim.Position = curvePosition;
			anim.AnimationSpeed = takeoffSettings.AnimationSpeed;
			var kiteNode = anim["KiteContainer"];
			// The container is emptied before the projectile is moved into it, so the cloned
			// flight holds exactly one kite.
			kiteNode.Nodes.Clear();
			kiteProjectile.Unlink();
			kiteProjectile.AddToNode(kiteNode);
			kiteProjectile.CenterOnParent();

			var kiteFlyData = new KiteFlyData(source, anim, withBonus, withButter, hitReason, takeoffSettings) { CanRetarget = !isSpecialKite };
			var drawingArea = GetDrawingArea();
			// Converts the drawing area from cells to pixels at 85 per cell. For example, cells
			// (0,0)-(9,9) become (0,0)-(765,765).
			var drawingRect = new Rectangle(drawingArea.A.ToVector2() * 85, drawingArea.B.ToVector2() * 85);
			// Depending on the fly data, the spline ends either at the mechanic centre or at the
			// cell centre of the target.
			var secondVertexPosition = kiteFlyData.FlyToMechanicCenter
				? MechanicCenter(target)
				: CellCenter(target);
			kiteFlyData.RebuildSpline(frame, drawingRect, target, curvePosition, secondVertexPosition);
			SelectCellKiteTarget(kiteFlyData, secondVertexPosition);

			var animMarkers = anim.DefaultAnimation.Markers;
			var foundMainStartMarker = animMarkers["Start1"];
			var foundStartMarker = animMarkers[$"Start{takeoffSettings.StartNumber}"];
			// A start marker after Start1 means the flight begins partway through. The widget
			// waits on the DyingBonusWidgets layer until the Start1 marker restores its saved
			// layer.
			if (takeoffSettings.StartNumber > 1) {
				anim.Unlink();
				var savedLayer = anim.Layer;
				anim.Layer = BoardLayerResolver.Resolve(BoardLayer.DyingBonusWidgets);
				widgets.AddNode(anim);
				foundMainStartMarker.CustomAction += () => {
					anim.Unlink();
					anim.Layer = savedLayer;
					widgets.AddNode(anim);
				};
				// The source cell stays locked for TakeOffTime plus the gap between the two
				// markers. For example, with Start1 at 0.5 and the chosen marker at 0.2, the lock
				// lasts TakeOffTime + 0.3.
				sourceCell?.LockFromFalling(
					Match3GlobalEnvironment.Instance.BonusConfig.KiteSettings.TakeOffTime
					+ (float)(foundMainStartMarker.Time - foundStartMarker.Time));
			}
			anim.RunAnimation(foundStartMarker.Id).SubscribeStopped(() => {
				OnKiteHit(kiteFlyData);
			});
		}

		/// <summary>
		/// Endless coroutine with one iteration per frame. The timer counts down by the frame delta
		/// whether or not the flag is dirty.
		/// </summary>
		private IEnumerator<object> ValidateKiteFlightRoutine()
		{
			var allFlyData = new List<KiteFlyData>();
			var priorityFlyData = new List<KiteFlyData>();
			var valuenessExpiresIn = 0f;
			while (true) {
				yield return null;
				if (valuenessExpiresIn > 0) {
					valuenessExpiresIn = Mathf.Max(0, valuenessExpiresIn - Task.Current.Delta);
				}
				if (!IsCellValuenessDirty) {
					continue;
				}
				allFlyData.Clear();
				priorityFlyData.Clear();
				foreach (var (_, flyDatas) in flyingKites) {
					foreach (var flyData in flyDatas) {
						// Only retargetable kites are collected; almost-landed ones also go to the
						// priority list.
						if (flyData.CanRetarget) {
							if (flyData.IsAlmostLanded) {
								priorityFlyData.Add(flyData);
							}
							allFlyData.Add(flyData);
						}
					}
				}
				// Before the timer expires, only almost-landed kites are rechecked, once per frame
				// while the flag stays dirty. After it expires, every retargetable kite is
				// rechecked.
				var isFullRevalidation = valuenessExpiresIn <= 0; // Is it time for full revalidation ?
				var flyDatasForUpdate = isFullRevalidation ? allFlyData : priorityFlyData;
				// With nothing to update, the flag stays set, and the next frame tries again.
				if (flyDatasForUpdate.Count == 0) {
					continue;
				}
				var drawingArea = GetDrawingArea();
				var drawingRect = new Rectangle(drawingArea.A.ToVector2() * 85, drawingArea.B.ToVector2() * 85);
				foreach (var flyData in flyDatasForUpdate) {
					// The kite is taken out of flyingKites around the lookup and then put back
					// under its current target. If no new target is accepted, its registration is
					// unchanged.
					flyingKites.TryRemoveFromValueCollection(flyData.Target, flyData, keepEmptyValue: false);
					var isSuccessful = TryPopNextKiteTarget(flyData.Source, flyData.WithBonus, flyData.WithButter,
						out var busyCells, out var target, out var isSpecialKite);
					flyingKites.AppendValueCollectionOrCreate(flyData.Target, flyData);
					// The kite keeps its current target when the lookup fails or when that current
					// target is among the returned busy cells.
					if (!isSuccessful || busyCells.Contains(flyData.Target)) {
						continue;
					}
					var secondVertexPosition = flyData.FlyToMechanicCenter
						? MechanicCenter(target)
						: CellCenter(target);
					UnselectCellKiteTarget(flyData);
					// Unlike at launch, the spline rebuild passes Vector2.Zero as its start
					// position.
					flyData.RebuildSpline(frame, drawingRect, target, Vector2.Zero, secondVertexPosition);
					SelectCellKiteTarget(flyData, secondVertexPosition);
					flyData.CanRetarget = !isSpecialKite;
				}
				// The flag is cleared and the timer restarted only after a full pass. Cells
				// invalidated in between wait for priority checks or the next full pass.
				if (isFullRevalidation) {
					IsCellValuenessDirty = false;
					valuenessExpiresIn = Match3GlobalEnvironment.Instance.Config.ValuenessExpirationTime;
				}
			}
		}

		private void InvalidateCellValueness()
		{
			IsCellValuenessDirty = true;
		}

		/// <summary>
		/// The same cell always gives the same id.
		/// </summary>
		private static string BuildKiteTargetEffectId(IntVector2 target)
		{
			return $"KiteTargetAt_{target.X}_{target.Y}";
		}

		/// <summary>
		/// The max corner from CalcBoardMaxMins is inclusive, hence the +1. For example, min (1,2)
		/// and max (6,8) give (1,2)-(7,9). When the bounds cannot be computed, the drawing area is
		/// used instead.
		/// </summary>
		private IntRectangle GetActiveRegion() =>
			CalcBoardMaxMins(out var min, out var max)
				? new IntRectangle(min, max + IntVector2.One)
				: GetDrawingArea();

		private static readonly int[] textShaderGradientIdxs = new int[] { 6, 0, 2 };

		/// <summary>
		/// Lazy filter that keeps only moves whose priority equals the given value exactly.
		/// </summary>
		private static IEnumerable<FoundMove> MovesByPriority(IEnumerable<FoundMove> foundMoves, int priority)
		{
			return foundMoves.Where(move => move.Priority == priority);
		}

		private void RemoveEnergeticHighlight(IntVector2 v)
		{
			energeticHighlights.Remove(v);
		}

		/// <summary>
		/// Returns Y for vertical directions and X for all others.
		/// </summary>
		internal static int GetPrimaryDimentionValue(IntVector2 position, Direction primaryDirection)
		{
			return DirectionHelpers.IsVertical(primaryDirection) ? position.Y : position.X;
		}
	}
}
