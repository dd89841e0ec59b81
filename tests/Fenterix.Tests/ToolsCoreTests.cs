using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.ExecutionContextTransfer;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.TypeMapping;
using Xunit;

namespace Fenterix.Tests
{
    public class ToolsCoreTests
    {
        public class Sample
        {
            public int Count { get; set; }
            public string Name { get; set; }
        }

        private static GenericTypeMapper MapperWithVersions(params int[] versions)
        {
            var mapper = new GenericTypeMapper();
            // Version 1 stored the count under its old field name; version 2 adds the name.
            if (versions.Contains(1))
                mapper.DefineMap<Sample>(1, "Tests.Sample", true).Prop(i => i.Count, "_count");
            if (versions.Contains(2))
                mapper.DefineMap<Sample>(2, "Tests.Sample").Prop(i => i.Count).Prop(i => i.Name);
            return mapper;
        }

        [Fact]
        public void AMappedObjectIsWrittenWithTheLatestMapAndReadBack()
        {
            var mapper = MapperWithVersions(1, 2);

            var record = mapper.Map(new Sample { Count = 3, Name = "pano" });
            var read = mapper.Map<Sample>(record);

            Assert.Equal(2, record.Version);
            Assert.Equal(3, read.Count);
            Assert.Equal("pano", read.Name);
        }

        [Fact]
        public void ARecordOfAnOlderMapVersionIsStillRead()
        {
            var oldRecord = MapperWithVersions(1).Map(new Sample { Count = 7 });

            var read = MapperWithVersions(1, 2).Map<Sample>(oldRecord);

            Assert.Equal(1, oldRecord.Version);
            Assert.Equal(7, read.Count);
            Assert.Null(read.Name);
        }

        [Fact]
        public async Task AnAsyncLockLetsTheNextWaiterInOnlyWhenTheHandleIsDisposed()
        {
            using (var asyncLock = new AsyncLock())
            {
                var first = await asyncLock.WaitAsync();
                var second = asyncLock.WaitAsync();

                await Task.Delay(50);
                Assert.False(second.IsCompleted);

                first.Dispose();
                first.Dispose(); // a second disposal releases nothing more
                using (await second.ConfigureAwait(false))
                    Assert.True(asyncLock.IsLocked);
                Assert.False(asyncLock.IsLocked);
            }
        }

        [Fact]
        public async Task ASpawnedHandleKeepsTheKeyLockedUntilBothAreDisposed()
        {
            using (var keyLock = new AsyncKeyLock<string>())
            {
                var handle = await keyLock.WaitAsync("patient");
                var spawned = handle.Spawn();

                handle.Dispose();
                var next = keyLock.WaitAsync("patient");
                Assert.False(next.Wait(50));
                Assert.NotNull(keyLock.TryEnter("image"));

                spawned.Dispose();
                Assert.Throws<InvalidOperationException>(() => spawned.Spawn());
                (await next).Dispose();
            }
        }

        [Fact]
        public void WaitAndUnwrapExceptionThrowsTheTasksOwnException()
        {
            var faulted = Task.Run(new Action(() => throw new InvalidOperationException("lost")));
            var running = new TaskCompletionSource<int>().Task;

            Assert.Equal("lost", Assert.Throws<InvalidOperationException>(() => faulted.WaitAndUnwrapException()).Message);
            Assert.Equal(5, Task.FromResult(5).WaitAndUnwrapException());
            Assert.Throws<TimeoutException>(() => running.WaitAndUnwrapException(10));
        }

        private class NumberProvider : IDataProvider<int>
        {
            public int Total { get; set; }
            public List<(int Offset, int Count)> Requests { get; } = new List<(int, int)>();

            public Task<IEnumerable<int>> GetRangeAsync(int offset, int count, CancellationToken cancellationToken = default)
            {
                Requests.Add((offset, count));
                return Task.FromResult(Enumerable.Range(offset, count).Select(i => i * 10));
            }

            public Task<int> GetCountAsync(CancellationToken cancellationToken = default) => Task.FromResult(Total);
            public Task<int> GetIndexOfItemAsync(int item, CancellationToken cancellationToken = default) => Task.FromResult(item / 10);
            public Task<int> GetItemByIndexAsync(int index, CancellationToken cancellationToken = default) => Task.FromResult(index * 10);
            public Task<int> GetItemByGuidAsync(Guid guid, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        }

        [Fact]
        public async Task ASlidingCacheLoadsTheSelectedWindowWidenedWithinTheAvailableItems()
        {
            var provider = new NumberProvider { Total = 250 };
            using (var cache = new SlidingCache<int>(provider) { ExpandSize = 20 })
            {
                var updates = 0;
                cache.Updated += (sender, args) => updates++;

                await cache.SelectWindowAsync(100, 10);

                Assert.Equal((80, 50), provider.Requests.Single());
                Assert.Equal(80, cache.CachedFrom);
                Assert.Equal(129, cache.CachedTo);
                Assert.Equal(250, cache.TotalAvailableCount);
                Assert.True(cache.TryGet(105, out var value));
                Assert.Equal(1050, value);
                Assert.False(cache.TryGet(130, out _));
                Assert.Equal(1, updates);

                // Near the end only the items that exist are asked for.
                await cache.SelectWindowAsync(245, 10);
                Assert.Equal((225, 25), provider.Requests.Last());

                cache.Invalidate();
                Assert.False(cache.TryGet(230, out _));
            }
        }

        [Fact]
        public void TheNotificationScopeIsCarriedToAnotherExecutionContextAndRestored()
        {
            var manager = ExecutionContextTransferManager.Instance;
            manager.RegisterHandler(new NotificationScopeTransferHandler());

            byte[] captured;
            using (new NotificationScope(NotificationScopeSelection.Operation, typeof(string)))
                captured = manager.CaptureValues();

            manager.ClearValues();
            Assert.Null(NotificationScope.Current);

            manager.AssignValues(captured);
            Assert.Equal(NotificationScopeSelection.Operation, NotificationScope.Current.Selection);
            Assert.Equal(new[] { typeof(string) }, NotificationScope.Current.NotificationTypes);

            manager.ClearValues();
            Assert.Null(NotificationScope.Current);
        }

        [Fact]
        public void AnEmptyQueryListIsAnAndListThatMatchesEverything()
        {
            var items = new[] { "a", "b" };

            IQueryList query = new QueryList();

            Assert.Equal(QueryListType.And, query.QueryType);
            Assert.NotEqual(Guid.Empty, query.Guid);
            Assert.Equal(QueryListType.Or, new OrQueryList().QueryType);
            Assert.Equal(items, QueryEvaluator.ApplyQuery(items, query, System.Globalization.CultureInfo.InvariantCulture.CompareInfo, System.Globalization.CompareOptions.None));
        }
    }
}
