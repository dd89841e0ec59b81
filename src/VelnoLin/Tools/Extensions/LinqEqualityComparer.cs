/*
 * Wraps an equality delegate as a comparer. GetHashCode returns 0 for every value, so hash-based
 * collections put all items in one bucket and decide equality only through the delegate.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    internal class LinqEqualityComparer<T> : EqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;

        internal static IEqualityComparer<T> Create(Func<T, T, bool> equals) => new LinqEqualityComparer<T>(equals);

        internal LinqEqualityComparer(Func<T, T, bool> equals) => _equals = equals;

        public override bool Equals(T x, T y) => _equals(x, y);

        public override int GetHashCode(T obj) => 0;
    }
}
