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
using VelnoLin.Tools.Types;
using VelnoLin.Business.Model.AnatomicRegion;
using Xunit;

namespace Fenterix.Tests
{
    public class ToolsCoreTests
    {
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
        public async Task AJobThatWaitedForTheSlotIsWaitedForUntilItEnds()
        {
            // The first job's end and the start of the job that waited for it race, so a few rounds are run.
            for (var round = 0; round < 50; round++)
            {
                using (var executor = new AsyncDelayedSingularExecutor())
                {
                    var firstEnds = new TaskCompletionSource<bool>();
                    var secondRuns = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    var secondEnds = new TaskCompletionSource<bool>();
                    _ = executor.ExecuteAsync(token => firstEnds.Task);
                    var second = executor.ExecuteAsync(token => { secondRuns.SetResult(true); return secondEnds.Task; });

                    firstEnds.SetResult(true);
                    await secondRuns.Task;
                    Assert.False(executor.Wait(0));
                    secondEnds.SetResult(true);
                    await second;
                    Assert.True(executor.Wait(0));
                }
            }
        }

        [Fact]
        public void ARefusedNestedReadLeavesTheOuterReadLockHeld()
        {
            using (var lockSlim = new ReaderWriterLockSlim())
            {
                lockSlim.Read(() =>
                {
                    Assert.Throws<LockRecursionException>(() => lockSlim.Read(() => { }));
                    Assert.True(lockSlim.IsReadLockHeld);
                });
                Assert.False(lockSlim.IsReadLockHeld);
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

        [Fact]
        public void AFunctionRunOnAnStaThreadPassesItsExceptionToTheCaller()
        {
            // A pool thread is no STA thread, so the function runs on a new one.
            var call = Task.Run(() => VelnoLin.Tools.StaThreadHelper.StaInvoke<int>(() => throw new InvalidOperationException("lost")));

            Assert.Equal("lost", Assert.Throws<InvalidOperationException>(() => call.WaitAndUnwrapException(10000)).Message);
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
            using (new NotificationScope(NotificationScopeSelection.Include, typeof(string)))
                captured = manager.CaptureValues();
            Assert.Null(NotificationScope.Current);

            // Another thread takes the scope over, and gives it up again; what it saw is checked here.
            NotificationScopeSelection? selection = null;
            Type[] types = null;
            bool? stringAllowed = null, otherAllowed = null, otherAllowedAfterClear = null;
            var thread = new Thread(() =>
            {
                manager.AssignValues(captured);
                selection = NotificationScope.Current?.Selection;
                types = NotificationScope.Current?.NotificationTypes.ToArray();
                stringAllowed = NotificationScope.IsSendingAllowed(typeof(string));
                otherAllowed = NotificationScope.IsSendingAllowed(typeof(int));
                manager.ClearValues();
                otherAllowedAfterClear = NotificationScope.IsSendingAllowed(typeof(int)) && NotificationScope.Current == null;
            });
            thread.Start();
            thread.Join();

            Assert.Equal(NotificationScopeSelection.Include, selection);
            Assert.Equal(new[] { typeof(string) }, types);
            Assert.True(stringAllowed);
            Assert.False(otherAllowed);
            Assert.True(otherAllowedAfterClear);
        }

        public class Patient
        {
            public string LastName { get; set; }

            public short Age { get; set; }
        }

        [Fact]
        public void AnEmptyAndListMatchesEverythingAndAnOrListAnyOfItsEntries()
        {
            var patients = new[] { new Patient { LastName = "Adler" }, new Patient { LastName = "Berg" }, new Patient { LastName = "Cole" } };
            var compareInfo = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;

            IQueryList everything = new AndQueryList();
            var adlerOrCole = new OrQueryList()
                .AddQueryEntry("LastName", "Adler", QueryOperator.Eq)
                .AddQueryEntry("LastName", "Cole", QueryOperator.Eq);

            Assert.Equal(QueryListType.And, new QueryList().QueryType);
            Assert.Equal(patients, QueryEvaluator.ApplyQuery(patients, everything, compareInfo, System.Globalization.CompareOptions.None));
            Assert.Equal(new[] { "Adler", "Cole" }, QueryEvaluator.ApplyQuery(patients, adlerOrCole, compareInfo, System.Globalization.CompareOptions.None).Select(p => p.LastName));
        }

        [Fact]
        public void AGreaterOrLessThanEntryMatchesShortValuesMoreThanOneApart()
        {
            var patients = new[] { new Patient { LastName = "Adler", Age = 20 }, new Patient { LastName = "Berg", Age = 40 } };
            var compareInfo = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;

            Assert.Equal(new[] { "Berg" }, QueryEvaluator.ApplyQuery(patients, new AndQueryList().AddQueryEntry("Age", (short)30, QueryOperator.Gt), compareInfo, System.Globalization.CompareOptions.None).Select(p => p.LastName));
            Assert.Equal(new[] { "Adler" }, QueryEvaluator.ApplyQuery(patients, new AndQueryList().AddQueryEntry("Age", (short)30, QueryOperator.Lt), compareInfo, System.Globalization.CompareOptions.None).Select(p => p.LastName));
        }
    
        [Fact]
        public void AQueryListOnTheWireCarriesTheOperatorsAndListTypesByTheirOwnNames()
        {
            var query = new OrQueryList()
                .AddQueryEntry("Age", 40, QueryOperator.Gt)
                .AddQueryEntry("LastName", "Cole", QueryOperator.Eq)
                .AddQueryEntry("Key", new[] { 1, 2 }, QueryOperator.In);

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(query);

            Assert.Contains("\"Or\"", json);
            Assert.Contains("\"Gt\"", json);
            Assert.Contains("\"Eq\"", json);
            Assert.Contains("\"In\"", json);
        }

        [Fact]
        public void ToothNumbersBecomeAnatomicRegionsAndBackIntoAClassicRegionCollection()
        {
            var regions = new[] { "48", "11" }.ToAnatomicRegions(true);

            Assert.Equal(new[] { "Tooth48", "Tooth11" }, regions.Select(region => region.LogicalName.ToString()));
            Assert.Equal("11, 48", regions.ToClassicRegionCollection().Serialize());

            // Build refuses a number that is no tooth; SafeBuild drops it.
            Assert.Throws<System.IO.InvalidDataException>(() => ClassicRegionCollection.Build(new[] { "11", "19" }));
            Assert.Equal("11", ClassicRegionCollection.SafeBuild(new[] { "11", "19" }).ToFdiCsv());
        }

        [Fact]
        public void ADoubleAndTheFloatOfTheSameValueAreAlmostEqual()
        {
            Assert.True(0.1.AlmostEqual(0.1f));
            Assert.True(0.1f.AlmostEqual(0.1));
            Assert.False(0.1.AlmostEqual(0.2f));
        }
    }
}
