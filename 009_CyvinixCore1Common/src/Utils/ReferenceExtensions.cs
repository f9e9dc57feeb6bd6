/*
 * Assigns a field only when the new value differs, and returns whether an assignment happened.
 */
namespace Cyvinix.Core1.Common.Utils
{
    public static class ReferenceExtensions
    {
        /// <param name="newValue">Optimization trick. Using in reference</param>
        public static bool TrySetField<T>(ref T field, in T newValue)
        {
            if (Equals(field, newValue) || ReferenceEquals(field, newValue))
                return false;

            field = newValue;
            return true;
        }

        /// <summary>
        /// A null field always takes the new value and returns true; otherwise values are compared
        /// with object.Equals, so a struct without its own Equals is compared field by field.
        /// </summary>
        public static bool TrySetField<T>(ref T? field, in T newValue)
            where T : struct
        {
            if (field is null)
            {
                field = newValue;
                return true;
            }

            if (Equals(field.Value, newValue))
                return false;

            field = newValue;
            return true;
        }
    }
}
