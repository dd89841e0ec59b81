using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using VelnoLin.Business.Model.Locking;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;
using BusinessLocking = VelnoLin.Business.Model.Contracts.Locking;

namespace Fenterix.Tests
{
    /// <summary>
    /// The read-write lock service as the standalone server and the essential bootstrapper configuration build it:
    /// the server's lock service, two clients' lock managers and the notifications between them.
    /// </summary>
    public class ReadWriteLockServiceTests
    {
        private readonly StandaloneNotificationReceiver _receiver = new StandaloneNotificationReceiver();
        private readonly NotificationManager _notificationManager;
        private readonly ILockService _lockService;

        public ReadWriteLockServiceTests()
        {
            _notificationManager = new NotificationManager(new NotificationRegistry(), _receiver);
            _lockService = LockServerParticipantsFactory.CreateLockService(LoggerService.GetInstance(), _notificationManager,
                new NotificationSendingManager(new StandaloneNotificationSender(_receiver)));
        }

        [Fact]
        public void ClientsShareReadLocksAndAreRefusedConflictingOnesUntilReleased()
        {
            var first = CreateLockManager("first");
            var second = CreateLockManager("second");
            var patient = Guid.NewGuid();
            var media = Guid.NewGuid();
            var changed = new ManualResetEventSlim();
            second.SubscribeToLockNotifications(patient);
            second.LocalLocksChanged += (sender, args) => changed.Set();

            var write = new LockRequest(media, LockLevel.Write, LockType.Media, patient);
            first.AcquireLock(write);
            Assert.True(changed.Wait(TimeSpan.FromSeconds(60)));

            second.AcquireLock(new LockRequest(media, LockLevel.Read, LockType.Media, patient));
            var refused = Assert.Throws<FaultException<LockFault>>(() => second.AcquireLock(new LockRequest(media, LockLevel.Write, LockType.Media, patient)));
            Assert.Equal(first.Name, refused.Detail.BlockingLocks.Single().Owner);
            Assert.Equal(LockLevel.Write, refused.Detail.BlockingLocks.Single().Level);

            Assert.Equal(write.Id, first.TryGetHeldLocks(LockOwnerScope.Mine, null).Single().Id);
            Assert.Equal(first.Name, second.TryGetHeldLocks(LockOwnerScope.Others, new[] { media }).Single().Owner);
            Assert.Equal(2, second.TryGetHeldLocks(LockOwnerScope.All, new[] { media }).Count());

            first.ReleaseLock(write);
            second.AcquireLock(new LockRequest(media, LockLevel.Write, LockType.Media, patient));
            Assert.Empty(first.TryGetHeldLocks(LockOwnerScope.Mine, new[] { media }));
        }

        [Fact]
        public void AnAcquisitionWithOneBlockedRequestTakesNoLock()
        {
            var first = CreateLockManager("first");
            var second = CreateLockManager("second");
            var free = Guid.NewGuid();
            var read = Guid.NewGuid();
            first.AcquireLock(new LockRequest(read, LockLevel.Read, LockType.Patient));

            Assert.Throws<FaultException<LockFault>>(() => second.AcquireLocks(new[]
            {
                new LockRequest(free, LockLevel.Exclusive, LockType.Patient),
                new LockRequest(read, LockLevel.Exclusive, LockType.Patient)
            }));

            Assert.Empty(second.TryGetHeldLocks(LockOwnerScope.All, new[] { free }));
            Assert.Empty(second.TryGetHeldLocks(LockOwnerScope.Mine, null));
        }

        [Fact]
        public void ADisposedClientDeregistersAndAnUnknownIdIsRefused()
        {
            var first = CreateLockManager("first");
            var second = CreateLockManager("second");
            var media = Guid.NewGuid();
            first.AcquireLock(new LockRequest(media, LockLevel.Exclusive, LockType.Media));

            // A lost and regained server connection registers the client again; its locks stay.
            first.HandleServerConnectionStateChanged(false);
            Assert.False(first.IsRegistered);
            first.HandleServerConnectionStateChanged(true);
            Assert.True(first.IsRegistered);
            Assert.Single(first.TryGetHeldLocks(LockOwnerScope.Mine, new[] { media }));

            ((IDisposable)first).Dispose();
            second.AcquireLock(new LockRequest(media, LockLevel.Exclusive, LockType.Media));

            var refused = Assert.Throws<FaultException<ClientIdInvalidFault>>(() => _lockService.AcquireLocks("unknown", new[] { new LockRequest(media, LockLevel.Read, LockType.Media) }));
            Assert.Equal("unknown", refused.Detail.InvalidClientId);
        }

        /// <summary>
        /// The client's locker without an event aggregator, which it allows: its lock manager's registration and lock changes
        /// go unpublished, and the lock is taken and released as with one, instead of the change's handler throwing.
        /// </summary>
        [Fact]
        public void ALockerWithoutAnEventAggregatorTakesAndReleasesALock()
        {
            var locker = new Locker(LockClientParticipantsFactory.CreateLockManager(_lockService, LoggerService.GetInstance(), _notificationManager,
                new NotificationReceivingManager(_receiver)), _lockService, LoggerService.GetInstance(), null);
            var request = new BusinessLocking.LockRequest(Guid.NewGuid(), BusinessLocking.LockLevel.Write);

            locker.Initialize("locker");
            locker.AcquireLock(request);
            Assert.Single(locker.GetHeldLocks(new[] { request.InstanceId }, BusinessLocking.LockOwnerScope.Mine));
            locker.ReleaseLock(request);
            Assert.Empty(locker.GetHeldLocks(new[] { request.InstanceId }, BusinessLocking.LockOwnerScope.Mine));
        }

        [Theory]
        [InlineData(LockLevel.Read, LockLevel.Read, false)]
        [InlineData(LockLevel.Read, LockLevel.Write, false)]
        [InlineData(LockLevel.Write, LockLevel.Read, false)]
        [InlineData(LockLevel.Write, LockLevel.Write, true)]
        [InlineData(LockLevel.Read, LockLevel.Exclusive, true)]
        [InlineData(LockLevel.Exclusive, LockLevel.Read, true)]
        public void OtherClientsLocksBlockByLevel(LockLevel held, LockLevel requested, bool blocks)
        {
            Assert.Equal(blocks, LockService.Conflicts(held, requested));
        }

        private ILockManager CreateLockManager(string name)
        {
            var lockManager = LockClientParticipantsFactory.CreateLockManager(_lockService, LoggerService.GetInstance(), _notificationManager, new NotificationReceivingManager(_receiver));
            lockManager.Initialize(name);
            Assert.True(lockManager.IsRegistered);
            return lockManager;
        }
    }
}
