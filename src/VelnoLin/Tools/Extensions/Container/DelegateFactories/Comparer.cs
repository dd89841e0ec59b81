/*
 * Adapts two delegates, one for equality and one for hashing, into an IEqualityComparer<T>; Create
 * is the only way to build it, since the constructor is private.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Container.DelegateFactories
{
    internal class Comparer<T> : IEqualityComparer<T>
    {
        public static Comparer<T> Create(Func<T, T, bool> comparer, Func<T, int> getHashCode)
        {
            return new Comparer<T> { _comparer = comparer, _getHashCode = getHashCode };
        }
        /// <summary>
        /// Set only by Create, and the pair must agree (equal values give equal hashes) for
        /// hash-based collections to work.
        /// </summary>
        private Func<T, T, bool> _comparer;
        private Func<T, int> _getHashCode;

        private Comparer()
        {
        }

        public bool Equals(T x, T y)
        {
            return _comparer(x, y);
        }
        public int GetHashCode(T obj)
        {
            return _getHashCode(obj);
        }
    }
}
