/*
 * Provides the shared base for board mechanics made of level layers and per-cell content parts,
 * plus an entry type that holds a nested mechanic at a cell offset. The constructor copies the
 * type's settings and clamps the starting level. When the type supplies a visual, it attaches it
 * and groups its parts by hit number. Single-part mechanics can act as wrappers: TryWrapAround
 * nests other mechanics, Render draws this one and then each nested one at its offset, Unwrap
 * hands them back, and damage counts add up across the nesting.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using JetBrains.Annotations;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class NestedMechanicEntry : Disposable
		{
			public IntVector2 Offset { get; }

			[CanBeNull]
			public IMechanic Mechanic { get; }

			public NestedMechanicEntry(IntVector2 offset, [CanBeNull] IMechanic compositeMechanic)
			{
				Offset = offset;
				Mechanic = compositeMechanic;
			}

			/// <summary>
			/// Lets an entry be split as var (offset, mechanic) = entry.
			/// </summary>
			public void Deconstruct(out IntVector2 offset, out IMechanic compositeMechanic)
			{
				offset = Offset;
				compositeMechanic = Mechanic;
			}

			protected override void PerformDispose()
			{
				Mechanic.Dispose();
			}
		}

		private abstract partial class LayeredMechanic : Disposable, IMechanic, IMechanicTarget
		{
			private const string PartPrefix = "Part";
			private const string ShadowId = "MainShadow";

			private readonly List<NestedMechanicEntry> nested;
			private readonly Dictionary<IntVector2, ICellContent> contentParts;
			private readonly Dictionary<int, int> valueness;
			private readonly Dictionary<int, int> goalValueness;
			private readonly int damageCapacity;

			protected readonly bool isFixedByType;
			protected readonly bool isWrapperByType;
			protected readonly bool isSolidByType;
			protected readonly bool isEachCellDamageByType;
			protected readonly Dictionary<int, List<MechanicPart>> partsByLevel;
			protected readonly bool freezeContentAnimationByType;
			protected readonly bool freezeContentMovementByType;

			private Vector2? partsCenter;

			public abstract object KindId { get; }

			public abstract BoardLayer BoardLayer { get; }

			protected abstract void HitParts(CellMechanic.CellContentHit hit, int startLevel, int destinationLevel, out Animation animation);

			public virtual int InteractionLayer { get; }

			/// <summary>
			/// A mechanic with more than one part counts as fixed and solid whatever the type says.
			/// Only a single-part mechanic can be a wrapper, and a single-part mechanic always
			/// takes damage per cell.
			/// </summary>
			public virtual bool IsFixed => isFixedByType || Parts.Count > 1;

			public virtual bool IsWrapper => isWrapperByType && Parts.Count == 1;

			public bool IsSolid => isSolidByType || Parts.Count > 1;

			/// <summary>When Level == 0, there should be no visible changes. It must not be less than 0. Part of save/load</summary>
			public virtual int Level { get; protected set; }

			public int HitCount { get; }

			public int TargetsLeft => GetTargetsLeft();

			public IReadOnlyDictionary<IntVector2, ICellContent> Parts => contentParts;

			public Size Size { get; }

			public virtual bool FreezeContentAnimation => IsFreezeContentAnimation();

			public virtual bool FreezeContentMovement => IsFreezeContentMovement();

			public GoalType? OwnGoalType { get; }

			protected Widget Visual { get; }

			protected Vector2 PositionOffset { get; }

			protected Vector2 AdditionalScale { get; }

			protected virtual Vector2 NestedScaleFactor => Vector2.One;

			protected MechanicBreakData BreakData { get; }

			protected bool IsEachCellDamage => isEachCellDamageByType || Parts.Count == 1;

			protected LayeredMechanic(Node container, IMechanicType type, int level)
			{
				if (type == null)
				{
					throw new ArgumentNullException(nameof(type));
				}

				nested = new List<NestedMechanicEntry>(0);
				contentParts = new Dictionary<IntVector2, ICellContent>(1);
				valueness = ExtractValueness(type.Valueness);
				goalValueness = ExtractValueness(type.GoalValueness);
				HitCount = type.HitCount;
				// Keeps the starting level within 1..HitCount; for example, level 0 with HitCount
				// 3 becomes 1.
				Level = Mathf.Clamp(level, 1, type.HitCount);
				Size = type.Size;
				OwnGoalType = type.OwnGoalType?.Type;
				BreakData = new MechanicBreakData(type.RemoveDelay);
				InteractionLayer = type.InteractionLayer;
				PositionOffset = type.PositionOffset;
				AdditionalScale = type.AdditionalScale;
				// With size limiting on, a 2x2 mechanic with HitCount 5 can absorb at most 4
				// damage.
				damageCapacity = type.LimitsDamageCapacityBySize ? Mathf.Min(type.HitCount, type.Size.Width * type.Size.Height) : type.HitCount;
				isFixedByType = type.IsFixed;
				isWrapperByType = type.IsWrapper;
				isSolidByType = type.IsSolid;
				isEachCellDamageByType = type.IsEachCellDamage;
				freezeContentAnimationByType = type.FreezeContentAnimation;
				freezeContentMovementByType = type.FreezeContentMovement;
				// Without a visual, both Visual and partsByLevel stay null.
				if (type.TryGetVisualAndParts(out var visual, out var parts))
				{
					Visual = visual;
					container?.AddNode(Visual);
					TryRunVisualState(Level);

					partsByLevel = new Dictionary<int, List<MechanicPart>>();
					foreach (var part in parts)
					{
						// Parts are grouped by the hit number that removes them, and subclasses
						// look up a layer as HitCount minus the level being reached.
						partsByLevel.AppendValueCollectionOrCreate(part.HitNumber, new MechanicPart(part));
					}
				}
			}

			public IEnumerable<GoalType> GetGoalParts()
			{
				foreach (var entry in partsByLevel)
				{
					var (_, parts) = entry;
					foreach (var part in parts)
					{
						if (part.GoalType.HasValue)
						{
							yield return part.GoalType.Value;
						}
					}
				}
			}

			public void Render(ILayeredRenderer renderer, IntVector2 coordinate, Vector2 cellPosition, Vector2 cellOffset,
				Vector2 size, Color4 color, Vector2 scaleFactor, Vector2 renderOffset, byte? stencilValue)
			{
				ThrowIfDisposed();
				PrepareForRender(renderer, cellPosition, cellOffset, size, scaleFactor, color);
				// When there is no renderer, the null-conditional skips building the render job,
				// but nested mechanics are still visited.
				renderer?.EnqueueRenderJob(GetRenderJob(coordinate, renderOffset, stencilValue));
				foreach (var entry in nested)
				{
					var (offset, mechanic) = entry;
					// Nested mechanics render at their cell offset, and their scale is multiplied
					// by NestedScaleFactor at each nesting depth.
					mechanic.Render(renderer, coordinate + offset,
						cellPosition + offset.ToVector2(), cellOffset, size, color,
						scaleFactor * NestedScaleFactor,
						renderOffset, stencilValue);
				}
			}

			public bool TryWrapAround(IntVector2 offset, IMechanic mechanic)
			{
				if (!IsWrapper)
				{
					return false; // impossible to wrap
				}

				// The new mechanic must fully match this wrapper's single point and must not be
				// this instance.
				var nesting = CalcNesting(IntVector2.Zero, this, offset, mechanic, out var nestedMechanic);
				if (nesting != MechanicNesting.Full || this == nestedMechanic)
				{
					return false; // unable to add new mechanic at single point of this wrapper
				}

				var submergeList = new List<NestedMechanicEntry>(0);
				foreach (var entry in nested)
				{
					var (nestedOffset, wrapperMechanic) = entry;
					nesting = CalcNesting(nestedOffset, wrapperMechanic, offset, mechanic, out nestedMechanic);
					switch (nesting)
					{
						case MechanicNesting.Apart:
							continue; // not intersected
						case MechanicNesting.Full:
							break; // fully intersected
						default:
							return false; // unable to add new mechanic to already wrapper at intersected point
					}

					// If the check against this entry reports the new mechanic as the nested one,
					// the wrap is handed to that entry's mechanic, with the offset made relative
					// to it.
					if (nestedMechanic == mechanic)
					{
						// no matter what is unwrapping, we should go dipper no more
						return wrapperMechanic.TryWrapAround(offset - nestedOffset, mechanic);
					}

					submergeList.Add(entry); // collect intersected submerge wrappers
				}

				// The new mechanic must wrap every collected entry, with offsets made relative to
				// it. A single failure logs a warning and rejects the wrap.
				foreach (var entry in submergeList)
				{
					var (nestedOffset, wrapperMechanic) = entry;
					if (!mechanic.TryWrapAround(nestedOffset - offset, wrapperMechanic))
					{
						Log.Instance.Warning($"Can't wrap inner mechanic(s) of {this} by {mechanic}");
						return false;
					}
				}

				// all submerged mechanics are passed by new, so this instance can be wrapped
				nested.Add(new NestedMechanicEntry(offset, mechanic));
				// Collected entries now live inside the new mechanic, so they leave this list once
				// it is added. For example, if A sits at (0,0) and B fully covers it, B wraps A
				// and this wrapper holds only B.
				foreach (var entry in submergeList)
				{
					nested.Remove(entry);
				}

				return true;
			}

			public IReadOnlyCollection<(IntVector2 offset, IMechanic mechanic)> Unwrap()
			{
				int count = nested.Count;
				if (count == 0)
				{
					return Array.Empty<(IntVector2 offset, IMechanic mechanic)>();
				}

				var unwrappedNested = new (IntVector2, IMechanic)[count];
				for (var i = 0; i < count; i++)
				{
					var entry = nested[i];
					var (offset, mechanic) = entry;
					unwrappedNested[i] = (offset, mechanic);
				}

				// The list is cleared without disposing its entries, so the returned mechanics
				// belong to the caller.
				nested.Clear();
				return unwrappedNested;
			}

			public virtual int GetCurrentPossibleDamageCount()
			{
				// This mechanic contributes Level capped by damageCapacity, and every nested count
				// is added. For example, Level 3, capacity 2 and one nested mechanic reporting 1
				// give 3.
				var viewableDamageCount = Mathf.Min(Level, damageCapacity);
				foreach (var entry in nested)
				{
					viewableDamageCount += entry.Mechanic.GetCurrentPossibleDamageCount();
				}

				return viewableDamageCount;
			}
		}
	}
}
