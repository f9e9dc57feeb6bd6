/*
 * Defines three trash chip kinds that differ only in their extra data type and kind Id; all sit on
 * the Trash board layer and share the same hit handling. A hit starts the level-change animation
 * and immediately advances the visual by a small step. It then steps the level down one at a time,
 * reporting the parts keyed by HitCount - level and hiding the shadow when level zero is reached
 * with a part in flight. Each constructor registers one cell content per cell, sharing one cloned
 * hit strategy unless the type damages each cell separately.
 */
using System.Collections.Generic;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class Trash : Chip
		{
			public static readonly object Id = new object();

			public override object KindId => Id;

			protected override BoardLayer ChipLayer => BoardLayer.Trash;

			public Trash(Node container, IMechanicType type, TrashExtra extra) : base(container, extra.Level, type)
			{
				// Null here makes every cell clone its own strategy; otherwise all cells share
				// this one.
				var strategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var y = 0; y < Size.Height; y++) {
					for (var x = 0; x < Size.Width; x++) {
						var cellStrategy = strategy ?? type.HitStrategy.Clone();
						RegisterPart(new CellContent(cellStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			protected override void HitParts(CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);
				// Advances the visual by 0.01 right after the level-change animation is started,
				// before any parts are reported.
				HackForForceAdvanceVisual();

				// For example, with start 3 and destination 1, Level is set to 2 then 1; with
				// HitCount 3 the part keys are 1 then 2.
				for (var level = startLevel - 1; level >= destinationLevel; level--) {
					Level = level;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - level, out var partsToHit)) {
						hitData.Parts.AddRange(partsToHit);
					}
					RaisePartHit(hitData);

					// The shadow is hidden only at the last level, and only when a reported part
					// was thrown into flight.
					if (level == 0 && hitData.IsPartThrownIntoFly) {
						HideShadow();
					}
				}

				// The hit is consumed once, after all levels are processed.
				hit.Consume();
				
				void HackForForceAdvanceVisual()
				{
					// force advance trash animations
					var wasVisible = outerContainer.ParentWidget.Visible;
					// Makes the parent visible only for this update and restores its previous
					// visibility right after, so other code sees its visibility unchanged.
					outerContainer.ParentWidget.Visible = true;
					Visual.Update(0.01f);
					outerContainer.ParentWidget.Visible = wasVisible;
				}
			}

			private class CellContent : GenericCellContent<TrashExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}
		}

		/// <summary>
		/// Same behaviour as Trash, with its own Id and TrashInnateLevelOneExtra.
		/// </summary>
		private class TrashInnateLevelOne : Chip
		{
			public static readonly object Id = new object();

			public override object KindId => Id;

			protected override BoardLayer ChipLayer => BoardLayer.Trash;

			public TrashInnateLevelOne(Node container, IMechanicType type, TrashInnateLevelOneExtra extra) : base(container, extra.Level, type)
			{
				var strategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var y = 0; y < Size.Height; y++) {
					for (var x = 0; x < Size.Width; x++) {
						var cellStrategy = strategy ?? type.HitStrategy.Clone();
						RegisterPart(new CellContent(cellStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			protected override void HitParts(CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);
				// Same forced advance as in Trash: the parent is made visible just for a 0.01
				// update.
				HackForForceAdvanceVisual();

				for (var level = startLevel - 1; level >= destinationLevel; level--) {
					Level = level;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - level, out var partsToHit)) {
						hitData.Parts.AddRange(partsToHit);
					}
					RaisePartHit(hitData);

					if (level == 0 && hitData.IsPartThrownIntoFly) {
						HideShadow();
					}
				}

				hit.Consume();

				void HackForForceAdvanceVisual()
				{
					// force advance trash animations
					var wasVisible = outerContainer.ParentWidget.Visible;
					outerContainer.ParentWidget.Visible = true;
					Visual.Update(0.01f);
					outerContainer.ParentWidget.Visible = wasVisible;
				}
			}

			private class CellContent : GenericCellContent<TrashInnateLevelOneExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{
				}
			}
		}
		
		/// <summary>
		/// Same behaviour as Trash, with its own Id and TrashInnateLevelTwoExtra.
		/// </summary>
		private class TrashInnateLevelTwo : Chip
		{
			public static readonly object Id = new object();

			public override object KindId => Id;

			protected override BoardLayer ChipLayer => BoardLayer.Trash;

			public TrashInnateLevelTwo(Node container, IMechanicType type, TrashInnateLevelTwoExtra extra) : base(container, extra.Level, type)
			{
				var strategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var y = 0; y < Size.Height; y++) {
					for (var x = 0; x < Size.Width; x++) {
						var cellStrategy = strategy ?? type.HitStrategy.Clone();
						RegisterPart(new CellContent(cellStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			protected override void HitParts(CellContentHit hit, int startLevel, int destinationLevel, out Animation animation)
			{
				TryRunVisualState(startLevel, destinationLevel, out animation);
				// Same forced advance as in Trash: the parent is made visible just for a 0.01
				// update.
				HackForForceAdvanceVisual();

				for (var level = startLevel - 1; level >= destinationLevel; level--) {
					Level = level;
					var hitData = new MechanicHitData();
					if (partsByLevel.TryGetValue(HitCount - level, out var partsToHit)) {
						hitData.Parts.AddRange(partsToHit);
					}
					RaisePartHit(hitData);

					if (level == 0 && hitData.IsPartThrownIntoFly) {
						HideShadow();
					}
				}

				hit.Consume();

				void HackForForceAdvanceVisual()
				{
					// force advance trash animations
					var wasVisible = outerContainer.ParentWidget.Visible;
					outerContainer.ParentWidget.Visible = true;
					Visual.Update(0.01f);
					outerContainer.ParentWidget.Visible = wasVisible;
				}
			}

			private class CellContent : GenericCellContent<TrashInnateLevelTwoExtra>
			{
				public CellContent(IHitStrategy hitStrategy, bool isSolid) : base(Id, hitStrategy, isSolid)
				{
				}
			}
		}
	}
}
