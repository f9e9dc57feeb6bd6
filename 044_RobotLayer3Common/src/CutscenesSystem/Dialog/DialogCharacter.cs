/*
 * A value type holding five fields for a dialog character. Equality compares all five, with
 * strings compared by content and null equal only to null. The hash combines the fields with the
 * multiplier 397 and uses 0 for null strings.
 */
using System;
using Lime;

namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
    public struct DialogCharacter : IEquatable<DialogCharacter>
    {
        public string Animation;
        public bool IsActive;
        public bool IsLeft;
        public string TanPath;
        public int Order;

        public bool Equals(DialogCharacter other)
        {
            return string.Equals(Animation, other.Animation) && IsActive == other.IsActive && IsLeft == other.IsLeft && string.Equals(TanPath, other.TanPath) && Order == other.Order;
        }

        /// <summary>
        /// Null, or a boxed value of any other type, is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }
            if (obj is DialogCharacter) {
                var other = (DialogCharacter) obj;
                return Equals(other);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing in checked
            // builds.
            unchecked {
                var hashCode = (Animation != null ? Animation.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsActive.GetHashCode();
                hashCode = (hashCode * 397) ^ IsLeft.GetHashCode();
                hashCode = (hashCode * 397) ^ (TanPath != null ? TanPath.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Order;
                return hashCode;
            }
        }
    }
}
