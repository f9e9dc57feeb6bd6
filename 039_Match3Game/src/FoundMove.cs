/*
 * Holds a possible move on the board as a value: the left-top cell, the kind of move and its
 * priority. For swaps, the second cell is found from the move type. Two moves are equal only when
 * all three fields match.
 */
using System;
using Lime;

namespace Match3.Game
{
	public struct FoundMove : IEquatable<FoundMove>
	{
		/// <summary>
		/// The sentinel sits at (-1,-1) with priority -1, so it cannot equal a move found on a real
		/// cell.
		/// </summary>
		public static readonly FoundMove Invalid = new FoundMove(-IntVector2.One, MoveType.DoubleTap, -1);

		public IntVector2 LeftTop;
		public MoveType Type;
		public int Priority;

		/// <summary>
		/// Horizontal swaps pair a cell with its right neighbour and vertical swaps pair it with
		/// the one below; every other type maps to Undefined.
		/// </summary>
		public Direction Direction
		{
			get
			{
				switch (Type)
				{
					case MoveType.HorizontalSwap:
						return Direction.Right;
					case MoveType.VerticalSwap:
						return Direction.Down;
					default:
						return Direction.Undefined;
				}
			}
		}

		/// <summary>
		/// For a horizontal swap at (2,3), this gives (3,3).
		/// </summary>
		public IntVector2 RightBottom => LeftTop + DirectionHelpers.ToIntVector(Direction);

		public FoundMove(in IntVector2 leftTop, MoveType type, int priority)
		{
			LeftTop = leftTop;
			Type = type;
			Priority = priority;
		}

		public bool Equals(FoundMove other)
		{
			return Type == other.Type && Priority == other.Priority && LeftTop == other.LeftTop;
		}
		
		public override bool Equals(object other)
		{
			return other is FoundMove move && Equals(move);
		}

		public override int GetHashCode()
		{
			// The hash XORs the same three fields that Equals compares, so equal moves always get
			// equal hashes.
			return Type.GetHashCode() ^ Priority.GetHashCode() ^ LeftTop.GetHashCode();
		}

		public static bool operator ==(FoundMove lhs, FoundMove rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(FoundMove lhs, FoundMove rhs)
		{
			return !(lhs == rhs);
		}
	}
}
