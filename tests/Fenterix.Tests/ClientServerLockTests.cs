using System;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The read-write lock service that the clients' "lockService" endpoint names, as the server program hosts it.
    /// </summary>
    [Collection(nameof(ServerProgramTests))]
    public class ClientServerLockTests : IClassFixture<ServerProgramFixture>
    {
        private readonly ServerProgramFixture _server;

        public ClientServerLockTests(ServerProgramFixture server) => _server = server;

        /// <summary>
        /// Through the code's own client proxy, a write lock that one client holds refuses another client's write lock on
        /// the same media with the blocking lock's owner.
        /// </summary>
        [Fact]
        public void AWriteLockTakenThroughTheHostedLockServiceIsRefusedToAnotherClient()
        {
            var locks = _server.Proxy<ILockService>("lockService");
            var media = Guid.NewGuid();
            locks.Register("first", "first");
            locks.Register("second", "second");

            locks.AcquireLocks("first", new[] { new LockRequest(media, LockLevel.Write, LockType.Media) });

            var refused = Assert.Throws<FaultException<LockFault>>(() => locks.AcquireLocks("second", new[] { new LockRequest(media, LockLevel.Write, LockType.Media) }));
            Assert.Equal("first", refused.Detail.BlockingLocks.Single().Owner);
        }
    }
}
