namespace VelnoLin.Fundamentals.CachingBehavior
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Runtime.Caching;
    using System.Runtime.Serialization;

    /// <summary>
    /// The cache of one owner: each instance holds its own entries, which stay until they are
    /// cleared. It keeps a copy of what is set and hands out a copy of it, so an edit of what a
    /// caller holds (a settings page's) stays out of the cache until it is set again.
    /// </summary>
    public class CachingHelper<TBase> : ICachingHelper<TBase> where TBase : class
    {
        private readonly ConcurrentDictionary<string, Entry> _entries = new ConcurrentDictionary<string, Entry>(StringComparer.Ordinal);

        public CacheGetResult<T> GetCacheItem<T>(string key) where T : class, TBase
        {
            if (_entries.TryGetValue(key, out var entry) && (entry.Value == null || entry.Value is T))
                return new CacheGetResult<T>(true, (T)CachingHelper.Copy(entry.Value));

            return new CacheGetResult<T>(false, null);
        }

        public void SetCacheItem<T>(string key, T value) where T : class, TBase =>
            _entries[key] = new Entry(value, null);

        public bool SetCacheItem<T>(string key, string hash, T value) where T : class, TBase
        {
            var stored = false;
            _entries.AddOrUpdate(key,
                _ => { stored = true; return new Entry(value, hash); },
                (_, existing) =>
                {
                    if (hash != null && existing.Hash == hash)
                    {
                        stored = false;
                        return existing;
                    }

                    stored = true;
                    return new Entry(value, hash);
                });
            return stored;
        }

        public void ClearCacheItem(string key) => _entries.TryRemove(key, out _);

        public void ClearAllCacheItemsStartingWith(string keyPrefix) =>
            RemoveWhere(key => key.StartsWith(keyPrefix, StringComparison.Ordinal));

        public void ClearAllCacheItemsContaining(string keyPart) =>
            RemoveWhere(key => key.IndexOf(keyPart, StringComparison.Ordinal) >= 0);

        public void ClearCache() => _entries.Clear();

        private void RemoveWhere(Func<string, bool> predicate)
        {
            foreach (var key in _entries.Keys.Where(predicate).ToList())
                _entries.TryRemove(key, out _);
        }

        private sealed class Entry
        {
            public Entry(object value, string hash)
            {
                Value = CachingHelper.Copy(value);
                Hash = hash;
            }

            public object Value { get; }

            public string Hash { get; }
        }
    }

    /// <summary>
    /// The process-wide cache for results that may be served for a while: an entry lives for the
    /// duration it was stored with. Like the owners' caches it keeps and hands out copies.
    /// </summary>
    public static class CachingHelper
    {
        private static readonly MemoryCache Cache = new MemoryCache("VelnoLin.Fundamentals.CachingHelper");

        /// <summary>
        /// Returns the cached value of the key, or creates it with the factory and caches it for the
        /// duration. A sliding expiration starts the duration again with every hit. A null result
        /// is not cached.
        /// </summary>
        public static T EnforceCacheItem<T>(string key, Func<T> valueFactory, TimeSpan duration, bool slidingExpiration)
        {
            if (Cache.Get(key) is T cached)
                return (T)Copy(cached);

            var value = valueFactory();
            if (value != null)
            {
                var policy = slidingExpiration
                    ? new CacheItemPolicy { SlidingExpiration = duration }
                    : new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.Add(duration) };
                Cache.Set(key, Copy(value), policy);
            }

            return value;
        }

        /// <summary>
        /// A copy written and read by the DataContractSerializer (a data contract by its data members, a configuration by
        /// its public members), which sets a list whole, so one that a constructor fills is not filled twice. An empty
        /// array holds nothing to edit and may stand as a marker, so it is the value itself.
        /// </summary>
        internal static object Copy(object value)
        {
            if (value == null || value is Array array && array.Length == 0)
                return value;

            var serializer = new DataContractSerializer(value.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return serializer.ReadObject(stream);
            }
        }

        public static void ClearAllCacheItemsStartingWith(string keyPrefix)
        {
            foreach (var key in Cache.Select(item => item.Key).Where(key => key.StartsWith(keyPrefix, StringComparison.Ordinal)).ToList())
                Cache.Remove(key);
        }
    }
}
