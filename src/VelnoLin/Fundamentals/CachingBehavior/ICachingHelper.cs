namespace VelnoLin.Fundamentals.CachingBehavior
{
    /// <summary>
    /// An in-memory cache of values of one base type, keyed by string.
    /// </summary>
    public interface ICachingHelper<TBase> where TBase : class
    {
        /// <summary>
        /// A miss, or an entry of another type than T, gives a result without data.
        /// </summary>
        CacheGetResult<T> GetCacheItem<T>(string key) where T : class, TBase;

        /// <summary>
        /// Stores the value under the key, null included.
        /// </summary>
        void SetCacheItem<T>(string key, T value) where T : class, TBase;

        /// <summary>
        /// Stores the value together with the hash of its stored form. Returns false, and changes
        /// nothing, when the key already holds a value with the same hash; true when it stored.
        /// </summary>
        bool SetCacheItem<T>(string key, string hash, T value) where T : class, TBase;

        void ClearCacheItem(string key);

        void ClearAllCacheItemsStartingWith(string keyPrefix);

        void ClearAllCacheItemsContaining(string keyPart);

        void ClearCache();
    }
}
