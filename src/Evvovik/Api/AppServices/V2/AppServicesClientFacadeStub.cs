/*
 * Registers the client-side services for the app-services API when running in the UI client
 * context. It registers one AddressHelper, built around the composed service base address, and the
 * ServiceFacade type.
 */
using VelnoLin.Common;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Configuration;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.AppServices.V2.Client;

namespace Evvovik.Api.AppServices.V2
{
    [FenterixFacadeContext(ModuleExecutionContext.EvvovikUiClient)]
    internal class AppServicesClientFacadeStub : FenterixFacadeStub
    {
        public override void RegisterComponents(IFenterixContainer container)
        {
            var config = ServiceConsumerConfiguration.GetInstance();
            var serviceBaseAddress = string.Format("{0}://{1}:{2}/{3}", config.AppServicesHttpTransport, config.Server, config.AppServicesPort, config.AppServicesUrlRoot);
            container.Fluent(c => c.Register(() => new AddressHelper(serviceBaseAddress)).Singleton());
            container.Fluent(c => c.RegisterType<ServiceFacade>());
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
        }
    }
}
