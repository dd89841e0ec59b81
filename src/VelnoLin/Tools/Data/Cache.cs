using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Data
{
    /// <summary>
    /// http://stackoverflow.com/questions/735591/strategies-for-implementing-a-cache-for-bitmap-images-in-c/735703#735703
    /// </summary>        
    public class Cache<K, V> where V : class
    {
        #region Instance fields

        /// <summary>
        /// Upper bound on entries, at least 1; once the setter pushes the count past it, exactly
        /// one entry is evicted.
        /// </summary>
        private readonly int _maxItems;
        private readonly SortedDictionary<K, V> _cache = new SortedDictionary<K, V>();
        /// <summary>
        /// Last get or set time per key. A get on a missing key also adds a timestamp here, so this
        /// map can hold keys that _cache does not.
        /// </summary>
        private readonly SortedDictionary<K, DateTime> _lastAccess = new SortedDictionary<K, DateTime>();
        private object _lock = new object();

        #endregion

        #region .ctor

        /// <summary>
        /// A maxItems below 1 is raised to 1, so new Cache(0) holds one entry.
        /// </summary>
        public Cache(int maxItems)
        {
            lock (_lock)
            {
                if (maxItems < 1)
                {
                    maxItems = 1;
                }

                _maxItems = maxItems;
            }
        }

        #endregion

        /// <summary>
        /// Both get and set refresh the key's timestamp. A miss returns null, so null values cannot
        /// be told apart from absent keys.
        /// </summary>
        public V this[K index]
        {
            get
            {
                lock (_lock)
                {
                    // If we're accessing an item, it counts as active.
                    // Either create or change the cache access timestamp

                    if (_lastAccess.ContainsKey(index))
                    {
                        _lastAccess[index] = DateTime.Now;
                    }
                    else
                    {
                        _lastAccess.Add(index, DateTime.Now);
                    }

                    // If our data service has fetched this tile before, we can
                    // just return the memory copy.
                    if (_cache.ContainsKey(index))
                    {
                        return _cache[index];
                    }

                    // The miss still leaves a timestamp, and a later set for this key takes the
                    // update branch.
                    return null;
                }
            }

            set
            {
                lock (_lock)
                {
                    // If we've accessed a new item, then we don't have a _lastAccess
                    // This should have been done within the getter, but if somebody sets without
                    // calling the getter first for some reason, well handle this

                    if (_lastAccess.ContainsKey(index))
                    {
                        _lastAccess[index] = DateTime.Now;
                        // The indexer assignment adds the key when it is missing, which covers a
                        // timestamp left by an earlier missed get.
                        _cache[index] = value;
                    }
                    else
                    {
                        _lastAccess.Add(index, DateTime.Now);
                        // Add throws on a duplicate key, but this branch is reached only when no
                        // timestamp exists for the key.
                        _cache.Add(index, value);
                    }

                    // Our cache has exceeded capacity
                    // Shrink the cache by one item to enforce a fixed upper limit
                    if (_cache.Count > _maxItems)
                    {
                        Reduce();
                    }
                }
            }
        }

        /// <summary>
        /// Check whether the key is in the cache
        /// </summary>
        /// <returns></returns>
        public bool Contains(K key)
        {
            lock (_lock)
            {
                return _cache.ContainsKey(key);
            }
        }

        /// <summary>
        /// Remove the key from the cache
        /// </summary>
        /// <returns>Returns a bool indicating whether the key is no longer in the cache</returns>
        public bool Remove(K key)
        {
            lock (_lock)
            {
                // Contains takes the same lock again; this works because C# lock is reentrant on
                // the same thread.
                if (!Contains(key))
                {
                    // Returns true for an absent key, since the result means the key is no longer
                    // cached, not that something was removed.
                    return true;
                }

                return _cache.Remove(key);
            }
        }

        /// <summary>
        /// Remove the least-recently-accessed item from the cache.<br />
        /// This is intended for situations that need direct and controlled use of the cache.
        /// If the Cache is used according to the design, a cache of limited memory size can work as a memoizer.
        /// </summary>
        private void Reduce()
        {
            lock (_lock)
            {
                if (_lastAccess.Count == 0)
                {
                    return;
                }

                // We want to remove the item accessed the longest time ago (LRU = least recently used)
                // For this, we need to sort the _lastAccess collection by its values

                List<KeyValuePair<K, DateTime>> accessList = _lastAccess.Where(pair => _cache.ContainsKey(pair.Key)).ToList();

                accessList.Sort((firstPair, nextPair) =>
                {
                    return firstPair.Value.CompareTo(nextPair.Value);
                });

                // Only keys that hold a cached value are candidates, so an eviction always
                // frees a cached value.
                _cache.Remove(accessList[0].Key);
                _lastAccess.Remove(accessList[0].Key);
            }
        }

        /// <summary>
        /// Removes all entries from the cache
        /// </summary> 
        public void Clear()
        {
            lock (_lock)
            {
                _cache.Clear();
                _lastAccess.Clear();
            }
        }
    }
}
