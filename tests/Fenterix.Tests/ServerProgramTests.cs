using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Microsoft.Practices.Unity;
using VelnoLin.Common;
using VelnoLin.Services.Host;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.ServiceDiscovery;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The server program's hosting: what the facade stubs registered with the server's registrars is served over HTTP
    /// on the ports of the service consumer configuration, below the app services' URL root.
    /// </summary>
    public class ServerProgramTests
    {
        [Fact]
        public void TheV3EntryPointAnswersOverHttpOnTheAppServicesPort()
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
            container.Fluent(c => c.RegisterSingletonInstance(new Discovery()).SetRole<IDiscoveryServiceRegistrar>());
            container.Fluent(c => c.RegisterSingletonInstance(new VelnoLin.Data.Services.ProvisioningService()).SetRole<IProvisioningService>());
            ((FenterixFacadeStub) Activator.CreateInstance(typeof(FenterixFacadeStub).Assembly.GetType("Evvovik.Api.AppServices.V3.AppServicesServerFacadeStub", true), true))
                .RegisterComponents(container);

            using (var hosting = new ServerHosting(container))
            using (var client = new HttpClient())
            {
                hosting.Start();

                var answer = client.GetAsync(hosting.Prefixes[0] + "v3").Result;

                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                Assert.Contains("App Services V3", answer.Content.ReadAsStringAsync().Result);
            }
        }

        private static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        private sealed class Discovery : IDiscoveryServiceRegistrar
        {
            public void RegisterEndpointInfo(IEndpointInfoProvider endpointInfoProvider)
            {
            }
        }
    }
}
