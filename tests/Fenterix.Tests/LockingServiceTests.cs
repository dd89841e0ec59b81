using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Locking;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Services.LockingService.Client;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Services.LockingService.Service;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The lock managers' refresh loops hold pool threads and the tests wait on lease timeouts, so they run apart from
    /// the timing tests of the other classes.
    /// </summary>
    [CollectionDefinition(nameof(LockingServiceTests), DisableParallelization = true)]
    public class LockingServiceCollection
    {
    }

    /// <summary>
    /// The locking job: the client LockManager over WCF against the service facade and its logic, as a server hosts them.
    /// </summary>
    [Collection(nameof(LockingServiceTests))]
    public class LockingServiceTests
    {
        [Fact]
        public void ClientLocksRenewsAndReleasesThroughTheServiceOverWcf()
        {
            var address = new Uri($"http://localhost:{FreePort()}/locking");
            // A lease of four of the client's 1.5 s refresh cycles: a renewal has seconds to spare on a loaded machine.
            var leaseTimeout = TimeSpan.FromSeconds(6);
            var host = new ServiceHost(new LockingServiceFacade(new LockingServiceLogic(leaseTimeout)));
            host.AddServiceEndpoint(typeof(ILockingService), new BasicHttpBinding(), address);
            host.Open();
            var factory = new ChannelFactory<ILockingService>(new BasicHttpBinding(), new EndpointAddress(address));
            var lockManager = new LockManager(factory.CreateChannel());
            var other = factory.CreateChannel();
            try
            {
                var resource = Guid.NewGuid();
                var leases = lockManager.LockResource(resource).ToList();
                Assert.Single(leases);
                Assert.Equal(resource, lockManager.GetLocks(LockQuery.OnlyMine).Single().ResourceGuid);

                // Held past the lease timeout: the client's refresh cycle renews it.
                Thread.Sleep(leaseTimeout + TimeSpan.FromSeconds(1));
                var refused = other.AcquireUnsafe("other", new[] { resource.ToString("D") }, "other station", false).Single();
                Assert.False(refused.Success);
                Assert.Equal(LockManager.ClientFriendlyName, refused.FriendlyName);
                Assert.Empty(lockManager.GetLocks(LockQuery.AllButNotMine));

                lockManager.ReleaseLocks(leases);
                Assert.Empty(lockManager.GetLocks(LockQuery.All));
                Assert.True(other.AcquireUnsafe("other", new[] { resource.ToString("D") }, "other station", false).Single().Success);
            }
            finally
            {
                lockManager.Dispose();
                factory.Close();
                host.Close();
            }
        }

        [Fact]
        public void AClientThatCannotLockEveryResourceGetsNoneAndKeepsNone()
        {
            var logic = new LockingServiceLogic(TimeSpan.FromMinutes(1));
            var facade = new LockingServiceFacade(logic);
            var lockManager = new LockManager(facade);
            try
            {
                var free = Guid.NewGuid();
                var taken = Guid.NewGuid();
                facade.AcquireSafe("other", new[] { taken.ToString("D") }, "other station", false);

                Assert.Empty(lockManager.LockResource(free, taken));
                Assert.Equal(new[] { taken }, lockManager.GetLocks(LockQuery.All).Select(acquiredLock => acquiredLock.ResourceGuid));
                Assert.Throws<LockException>(() => lockManager.InvokeInSafeLock(free, () => { }));
            }
            finally
            {
                lockManager.Dispose();
            }
        }

        /// <summary>
        /// The media lock helper locks several media tree by tree; where a later medium is held by another station, the
        /// call fails and the media that it had already locked are let go.
        /// </summary>
        [Fact]
        public void AMediaLockThatFailsOnALaterMediumKeepsNoneOfTheEarlierOnes()
        {
            var facade = new LockingServiceFacade(new LockingServiceLogic(TimeSpan.FromMinutes(1)));
            var lockManager = new LockManager(facade);
            try
            {
                var free = Guid.NewGuid();
                var taken = Guid.NewGuid();
                facade.AcquireSafe("other", new[] { taken.ToString("D") }, "other station", false);
                var helper = new StandardMediaLockHelper(lockManager, LoggerService.GetInstance(), null, null);
                var trees = new IMediaSummary[] { new MediaManagementTests.Summary(free, free, null), new MediaManagementTests.Summary(taken, taken, null) }
                    .BuildTree().OrderBy(tree => tree.MediaSummary.Guid == taken);

                Assert.False(helper.TryLockMedia(trees).WasSuccessful);
                Assert.Equal(new[] { taken }, lockManager.GetLocks(LockQuery.All).Select(acquiredLock => acquiredLock.ResourceGuid));
            }
            finally
            {
                lockManager.Dispose();
            }
        }

        [Fact]
        public void AForcedLockoutTakesAnUnsafeLockAndTellsTheFormerHolder()
        {
            var facade = new LockingServiceFacade(new LockingServiceLogic(TimeSpan.FromMinutes(1)));
            var lockManager = new LockManager(facade);
            var lockedOut = new ManualResetEventSlim();
            var deprived = new List<DeprivedLockInfo>();
            lockManager.HandleLockedOut += infos => { deprived.AddRange(infos); lockedOut.Set(); };
            try
            {
                var resource = Guid.NewGuid();
                var leases = lockManager.LockResource(resource).ToList();
                Assert.False(facade.AcquireUnsafe("other", new[] { resource.ToString("D") }, "other station", false).Single().Success);
                Assert.True(facade.AcquireUnsafe("other", new[] { resource.ToString("D") }, "other station", true).Single().Success);

                // The next refresh finds the lock gone to the other station.
                Assert.True(lockedOut.Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal(resource, deprived.Single().Resource);
                Assert.Equal("other station", deprived.Single().ClientFriendlyName);
                Assert.Empty(lockManager.GetLocks(LockQuery.OnlyMine));
                lockManager.ReleaseLocks(leases);
            }
            finally
            {
                lockManager.Dispose();
            }
        }

        /// <summary>
        /// A safe lock is safe from its first acquisition, and a request that fails on another station's resource
        /// leaves the lock that the client already held with it.
        /// </summary>
        [Fact]
        public void AFreshSafeLockCannotBeForcedAndAFailedRequestKeepsTheLocksAlreadyHeld()
        {
            var facade = new LockingServiceFacade(new LockingServiceLogic(TimeSpan.FromMinutes(1)));
            var lockManager = new LockManager(facade);
            try
            {
                var guarded = Guid.NewGuid();
                Assert.True(facade.AcquireSafe("other", new[] { guarded.ToString("D") }, "other station", false).Single().Success);
                Assert.Empty(lockManager.LockResourceForceLockout(guarded));

                var held = Guid.NewGuid();
                var leases = lockManager.LockResource(held).ToList();
                Assert.Empty(lockManager.LockResource(held, guarded));
                Assert.Equal(new[] { held }, lockManager.GetLocks(LockQuery.OnlyMine).Select(acquiredLock => acquiredLock.ResourceGuid));
                lockManager.ReleaseLocks(leases);
            }
            finally
            {
                lockManager.Dispose();
            }
        }

        /// <summary>
        /// The lockout reaches a plug-in's deprived-lock callbacks (V2 API) past one that ends its own registration, a
        /// one-shot callback.
        /// </summary>
        [Fact]
        public void ALockoutReachesTheApiCallbacksAfterOneThatEndsItsOwnRegistration()
        {
            var facade = new LockingServiceFacade(new LockingServiceLogic(TimeSpan.FromMinutes(1)));
            var lockManager = new LockManager(facade);
            var type = typeof(Evvovik.Api.Common.V2.CoreServices.ILockManager).Assembly.GetType("Evvovik.Api.Common.V2.Internal.CoreServices.LockManager", true);
            var api = (Evvovik.Api.Common.V2.CoreServices.ILockManager) Activator.CreateInstance(type, lockManager);
            var reached = new ManualResetEventSlim();
            IDisposable oneShot = null;
            oneShot = api.RegisterLocksDeprivedCallback(info => oneShot.Dispose());
            api.RegisterLocksDeprivedCallback(info => reached.Set());
            try
            {
                var resource = Guid.NewGuid();
                var leases = lockManager.LockResource(resource).ToList();
                Assert.True(facade.AcquireUnsafe("other", new[] { resource.ToString("D") }, "other station", true).Single().Success);

                Assert.True(reached.Wait(TimeSpan.FromSeconds(60)));
                GC.KeepAlive(leases);
            }
            finally
            {
                lockManager.Dispose();
            }
        }

        [Fact]
        public void ServiceRefusesConflictsAndLetsUnrenewedLeasesExpire()
        {
            var facade = new LockingServiceFacade(new LockingServiceLogic(TimeSpan.FromMinutes(1)));
            var name = new[] { " Patient-1 " };

            Assert.True(facade.AcquireUnsafe("a", name, "station a", false).Single().Success);
            Assert.True(facade.AcquireSafe("a", name, "station a", false).Single().Success);
            // A safe lock cannot be forced out, and only its holder renews it.
            Assert.Equal("station a", facade.AcquireUnsafe("b", new[] { "patient-1" }, "station b", true).Single().FriendlyName);
            Assert.False(facade.RenewSafe("b", name).Single().Success);
            Assert.Equal("UNKNOWN", facade.RenewUnsafe("b", new[] { "nothing" }).Single().FriendlyName);
            Assert.True(facade.GetLocks().Single().Client.HasSafeLock);

            // Releasing another client's lock does nothing.
            facade.Release("b", name);
            Assert.Single(facade.GetLocks());

            // A lease that nobody renews lapses, and the resource is free for another client.
            var expiring = new LockingServiceFacade(new LockingServiceLogic(TimeSpan.FromMilliseconds(200)));
            Assert.True(expiring.AcquireSafe("a", name, "station a", false).Single().Success);
            var clock = Stopwatch.StartNew();
            while (expiring.GetLocks().Any() && clock.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(50);
            Assert.Empty(expiring.GetLocks());
            Assert.True(expiring.AcquireUnsafe("b", name, "station b", false).Single().Success);
            Assert.Equal("patient-1", expiring.GetLocks().Single().Name);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
