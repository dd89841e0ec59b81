using System;
using VelnoLin.Fundamentals.CachingBehavior;
using Xunit;

namespace Fenterix.Tests
{
    public class CachingTests
    {
        public sealed class Configuration
        {
            public string Name { get; set; }
        }

        [Fact]
        public void ACachedNullIsAHitAndAMissIsNot()
        {
            var cache = new CachingHelper<object>();

            Assert.False(cache.GetCacheItem<Configuration>("Global/HipaaConfiguration").ContainsData);

            // The categorized configuration caches null for "known not to exist".
            cache.SetCacheItem<Configuration>("Global/HipaaConfiguration", null);
            var result = cache.GetCacheItem<Configuration>("Global/HipaaConfiguration");
            Assert.True(result.ContainsData);
            Assert.Null(result.ResultValue);

            cache.ClearCacheItem("Global/HipaaConfiguration");
            Assert.False(cache.GetCacheItem<Configuration>("Global/HipaaConfiguration").ContainsData);
        }

        [Fact]
        public void AValueIsStoredAgainOnlyWhenItsHashChanged()
        {
            var cache = new CachingHelper<object>();
            var first = new Configuration { Name = "first" };
            var second = new Configuration { Name = "second" };

            Assert.True(cache.SetCacheItem("Global/Legacy", "hash-1", first));
            Assert.False(cache.SetCacheItem("Global/Legacy", "hash-1", second));
            Assert.Equal("first", cache.GetCacheItem<Configuration>("Global/Legacy").ResultValue.Name);

            Assert.True(cache.SetCacheItem("Global/Legacy", "hash-2", second));
            Assert.Equal("second", cache.GetCacheItem<Configuration>("Global/Legacy").ResultValue.Name);
        }

        [Fact]
        public void EntriesAreClearedByPrefixByPartOrAll()
        {
            var cache = new CachingHelper<object>();
            cache.SetCacheItem("Global/HipaaConfiguration", new Configuration());
            cache.SetCacheItem("Station/HipaaConfiguration", new Configuration());
            cache.SetCacheItem("Station/LegacyInterfacesConfiguration", new Configuration());
            cache.SetCacheItem("User/Layout", new Configuration());

            cache.ClearAllCacheItemsStartingWith("Station/");
            Assert.False(cache.GetCacheItem<Configuration>("Station/LegacyInterfacesConfiguration").ContainsData);
            Assert.True(cache.GetCacheItem<Configuration>("Global/HipaaConfiguration").ContainsData);

            cache.ClearAllCacheItemsContaining("Hipaa");
            Assert.False(cache.GetCacheItem<Configuration>("Global/HipaaConfiguration").ContainsData);
            Assert.True(cache.GetCacheItem<Configuration>("User/Layout").ContainsData);

            cache.ClearCache();
            Assert.False(cache.GetCacheItem<Configuration>("User/Layout").ContainsData);
        }

        [Fact]
        public void AnEnforcedItemIsMadeOnceUntilItsPrefixIsCleared()
        {
            var calls = 0;
            Func<string> load = () => "page " + ++calls;

            // As the user data service caches its pages and drops them all when a user is saved.
            Assert.Equal("page 1", CachingHelper.EnforceCacheItem("CachingTests_FullList0_50", load, CachingDurations.Hour, false));
            Assert.Equal("page 1", CachingHelper.EnforceCacheItem("CachingTests_FullList0_50", load, CachingDurations.Hour, false));

            CachingHelper.ClearAllCacheItemsStartingWith("CachingTests_FullList");
            Assert.Equal("page 2", CachingHelper.EnforceCacheItem("CachingTests_FullList0_50", load, CachingDurations.Hour, false));
        }
    }
}
