/*
 * Converts the four-way Direction, the diagonal Diagonal and their flag sets into integer or float
 * vectors, and back, on a grid where Y grows downward. It also rotates them in 45- and 90-degree
 * steps. Directions and diagonals form one ring: a 45-degree clockwise step from Left gives
 * LeftTop, then Up, then RightTop, and so on, and both All arrays list their ring clockwise.
 * Undefined or unmatched input gives Undefined, None or zero, except in ToAngleDeg, which throws.
 */
using System;
using Lime;

namespace Match3.Game;

public static class DirectionHelpers {
    public static Vector2 ToVector(this Direction dir) {
        return dir switch {
            Direction.Up => Vector2.Up,
            Direction.Down => Vector2.Down,
            Direction.Left => Vector2.Left,
            Direction.Right => Vector2.Right,
            _ => Vector2.Zero,
        };
    }

    public static IntVector2 ToIntVector(this Direction dir) {
        return dir switch {
            Direction.Up => IntVector2.Up,
            Direction.Down => IntVector2.Down,
            Direction.Left => IntVector2.Left,
            Direction.Right => IntVector2.Right,
            _ => IntVector2.Zero,
        };
    }

    /// <summary>
    /// Only nonzero vectors along one axis give a direction, whatever their length. (0,-3) gives Up
    /// because negative Y points up, while (2,1) and (0,0) both give Undefined.
    /// </summary>
    public static Direction ToDirection(this IntVector2 vec) {
        if (vec.X == 0) {
            if (vec.Y < 0) return Direction.Up;
            else if (vec.Y > 0) return Direction.Down;
        } else if (vec.Y == 0) {
            if (vec.X < 0) return Direction.Left;
            else if (vec.X > 0) return Direction.Right;
        }
        return Direction.Undefined;
    }

    public static Diagonal ToDiagonal(this IntVector2 vec) {
        // Only exact diagonals of any nonzero length get past this line. (0,0) has equal absolute
        // values and is stopped by the X check instead.
        if (Math.Abs(vec.X) != Math.Abs(vec.Y) || 0 == vec.X) return Diagonal.Undefined;
        // Opposite signs mean one axis rises while the other falls, so (2,-2) gives RightTop and
        // (-2,2) gives LeftBottom. Equal signs give RightBottom or LeftTop.
        if (vec.X != vec.Y) {
            return (vec.X > 0) ? Diagonal.RightTop : Diagonal.LeftBottom;
        } else {
            return (vec.X > 0) ? Diagonal.RightBottom : Diagonal.LeftTop;
        }
    }

    /// <summary>
    /// Angles grow clockwise on the downward-Y grid, with Right at 0 and Down at 90. Undefined has
    /// no angle, so it throws instead of returning a value.
    /// </summary>
    public static float ToAngleDeg(this Direction dir) {
        return dir switch {
            Direction.Right => 0,
            Direction.Down => 90,
            Direction.Left => 180,
            Direction.Up => 270,
            _ => throw new Lime.Exception($"ToAngleDeg({dir})"),
        };
    }

    public static Direction Inverse(this Direction dir) {
        return dir switch {
            Direction.Up => Direction.Down,
            Direction.Down => Direction.Up,
            Direction.Left => Direction.Right,
            Direction.Right => Direction.Left,
            _ => Direction.Undefined,
        };
    }

    /// <summary>
    /// A right-hand turn on the downward-Y grid: Up becomes Right and Right becomes Down. RotateCCW
    /// undoes it.
    /// </summary>
    public static Direction RotateCW(this Direction dir) {
        return dir switch {
            Direction.Up => Direction.Right,
            Direction.Down => Direction.Left,
            Direction.Left => Direction.Up,
            Direction.Right => Direction.Down,
            _ => Direction.Undefined,
        };
    }

    public static Direction RotateCCW(this Direction dir) {
        return dir switch {
            Direction.Up => Direction.Left,
            Direction.Down => Direction.Right,
            Direction.Left => Direction.Down,
            Direction.Right => Direction.Up,
            _ => Direction.Undefined,
        };
    }

    public static bool IsHorizontal(this Direction dir) {
        return dir == Direction.Left || dir == Direction.Right;
    }

    public static bool IsVertical(this Direction dir) {
        return dir == Direction.Up || dir == Direction.Down;
    }

    public static bool IsPerpendicular(this Direction source, Direction other) {
        // Undefined is neither vertical nor horizontal, so any pair that includes it is not
        // perpendicular.
        return source.IsVertical() && other.IsHorizontal() || source.IsHorizontal() && other.IsVertical();
    }

    public static bool IsPerpendicular(this Diagonal source, Diagonal other) {
        // Turning both diagonals 45 degrees clockwise maps them onto axis directions and keeps the
        // angle between them. LeftTop and RightTop become Up and Right, so they count as
        // perpendicular. LeftTop and RightBottom become Up and Down, so they do not.
        return source.Rotate45CW().IsPerpendicular(other.Rotate45CW());
    }

    public static Directions GetFlag(this Direction dir) {
        return dir switch {
            Direction.Up => Directions.Up,
            Direction.Down => Directions.Down,
            Direction.Left => Directions.Left,
            Direction.Right => Directions.Right,
            _ => Directions.None,
        };
    }

    public static bool Contains(this Directions flags, Direction value) {
        // Undefined maps to Directions.None, so this returns false for it whatever flags are set.
        return (flags & value.GetFlag()) != 0;
    }

    public static Diagonal Rotate45CW(this Direction dir) {
        return dir switch 
        {
            Direction.Up => Diagonal.RightTop,
            Direction.Down => Diagonal.LeftBottom,
            Direction.Left => Diagonal.LeftTop,
            Direction.Right => Diagonal.RightBottom,
            _ => Diagonal.Undefined,
        };
    }

    public static Diagonal Rotate45CCW(this Direction dir) {
        return dir switch {
            Direction.Up => Diagonal.LeftTop,
            Direction.Down => Diagonal.RightBottom,
            Direction.Left => Diagonal.LeftBottom,
            Direction.Right => Diagonal.RightTop,
            _ => Diagonal.Undefined,
        };
    }

    /// <summary>
    /// Runs clockwise from Left, so the RotateCW of each entry is the next one, with Down wrapping
    /// back to Left.
    /// </summary>
    public static readonly Direction[] AllDirections = { Direction.Left, Direction.Up, Direction.Right, Direction.Down };
    /// <summary>
    /// Also clockwise on the downward-Y grid, starting at LeftTop.
    /// </summary>
    public static readonly Diagonal[] AllDiagonals = { Diagonal.LeftTop, Diagonal.RightTop, Diagonal.RightBottom, Diagonal.LeftBottom };

    public static Vector2 ToVector(this Diagonal dir) {
        // The components match ToIntVector(Diagonal) and the rule that Y grows downward, so
        // RightTop is (1,-1).
        return dir switch {
            Diagonal.LeftTop => new Vector2(-1, -1),
            Diagonal.RightTop => new Vector2(1, -1),
            Diagonal.LeftBottom => new Vector2(-1, 1),
            Diagonal.RightBottom => new Vector2(1, 1),
            _ => Vector2.Zero,
        };
    }

    public static IntVector2 ToIntVector(this Diagonal dir) {
        return dir switch {
            Diagonal.LeftTop => new IntVector2(-1, -1),
            Diagonal.RightTop => new IntVector2(1, -1),
            Diagonal.LeftBottom => new IntVector2(-1, 1),
            Diagonal.RightBottom => new IntVector2(1, 1),
            _ => IntVector2.Zero,
        };
    }

    /// <summary>
    /// Flips the sign of both components, which pairs LeftTop with RightBottom and RightTop with
    /// LeftBottom.
    /// </summary>
    public static Diagonal Inverse(this Diagonal dir) {
        return dir switch {
            Diagonal.LeftTop => Diagonal.RightBottom,
            Diagonal.RightTop => Diagonal.LeftBottom,
            Diagonal.LeftBottom => Diagonal.RightTop,
            Diagonal.RightBottom => Diagonal.LeftTop,
            _ => Diagonal.Undefined,
        };
    }

    public static Diagonals GetFlag(this Diagonal dir) {
        return dir switch {
            Diagonal.LeftTop => Diagonals.LeftTop,
            Diagonal.RightTop => Diagonals.RightTop,
            Diagonal.LeftBottom => Diagonals.LeftBottom,
            Diagonal.RightBottom => Diagonals.RightBottom,
            _ => Diagonals.None,
        };
    }

    public static bool Contains(this Diagonals flags, Diagonal value) {
        return (flags & value.GetFlag()) != 0;
    }

    /// <summary>
    /// Continues the clockwise ring started by Direction.Rotate45CW: Up gives RightTop, and
    /// RightTop gives Right here. Rotate45CCW below steps back the other way.
    /// </summary>
    public static Direction Rotate45CW(this Diagonal dir) {
        return dir switch {
            Diagonal.LeftTop => Direction.Up,
            Diagonal.RightTop => Direction.Right,
            Diagonal.LeftBottom => Direction.Left,
            Diagonal.RightBottom => Direction.Down,
            _ => Direction.Undefined,
        };
    }

    public static Direction Rotate45CCW(this Diagonal dir) {
        return dir switch {
            Diagonal.LeftTop => Direction.Left,
            Diagonal.RightTop => Direction.Up,
            Diagonal.LeftBottom => Direction.Down,
            Diagonal.RightBottom => Direction.Right,
            _ => Direction.Undefined,
        };
    }
}
