/*
 * Stores items inside FenterixWeakReference wrappers in a private list and exposes them as an
 * ICollection<T>. Enumeration, Contains, CopyTo and Count read a fresh snapshot that unwraps each
 * Target and skips nulls. Add, Clear and Remove work on the wrappers directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Infrastructure.Core.Weak
{
    public class WeakList<T> : ICollection<T>
    {
        private readonly List<FenterixWeakReference<T>> _innerList;

        public WeakList()
        {
            _innerList = new List<FenterixWeakReference<T>>();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return UnpackedInnerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            _innerList.Add(new FenterixWeakReference<T>(item));
        }

        public void Clear()
        {
            _innerList.Clear();
        }

        public bool Contains(T item)
        {
            return UnpackedInnerList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            UnpackedInnerList.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            // Matching is on the unwrapped Target, so only the first equal wrapper is removed, and
            // passing null removes the first wrapper whose Target is null.
            var firstOrDefault = _innerList.FirstOrDefault(reference => Equals(reference.Target, item));
            if (firstOrDefault == null) return false;
            return _innerList.Remove(firstOrDefault);
        }

        /// <summary>
        /// Counts the null-filtered snapshot rather than the stored wrappers, so it can be lower
        /// than the number of Add calls.
        /// </summary>
        public int Count => UnpackedInnerList.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// Wrappers with targets a, null, b give [a, b]; a new list is built on every access.
        /// </summary>
        private List<T> UnpackedInnerList => _innerList.Select(weakReference => weakReference.Target).ToList().Where(target => target != null).ToList();
    }
}
