using System.Collections.Generic;

namespace VelnoLin.Tools.Helpers
{
    /// <summary>
    /// Helpers for plain values.
    /// </summary>
    public static class HelperEx
    {
        /// <summary>
        /// Null-safe equality: two nulls are equal, a null and a value are not, two values compare with Equals.
        /// </summary>
        public static bool EqualsEx<T>(T x, T y)
        {
            return EqualityComparer<T>.Default.Equals(x, y);
        }
    }
}
