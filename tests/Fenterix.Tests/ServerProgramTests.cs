using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using Microsoft.Practices.Unity;
using VelnoLin.Common;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Services.Host;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Services.NotificationService.Legacy;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The hosting's listeners and WCF hosts run apart from the other tests, as the locking service's do.
    /// </summary>
    [CollectionDefinition(nameof(ServerProgramTests), DisableParallelization = true)]
    public class ServerProgramCollection
    {
    }

    /// <summary>
    /// The server program's hosting: what the facade stubs registered with the server's registrars is served over HTTP
    /// on the ports of the service consumer configuration, below the app services' URL root.
    /// </summary>
    [Collection(nameof(ServerProgramTests))]
    public class ServerProgramTests
    {
        [Fact]
        public void TheV3EntryPointAnswersOverHttpOnTheAppServicesPort()
        {
            using (var hosting = StartHosting())
            using (var client = new HttpClient())
            {
                var answer = client.GetAsync(hosting.Prefixes[0] + "v3").Result;

                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                Assert.Contains("App Services V3", answer.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// The locking service that the server program hosts over WCF on the data-services port: through the code's own
        /// client proxy, a lock that one session holds is refused to another until the first releases it.
        /// </summary>
        [Fact]
        public void ALockTakenThroughTheHostedLockingServiceIsRefusedToASecondHolder()
        {
            using (var hosting = StartHosting())
            {
                var address = hosting.ServiceAddresses.Single(uri => uri.AbsolutePath.EndsWith("/lockingService"));
                var endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(ILockingService)), new BasicHttpBinding(), new EndpointAddress(address));
                var locking = new WcfClientProxyGenerator(LoggerService.GetInstance()).Create(new ServiceMetadata<ILockingService>(), endpoint);
                var resource = new[] { Guid.NewGuid().ToString() };

                Assert.True(locking.AcquireSafe("first", resource, "first", false).Single().Success);
                Assert.False(locking.AcquireSafe("second", resource, "second", false).Single().Success);
                locking.Release("first", resource);
                Assert.True(locking.AcquireSafe("second", resource, "second", false).Single().Success);
            }
        }

        /// <summary>
        /// The facade stubs of the server's other execution contexts come from the library itself, as the API
        /// configuration finds its own: the WorkServiceTask stub hands on the DS-Hub notification controller, and the
        /// server's execution context stays the container's.
        /// </summary>
        [Fact]
        public void TheStubsOfTheOtherServerContextsAreLoadedFromTheLibrary()
        {
            var container = new FenterixContainer(new UnityContainer());
            var registrar = new WebApiRegistrar();
            container.Fluent(c => c.RegisterSingletonInstance(registrar).SetRole<IWebApiRegistrar>().SetRole<IWebApiMetadata>());
            var server = new ServerContext();
            container.RegisterSingletonInstance<IExecutionContext>(server);

            new ServerProgramConfiguration(ModuleExecutionContext.WorkServiceTask).InitializeModules(container);

            Assert.Equal(new[] { "Evvovik.DSHub.Notifications.NotificationController" }, registrar.WebApiServiceHostInfos.Select(info => info.ControllerType.FullName));
            Assert.Same(server, container.Resolve<IExecutionContext>());
        }

        /// <summary>
        /// The server's hosting on free ports of this machine, over what the V3 stub registered with the server role's
        /// registrars and what the server program's configuration registers (its WCF hosts among them).
        /// </summary>
        private static ServerHosting StartHosting()
        {
            var configuration = ServiceConsumerConfiguration.GetInstance();
            configuration.AppServicesPort = FreePort();
            configuration.SecuredAppServicesPort = FreePort();
            configuration.HighSecuredAppServicesPort = FreePort();
            configuration.SecuredDataServicesPort = FreePort();
            configuration.DataServicesPort = FreePort();
            configuration.SecuredAppServicesHttpTransport = configuration.SecuredDataServicesHttpTransport = configuration.HttpTransport = "http";

            var container = new FenterixContainer(new UnityContainer());
            container.Fluent(c => c.RegisterType<WebApiRegistrar>().SetRole<IWebApiRegistrar>().SetRole<IWebApiMetadata>().Singleton());
            container.RegisterSingletonInstance<IServiceHostRegistrar, ServiceHostRegistrar>();
            container.RegisterSingletonInstance<IDataServicesRegistrar, DataServicesRegistrar>();
            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            container.Fluent(c => c.RegisterSingletonInstance(new VelnoLin.Data.Services.ProvisioningService()).SetRole<IProvisioningService>());
            container.Fluent(c => c.RegisterSingletonInstance(new NotificationServiceFacade(new LegacyNotificationManager(LoggerService.GetInstance(), TimeSpan.FromSeconds(30))))
                .SetRole<INotificationService>());
            var program = new ServerProgramConfiguration();
            program.ConfigureContainer(container);
            program.InitializeComponents(container);
            ((FenterixFacadeStub) Activator.CreateInstance(typeof(FenterixFacadeStub).Assembly.GetType("Evvovik.Api.AppServices.V3.AppServicesServerFacadeStub", true), true))
                .RegisterComponents(container);

            var hosting = new ServerHosting(container);
            hosting.Start();
            return hosting;
        }

        private sealed class ServerContext : IExecutionContext
        {
            public ModuleExecutionContext ExecutionContext => ModuleExecutionContext.Server;

            public ModuleFilter ModuleFilter { get; } = ModuleFilter.CreateAndConfigureBySection();
        }

        private static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }
    }
}
