/*
 * Equality helpers that match strings case-insensitively. The comparer's Equals delegates to an
 * ordinal ignore-case compare, while its hash uses the lower-invariant form.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Equality
{
    internal class InvariantStringComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return UtilExtensions.EqualsCaseInsensitive(x, y);
        }

        public int GetHashCode(string obj)
        {
            // Lower-casing makes "ABC" and "abc" hash alike, as Equals requires.
            return obj.ToLowerInvariant().GetHashCode();
        }
    }
    public static class UtilExtensions
    {
        /// <summary>
        /// Compares two <see cref="string"/>s using case insensitive.
        /// </summary>
        public static bool EqualsCaseInsensitive(this string firstString, string secondString)
        {
            return string.Compare(firstString, secondString, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
