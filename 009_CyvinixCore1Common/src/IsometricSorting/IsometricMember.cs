/*
 * Holds the per-frame geometry that one isometric render item needs for depth sorting, and keeps
 * its cached dependency links consistent. Prepare projects the item's widget into a footprint: iso
 * coordinates and extents, left and right edge heights, a screen bounding rectangle and a height
 * above the floor. It rebuilds these only when the inputs change. IsBehindOf compares two prepared
 * members pair by pair, and CompareTo gives a coarse order. The dirty flag and the shared
 * dependency dictionary track which cached relations must be recomputed. Prepare comes first;
 * BeginProvidingBehindOf may follow only while the member is dirty, and ProvideBehindOf only after
 * that.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.IsometricSorting
{
	public class IsometricMember : IComparable<IsometricMember>
	{
		private const float IsometricFactorX = 0.559017f;
		private const float IsometricFactorY = 1.118033f;
		private const float IsometricFactorW = 1.118033f;

		public readonly IIsometricChainable Chainable;

		/// <summary>
		/// The dictionary seen by the last Prepare. MarkAsDirty expects each member in
		/// inHostDependencyBehindOf to be a key here whose list contains this member. The lists
		/// themselves are filled outside this class.
		/// </summary>
		private IDictionary<IsometricMember, List<IsometricMember>> forHostDependency;

		private float orthX;

		private float orthYLeft;

		private float orthYRight;

		private float isoX;

		private float isoY;

		private float isoSizeX;

		private float isoSizeY;

		private Rectangle globalBoundingRect;

		private float heightAboveFloor;

		/// <summary>
		/// Set to 1 or 2 by IsBehindOf when it resolves an ordering that disagrees with the edge
		/// heights; only BeginProvidingBehindOf resets it to 0.
		/// </summary>
		internal byte UndefinedSortingType { get; private set; }

		/// <summary>
		/// Starts true, so the first Prepare leaves the member dirty whatever its version check
		/// says.
		/// </summary>
		internal bool IsDirty { get; private set; } = true;

		public bool Visited;

		private int forHostFrameVersion = -2;

		/// <summary>
		/// Members this one was filed against through ProvideBehindOf; it mirrors the host
		/// dictionary so that MarkAsDirty can undo those entries.
		/// </summary>
		private readonly List<IsometricMember> inHostDependencyBehindOf = new List<IsometricMember>();

		private CachedTag cachedTag;

		public IsometricMember(IIsometricChainable chainable)
		{
			Chainable = chainable;
		}

		/// <summary>
		/// Refreshes the member for one host frame. A skipped frame or a different dictionary marks
		/// it dirty; otherwise geometry and dirtiness change only when the cached inputs differ.
		/// Padding example: width 100, pivot X 0.5, unit scale and no left padding give a left
		/// extent of 50, an iso size of 55.90165 and orthYLeft equal to the anchor Y minus 25. A
		/// left padding of 30 gives 30, 33.54099 and minus 15 instead.
		/// </summary>
		public void Prepare(
			int hostFrameVersion,
			IDictionary<IsometricMember, List<IsometricMember>> hostDependency,
			Matrix32? fixationLocalToWorldTransformInverse,
			Widget byWidget,
			bool isIntersectionBBoxWidthByWidget,
			float heightAboveFloor,
			float leftOrthPadding,
			float rightOrthPadding,
			Vector2 footingOffset)
		{
			Visited = false;
			// Only a version exactly one past the stored one counts as a continuing frame; a gap
			// or another dictionary means the stored links may be stale.
			if (hostFrameVersion != forHostFrameVersion + 1 || hostDependency != forHostDependency)
			{
				MarkAsDirty();
			}
			var localTransform = byWidget.LocalToWorldTransform;
			// With a fixation transform, positions are taken relative to it, so moving the widget
			// and the fixation together leaves the product and the cached tag unchanged.
			if (fixationLocalToWorldTransformInverse.HasValue)
			{
				localTransform *= fixationLocalToWorldTransformInverse.Value;
			}
			var potentialCachedTag =
				new CachedTag(
					heightAboveFloor,
					leftOrthPadding,
					rightOrthPadding,
					byWidget.Size,
					byWidget.Pivot,
					isIntersectionBBoxWidthByWidget,
					localTransform,
					footingOffset);
			// Geometry is rebuilt only when size, pivot, paddings, height, footing offset or the transform differ;
			// transform elements count as equal within a relative 1e-6.
			if (!potentialCachedTag.EqualsApproximate(cachedTag))
			{
				cachedTag = potentialCachedTag;
				MarkAsDirty();
				this.heightAboveFloor = heightAboveFloor;

				float actualLeftOrthPadding;

				float actualRightOrthPadding;

				float actualIsoSizeX;

				float actualIsoSizeY;

				// The widget's pivot point, shifted along local Y by the height above the floor
				// and then by the footing offset; every extent below is measured from it.
				var sizeLocal =
					(byWidget.Size * byWidget.Pivot) +
					new Vector2(0, heightAboveFloor) +
					footingOffset;
				var globalCenter = localTransform * sizeLocal;
				// Length of the transformed X axis, which is the horizontal scale used to turn
				// local widths and paddings into world units.
				var footBasisLength = localTransform.U.Length;
				var footWidth = footBasisLength * byWidget.Width;
				var isoWidth = footWidth * IsometricFactorW;
				// A positive padding replaces the pivot-based split of the width. Zero or a
				// negative value falls back to pivot X times the width on the left and the
				// remainder on the right.
				if (leftOrthPadding > 0f)
				{
					actualLeftOrthPadding = leftOrthPadding * footBasisLength;
					actualIsoSizeX = actualLeftOrthPadding * IsometricFactorW;
					orthYLeft = globalCenter.Y - (actualLeftOrthPadding / 2f);
				}
				else
				{
					actualLeftOrthPadding = byWidget.Pivot.X * footWidth;
					actualIsoSizeX = byWidget.Pivot.X * isoWidth;
					orthYLeft = globalCenter.Y - (footWidth / 2f * byWidget.Pivot.X);
				}

				if (rightOrthPadding > 0f)
				{
					actualRightOrthPadding = rightOrthPadding * footBasisLength;
					actualIsoSizeY = actualRightOrthPadding * IsometricFactorW;
					orthYRight = globalCenter.Y - (actualRightOrthPadding / 2f);
				}
				else
				{
					actualRightOrthPadding = (1f - byWidget.Pivot.X) * footWidth;
					actualIsoSizeY = (1f - byWidget.Pivot.X) * isoWidth;
					orthYRight = globalCenter.Y - (footWidth / 2f * (1f - byWidget.Pivot.X));
				}

				isoSizeX = actualIsoSizeX;
				isoSizeY = actualIsoSizeY;

				// The transform's translation, which is the world position of the widget's local
				// origin.
				var horiBasis = localTransform.T;
				var border = localTransform * byWidget.Size;

				// Uses either the whole transformed widget rectangle, or the same vertical span
				// with the horizontal span narrowed to the footprint's left and right extents.
				if (isIntersectionBBoxWidthByWidget)
				{
					globalBoundingRect.Left = horiBasis.X;
					globalBoundingRect.Top = horiBasis.Y;
					globalBoundingRect.Right = border.X;
					globalBoundingRect.Bottom = border.Y;
				}
				else
				{
					globalBoundingRect.Left = globalCenter.X - actualLeftOrthPadding;
					globalBoundingRect.Top = horiBasis.Y;
					globalBoundingRect.Right = globalCenter.X + actualRightOrthPadding;
					globalBoundingRect.Bottom = border.Y;
				}

				// Iso coordinates mix X and Y with fixed factors. For an anchor at (10, 20), x is
				// 5.59017 and y is 22.36066, so isoX is 27.95083 and isoY is 16.77049.
				orthX = globalCenter.X;
				var x = IsometricFactorX * globalCenter.X;
				var y = IsometricFactorY * globalCenter.Y;
				this.isoX = x + y;
				this.isoY = y - x;
			}

			// Stored even when the geometry is reused, so the next call's continuity check
			// compares against this frame.
			forHostFrameVersion = hostFrameVersion;
			forHostDependency = hostDependency;
		}

		/// <summary>
		/// Same-frame check: any version or dictionary other than the ones the last Prepare saw
		/// marks the member dirty.
		/// </summary>
		internal void CheckHost(
			int hostFrameVersion,
			IDictionary<IsometricMember, List<IsometricMember>> hostDependency)
		{
			if (hostFrameVersion != forHostFrameVersion || hostDependency != forHostDependency)
			{
				MarkAsDirty();
			}
		}

		/// <summary>
		/// Precondition: the member must be dirty. Clears the flag and the conflict marker before
		/// the new relations are recorded.
		/// </summary>
		internal void BeginProvidingBehindOf()
		{
			if (!IsDirty)
			{
				throw new Exception("Oops!");
			}

			IsDirty = false;
			UndefinedSortingType = 0;
		}

		/// <summary>
		/// Adds one member to the list that MarkAsDirty later unwinds; this is allowed only once
		/// the member is clean.
		/// </summary>
		internal void ProvideBehindOf(IsometricMember isometricMember)
		{
			if (IsDirty)
			{
				throw new Exception("Oops!");
			}

			inHostDependencyBehindOf.Add(isometricMember);
		}

		/// <summary>
		/// Undoes this member's recorded relations in both directions. It removes the member from
		/// each list it was filed under and drops lists that become empty. Then it detaches itself
		/// from each dependant's list and removes its own key. It returns at once when already
		/// dirty, so repeated calls cost nothing.
		/// </summary>
		private void MarkAsDirty()
		{
			if (IsDirty)
			{
				return;
			}

			IsDirty = true;

			foreach (var provider in inHostDependencyBehindOf)
			{
				var list = forHostDependency[provider];
				list.Remove(this);
				if (list.Count == 0)
				{
					forHostDependency.Remove(provider);
				}
			}

			inHostDependencyBehindOf.Clear();

			if (forHostDependency.TryGetValue(this, out var nestedDependants))
			{
				foreach (var nestedDependant in nestedDependants)
				{
					nestedDependant.inHostDependencyBehindOf.Remove(this);
				}

				forHostDependency.Remove(this);
			}
		}

		/// <summary>
		/// Decides whether this member draws behind b. Members whose bounding rectangles don't
		/// overlap are never behind. Otherwise the iso ranges decide: when both ranges overlap, the
		/// lower member is behind, and equal heights fall back to iso order. Orderings that
		/// disagree with the edge heights set UndefinedSortingType on both members, to 2 when
		/// height decided and to 1 when iso order decided.
		/// </summary>
		public bool IsBehindOf(IsometricMember b)
		{
			// Left and top use >= while right and bottom use <, so a rectangle that touches b only
			// at b's left or top edge still counts as overlapping.
			if (
				globalBoundingRect.Left >= b.globalBoundingRect.Right
				||
				globalBoundingRect.Right < b.globalBoundingRect.Left
				||
				globalBoundingRect.Top >= b.globalBoundingRect.Bottom
				||
				globalBoundingRect.Bottom < b.globalBoundingRect.Top
			)
			{
				return false;
			}

			// Each member covers a range that ends at its iso value and is isoSize long. t1D and
			// t2D tell whether these ranges meet on the X axis and on the Y axis.
			var t1D = isoX >= b.isoX - b.isoSizeX && isoX - isoSizeX < b.isoX;
			var t2D = isoY >= b.isoY - b.isoSizeY && isoY - isoSizeY < b.isoY;

			// When both are true, the footprints overlap. When both are false, control goes
			// straight to the general order at the end.
			if (t1D == t2D)
			{
				if (t1D)
				{
					if (heightAboveFloor > b.heightAboveFloor)
					{
						if (orthYRight < b.orthYRight || orthYLeft < b.orthYLeft)
						{
							UndefinedSortingType = 2;
							b.UndefinedSortingType = 2;
						}

						return false;
					}

					if (heightAboveFloor < b.heightAboveFloor)
					{
						if (orthYRight > b.orthYRight || orthYLeft > b.orthYLeft)
						{
							UndefinedSortingType = 2;
							b.UndefinedSortingType = 2;
						}

						return true;
					}

					// With equal heights, being strictly smaller on both iso axes means behind and
					// being at least as large on both means in front. A mixed case tries the
					// edge-height tests and otherwise falls through.
					if (isoX < b.isoX && isoY < b.isoY)
					{
						if (orthYRight > b.orthYRight || orthYLeft > b.orthYLeft)
						{
							UndefinedSortingType = 1;
							b.UndefinedSortingType = 1;
						}

						return true;
					}
					else if (isoX >= b.isoX && isoY >= b.isoY)
					{
						if (orthYRight < b.orthYRight || orthYLeft < b.orthYLeft)
						{
							UndefinedSortingType = 1;
							b.UndefinedSortingType = 1;
						}

						return false;
					}
					else
					{
						UndefinedSortingType = 1;
						b.UndefinedSortingType = 1;

						if (orthX < b.orthX && orthYRight < b.orthYLeft)
						{
							return true;
						}

						if (orthX >= b.orthX && orthYLeft < b.orthYRight)
						{
							return true;
						}
					}
				}
			}
			else
			{
				// Exactly one axis overlaps. With a mixed iso order the edge-height tests may
				// decide first; otherwise the member is behind if it lies wholly before b on the
				// axis that does not overlap.
				if (
					!(isoX >= b.isoX && isoY >= b.isoY)
					&&
					!(isoX < b.isoX && isoY < b.isoY)
				)
				{
					if (orthX < b.orthX && orthYRight < b.orthYLeft)
					{
						return true;
					}

					if (orthX >= b.orthX && orthYLeft < b.orthYRight)
					{
						return true;
					}
				}

				if (t1D)
				{
					if (isoY < b.isoY - b.isoSizeY)
					{
						return true;
					}
				}
				else
				{
					if (isoX < b.isoX - b.isoSizeX)
					{
						return true;
					}
				}
			}

			// General order: dominance on both iso axes decides. Otherwise the member is behind
			// when it lies left of b and its right edge has a smaller Y than b's left edge, or
			// when it lies right of b and its left edge has a smaller Y than b's right edge.
			if (isoX < b.isoX && isoY < b.isoY)
			{
				return true;
			}

			if (isoX >= b.isoX && isoY >= b.isoY)
			{
				return false;
			}

			if (orthX < b.orthX && orthYRight < b.orthYLeft)
			{
				return true;
			}

			if (orthX >= b.orthX && orthYLeft < b.orthYRight)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Snapshot of every input that Prepare's geometry depends on.
		/// </summary>
		private struct CachedTag
		{
			private readonly float heightAboveFloor;

			private readonly float leftOrthPadding;

			private readonly float rightOrthPadding;

			private readonly bool isIntersectionBBoxWidthByWidget;

			private readonly Vector2 widgetSize;

			private readonly Vector2 widgetPivot;

			private readonly Matrix32 localToWorldTransform;

			private readonly Vector2 footingOffset;

			public CachedTag(
				float heightAboveFloor,
				float leftOrthPadding,
				float rightOrthPadding,
				Vector2 widgetSize,
				Vector2 widgetPivot,
				bool isIntersectionBBoxWidthByWidget,
				Matrix32 localToWorldTransform,
				Vector2 footingOffset)
			{
				this.heightAboveFloor = heightAboveFloor;
				this.leftOrthPadding = leftOrthPadding;
				this.rightOrthPadding = rightOrthPadding;
				this.widgetSize = widgetSize;
				this.widgetPivot = widgetPivot;
				this.isIntersectionBBoxWidthByWidget = isIntersectionBBoxWidthByWidget;
				this.localToWorldTransform = localToWorldTransform;
				this.footingOffset = footingOffset;
			}

			public bool EqualsApproximate(CachedTag other)
			{
				// Scalars, vectors and the flag must match exactly; only the transform is compared
				// with a tolerance.
				return
					heightAboveFloor.Equals(other.heightAboveFloor) &&
					leftOrthPadding.Equals(other.leftOrthPadding) &&
					rightOrthPadding.Equals(other.rightOrthPadding) &&
					widgetSize.Equals(other.widgetSize) &&
					footingOffset.Equals(other.footingOffset) &&
					widgetPivot.Equals(other.widgetPivot) &&
					isIntersectionBBoxWidthByWidget == other.isIntersectionBBoxWidthByWidget &&
					Matrix32ExtensionsCopy.EqualsApproximate(localToWorldTransform, other.localToWorldTransform);
			}
		}

		private static class Matrix32ExtensionsCopy
		{
			/// <summary>
			/// Relative comparison done in double: 1000 and 1000.0005 differ by 5e-7 of the value
			/// and count as equal. When exactly one side is zero, the ratio misses 1 by 1 or is
			/// infinite, so the values differ.
			/// </summary>
			public static bool EqualsApproximate(float value, float other)
			{
				if (value == other)
				{
					return true;
				}

				return Math.Abs((double)value / other - 1) <= 1e-6;
			}

			/// <summary>
			/// Exact equality returns early; otherwise all six elements must pass the relative
			/// test.
			/// </summary>
			public static bool EqualsApproximate(Matrix32 matrix32, Matrix32 other)
			{
				if (matrix32.Equals(other))
				{
					return true;
				}

				return
					EqualsApproximate(matrix32.TX, other.TX) &&
					EqualsApproximate(matrix32.TY, other.TY) &&
					EqualsApproximate(matrix32.UX, other.UX) &&
					EqualsApproximate(matrix32.UY, other.UY) &&
					EqualsApproximate(matrix32.VX, other.VX) &&
					EqualsApproximate(matrix32.VY, other.VY);
			}
		}

		/// <summary>
		/// Higher members sort first, then the one with the smaller of its two edge Ys. Only the
		/// same instance returns 0 before the final step, which orders by ids from
		/// UniqueObjectIdsHelper.
		/// </summary>
		public int CompareTo(IsometricMember other)
		{
			if (this == other)
			{
				return 0;
			}

			if (heightAboveFloor > other.heightAboveFloor)
			{
				return -1;
			}

			if (heightAboveFloor < other.heightAboveFloor)
			{
				return 1;
			}

			var orthYDifference = Math.Min(orthYLeft, orthYRight) - Math.Min(other.orthYLeft, other.orthYRight);
			if (orthYDifference < 0)
			{
				return -1;
			}

			if (orthYDifference > 0)
			{
				return 1;
			}

			return (int)UniqueObjectIdsHelper.Instance.GetIdFor(this) - (int)UniqueObjectIdsHelper.Instance.GetIdFor(other);
		}
	}
}
