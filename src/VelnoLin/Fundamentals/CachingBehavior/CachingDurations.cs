namespace VelnoLin.Fundamentals.CachingBehavior
{
    using System;

    /// <summary>
    /// How long <see cref="CachingHelper.EnforceCacheItem{T}"/> keeps an entry.
    /// </summary>
    public static class CachingDurations
    {
        public static readonly TimeSpan Hour = TimeSpan.FromHours(1);
    }
}
