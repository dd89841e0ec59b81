using System;
using System.IO;
using System.Threading.Tasks;
using Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend;
using Evvovik.Api.AppServices.V5.Types.EntitySynchronisation;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    public class EntitySynchronisationTests
    {
        /// <summary>
        /// The V5 entity synchronisation job: callbacks persisted on the media share are known again after a restart,
        /// and unregistering one removes it and its file; a new callback must be https and must answer its initial call.
        /// </summary>
        [Fact]
        public async Task PersistedCallbacksSurviveARestartAndPlainOrUnreachableCallbacksAreRefused()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            var share = new MediaShare();
            try
            {
                var gateway = new RegisteredCallbackPersistanceGateway(share, LoggerService.GetInstance());
                var persisted = new RegisteredCallback(Guid.NewGuid(), "https://localhost:1/persisted", new[] { "PatientType" }, false, 60, 3000, 8);
                gateway.PersistRegisteredCallback(persisted);

                var manager = new EntitySynchronisationManager(LoggerService.GetInstance(), gateway);
                Assert.True(manager.IsCallbackValid(persisted.Guid));

                var plain = await manager.TryRegisterCallback(new RegisterCallbackRequest("http://localhost:1/plain", new[] { "PatientType" }));
                Assert.False(plain.RegistrationSucceeded);
                Assert.Equal(Guid.Empty, plain.Guid);
                Assert.Contains("https", plain.Reason);

                var unreachable = await manager.TryRegisterCallback(new RegisterCallbackRequest("https://localhost:1/unreachable", new[] { "PatientType" }));
                Assert.False(unreachable.RegistrationSucceeded);
                Assert.Contains("Initial callback failed", unreachable.Reason);
                Assert.Single(gateway.LoadAll());

                manager.TryUnregisterCallback(persisted.Guid);
                Assert.False(manager.IsCallbackValid(persisted.Guid));
                Assert.Empty(gateway.LoadAll());
            }
            finally
            {
                Directory.Delete(Path.Combine(share.UncPath, "EntitySynchronisation"), true);
            }
        }
    }
}
