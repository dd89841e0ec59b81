/*
 * Wires the server side of the v2 app-services API into the container in the UI API context.
 * RegisterComponents exposes every ApiController subclass among the module's defined types as a
 * per-request web API host. It then publishes a discovery endpoint and registers the converters
 * and storage helpers the controllers depend on. After registration, InitializeFacadeConsumers
 * creates the eraser.
 */
using System.Linq;
using System.Web.Http;
using VelnoLin.Common;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.ServiceDiscovery;
using Evvovik.Api.AppServices.V2.Discovery;
using Evvovik.Api.AppServices.V2.Media;
using Evvovik.Api.AppServices.V2.Order;
using Evvovik.Api.AppServices.V2.Patients;
using Evvovik.Api.AppServices.V2.PrivateStorage;

namespace Evvovik.Api.AppServices.V2
{
    [FenterixFacadeContext(ModuleExecutionContext.EvvovikUiApi)]
    internal class AppServicesServerFacadeStub : FenterixFacadeStub
    {
        public override void RegisterComponents(IFenterixContainer container)
        {
            var webApiRegistrar = container.Resolve<IWebApiRegistrar>();
            var apiTypes = DefinedTypes.Where(it => it.IsSubclassOf(typeof (ApiController))).ToList();
            foreach (var apiType in apiTypes)
            {
                // Each lambda captures its own copy, so every registration gets the type of its
                // own iteration.
                var closureCopy = apiType;
                container.Fluent(c => c.RegisterType(closureCopy).PerRequest());
                webApiRegistrar.RegisterWebApiHost(closureCopy);
            }

            container.RegisterDiscoveryServiceEndpoint<AppServiceV2ServiceInfo>();

            container.Fluent(c => c.RegisterType<PatientConverter>().PerRequest());
            container.Fluent(c => c.RegisterType<OrderConverter>().PerRequest());
            container.Fluent(c => c.RegisterType<TempDataEraser>().Singleton());
            container.Fluent(c => c.RegisterType<VolumeEncoderQueue>().Singleton());
            container.Fluent(c => c.RegisterType<PrivateStore>());
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
            // Resolving the singleton here constructs it at initialisation instead of on first
            // use.
            container.Resolve<TempDataEraser>();
        }
    }
}
