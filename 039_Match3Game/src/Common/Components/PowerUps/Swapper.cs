/*
 * Power-up that exchanges the items of two board cells. SelectCell remembers and highlights the
 * first accepted cell; a second cell with a different item kind or a differing chip makes the
 * power-up ready. PowerUpRoutine, run through the base StartPowerUp, takes the remembered cell and
 * the first passed cell and locks both. It flies clones of their visuals toward each other as
 * projectile effects and waits for both animations to finish. It then restores the items, swaps
 * their content and releases the cells. Deactivate drops the selection and its highlight.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.FlyableEntity;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common.Components.PowerUps.Settings;
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Components.PowerUps
{
	public class Swapper : PowerUp
	{
		private readonly SwapperSettings uniqueSettings;

		/// <summary>
		/// The first chosen cell; it is kept between SelectCell calls and taken by PowerUpRoutine
		/// as the swap source.
		/// </summary>
		private Cell savedCell;
		private Widget selectionEffect;

		public Swapper(SwapperSettings settings, IPowerUpProvider provider) : base(settings, provider)
		{
			uniqueSettings = settings;
		}

		/// <summary>
		/// A cell qualifies only when it has an item, is not blocked or squeezed, is idle, and does
		/// not hold moving hard trash.
		/// </summary>
		public override bool IsAvailableToInteractWith(Cell cell)
		{
			return cell?.Item != null
				   && cell.blocked == 0
				   && !cell.isSqueezed
				   && cell.state == CellState.Idle
				   && !MechanicFactory.IsMovingHardTrash(cell.Content);
		}

		/// <summary>
		/// A null cell is ignored. Picking the saved cell again cancels the selection. A second
		/// cell is accepted when it differs in item kind or in chip kind or level. Otherwise the
		/// selection is reset, and that also happens when either chip lookup fails. On success
		/// savedCell stays set for the routine.
		/// </summary>
		public override void SelectCell(Cell cell)
		{
			if (cell == null)
			{
				return;
			}

			if (savedCell == null)
			{
				savedCell = cell;
				ActivateHighlight();
			}
			else if (savedCell != cell)
			{
				if (savedCell.Item.kind != cell.Item.kind)
				{
					IsReadyToInteract = true;
				}
				else
				if (Provider.TryGetChip(savedCell.Coordinate, out var chip1) &&
					Provider.TryGetChip(cell.Coordinate, out var chip2) &&
					(!Equals(chip1.KindId, chip2.KindId) || chip1.Level != chip2.Level))
				{
					IsReadyToInteract = true;
				}
				else
				{
					savedCell = null;
					DeactivateHighlight();
				}
			}
			else
			{
				savedCell = null;
				DeactivateHighlight();
			}
		}

		public override void Deactivate()
		{
			base.Deactivate();
			savedCell = null;
			DeactivateHighlight();
		}

		protected override IEnumerator<object> PowerUpRoutine(Cell[] cells)
		{
			// The selection and its highlight are cleared before the null checks, so even a run
			// that exits early leaves no highlight behind.
			var firstCell = savedCell;
			var secondCell = cells.Length > 0 ? cells[0] : null;
			savedCell = null;
			DeactivateHighlight();

			Item firstItem = firstCell?.Item;
			Item secondItem = secondCell?.Item;
			if (firstItem == null || secondItem == null)
			{
				yield break;
			}

			// While the clones fly, both cells are locked and empty, and their collectible items
			// are stashed; the last steps below undo this.
			Provider.StashCollectibleItem(firstItem);
			Provider.StashCollectibleItem(secondItem);
			firstCell.state = CellState.LockedByPowerUp;
			secondCell.state = CellState.LockedByPowerUp;

			firstCell.Item = null;
			secondCell.Item = null;

			var originalFirstItemVisual = Provider.GetItemVisual(firstItem);
			// The clones fly while the originals are hidden; the originals are shown again after
			// the swap, and the clones are disposed.
			var firstItemVisual = originalFirstItemVisual.Clone<Widget>();
			originalFirstItemVisual.Visible = false;

			var firstProjectileAnimation = CreateProjectile(firstItemVisual, firstCell.Position, secondCell.Position, out var firstProjectileEffect);

			var originalSecondItemVisual = Provider.GetItemVisual(secondItem);
			var secondItemVisual = originalSecondItemVisual.Clone<Widget>();
			originalSecondItemVisual.Visible = false;

			var secondProjectileAnimation = CreateProjectile(secondItemVisual, secondCell.Position, firstCell.Position, out var secondProjectileEffect);

			if (!string.IsNullOrEmpty(uniqueSettings.BoardEffectId))
			{
				Provider.FireBoardEffect(uniqueSettings.BoardEffectId);
			}

			// Polls once per yield until both animations stop; a null animation, from a missing
			// effect, container or animation, counts as finished.
			while (firstProjectileAnimation?.IsRunning == true || secondProjectileAnimation?.IsRunning == true)
			{
				yield return null;
			}

			// Items go back to their own cells before SwapContent is called on the pair.
			firstCell.Item = firstItem;
			secondCell.Item = secondItem;
			Provider.SwapContent(firstCell, secondCell);

			originalFirstItemVisual.Visible = true;
			originalSecondItemVisual.Visible = true;

			firstItemVisual.UnlinkAndDispose();
			secondItemVisual.UnlinkAndDispose();
			firstProjectileEffect?.UnlinkAndDispose();
			secondProjectileEffect?.UnlinkAndDispose();

			firstCell.state = CellState.Idle;
			secondCell.state = CellState.Idle;
			Provider.DropStashCollectibleItem(firstItem);
			Provider.DropStashCollectibleItem(secondItem);
		}

		/// <summary>
		/// Returns null, with effect also disposed, when the container is missing; returns null
		/// when the effect itself is missing. A missing animation or start marker is only logged,
		/// and the animation lookup result is returned.
		/// </summary>
		private Animation CreateProjectile(Widget itemVisual, IntVector2 startCellPosition, IntVector2 endCellPosition,
			out Widget effect)
		{
			if (!Provider.TryGetBoardEffectById(uniqueSettings.ProjectileEffectId, out effect))
			{
				Log.Instance.Error($"Effect with id {uniqueSettings.ProjectileEffectId} is missed");
				return null;
			}

			effect.Layer = BoardLayerResolver.Resolve(BoardLayer.LineBonusProjectiles);
			// Places the effect at its parent's pivot point: for example, a parent of size 800x600
			// with pivot (0.5, 0.5) puts it at (400, 300).
			effect.Position = effect.ParentWidget.Size * effect.ParentWidget.Pivot;

			var firstTarget = new BoardFlyableEntityTarget(Provider.GetContextSeeker(), startCellPosition);
			var secondTarget = new BoardFlyableEntityTarget(Provider.GetContextSeeker(), endCellPosition);

			if (effect.TryFind(uniqueSettings.ContainerId, out Widget container))
			{
				// The acceptor found at PathId is given a path that runs from the start cell to
				// the end cell.
				new LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>(new OnceCitronLifeCycleProvider(effect),
					uniqueSettings.PathId,
					ReferenceTargetPathTypeEnum.Relative, false, true, string.Empty,
					acceptor =>
					{
						acceptor.Value = new FlyableEntityPath(firstTarget, secondTarget);
					});
				if (itemVisual != null)
				{
					itemVisual.Unlink();
					itemVisual.AddToNode(container);
					// The clone is centred in the container, then moved down or up by the
					// configured marble Y offset.
					itemVisual.CenterOnParent();
					var position = itemVisual.Position;
					position.Y += Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;
					itemVisual.Position = position;
				}
			}
			else
			{
				Log.Instance.Error($"Marker with id {uniqueSettings.ProjectileAnimationModeId} is missed");
				effect.UnlinkAndDispose();
				return null;
			}

			if (effect.Animations.TryFind(uniqueSettings.ProjectileAnimationModeId, out var animation))
			{
				if (!animation.TryRun(uniqueSettings.ProjectileStartMarkerId))
				{
					Log.Instance.Error($"Marker with id {uniqueSettings.ProjectileAnimationModeId} is missed");
				}
			}
			else
			{
				Log.Instance.Error($"Animation with id {uniqueSettings.ProjectileAnimationModeId} is missed");
			}

			return animation;
		}

		private void ActivateHighlight()
		{
			if (!Provider.TryGetBoardEffectById(uniqueSettings.HighlightEffectId, out Widget effect))
			{
				Log.Instance.Error($"Effect with id {uniqueSettings.HighlightEffectId} is missed");
				return;
			}

			// The effect is stored before the cell check, so for an invalid cell it is kept
			// without being positioned or animated, and DeactivateHighlight still disposes it.
			selectionEffect = effect;
			if (!Provider.IsValidCell(savedCell.Position))
			{
				return;
			}
			selectionEffect.Layer = BoardLayerResolver.Resolve(BoardLayer.CellMouseHighlight);

			selectionEffect.Position = Provider.CellCenter(savedCell.Position);

			selectionEffect.RunAnimation(uniqueSettings.HighlightStartMarkerId);
		}

		private void DeactivateHighlight()
		{
			// Runs the stop marker, then disposes the effect once the default animation has surely
			// stopped. The field is cleared at once, so a highlight started meanwhile is kept.
			var effect = selectionEffect;
			selectionEffect = null;
			effect?.RunAnimation(uniqueSettings.HighlightStopMarkerId);
			effect?.DefaultAnimation.ScheduleAssuredStopped(() =>
			{
				effect.UnlinkAndDispose();
			}, true);
		}
	}
}
