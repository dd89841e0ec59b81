/*
 * Builds the client-side base address for the V3 app services from the consumer configuration,
 * registers a singleton AddressHelper created over that address, and registers ServiceFacade as a
 * plain type. InitializeFacadeConsumers does nothing.
 */
using VelnoLin.Common;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Evvovik.Api.AppServices.V3.Client;

namespace Evvovik.Api.AppServices.V3
{
    [FenterixFacadeContext(ModuleExecutionContext.Client)]
    internal class AppServicesClientFacadeStub : FenterixFacadeStub
    {
        public override void RegisterComponents(IFenterixContainer container)
        {
            var serviceConsumerConfiguration = ServiceConsumerConfiguration.GetInstance();
            var serviceBaseAddress = $"{serviceConsumerConfiguration.AppServicesHttpTransport}://{serviceConsumerConfiguration.Server}:{serviceConsumerConfiguration.AppServicesPort}/{serviceConsumerConfiguration.AppServicesUrlRoot}";

            // The lambda captures the address string computed above, so each AddressHelper the
            // container creates uses the same value.
            container.Fluent(c => c.Register(() => new AddressHelper(serviceBaseAddress)).Singleton());

            container.Fluent(c => c.RegisterType<ServiceFacade>());
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
        }
    }
}
