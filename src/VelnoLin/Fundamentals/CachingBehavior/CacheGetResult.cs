namespace VelnoLin.Fundamentals.CachingBehavior
{
    /// <summary>
    /// The answer of a cache lookup. ContainsData tells a hit from a miss, so a cached null (a
    /// "known not to exist" marker) is told apart from an entry that is not cached.
    /// </summary>
    public struct CacheGetResult<T>
    {
        public CacheGetResult(bool containsData, T resultValue)
        {
            ContainsData = containsData;
            ResultValue = resultValue;
        }

        public bool ContainsData { get; }

        public T ResultValue { get; }
    }
}
