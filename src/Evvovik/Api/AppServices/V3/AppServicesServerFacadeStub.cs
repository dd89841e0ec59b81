/*
 * Handles server-side startup for the V3 app services. Every ApiController subclass among the
 * module's DefinedTypes is registered per request in the container and also registered as a web
 * API host. Every type in the V3 types namespace tree gets DTO metadata so that null arrays are
 * initialized on deserialization. RegisterComponents also adds a discovery endpoint and the device
 * and temp-data components. InitializeFacadeConsumers then resolves TempDataEraser, which can only
 * work after RegisterComponents has registered it. That call creates the singleton at startup
 * rather than on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using VelnoLin.Common;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.ServiceDiscovery;
using Evvovik.Api.AppServices.V3.Device.Backend;
using Evvovik.Api.AppServices.V3.Discovery;
using Evvovik.Api.AppServices.V3.Media;
using Evvovik.Api.AppServices.V3.Types.Configuration;

namespace Evvovik.Api.AppServices.V3
{
    [FenterixFacadeContext(ModuleExecutionContext.Server)]
    internal class AppServicesServerFacadeStub : FenterixFacadeStub
    {
        public override void RegisterComponents(IFenterixContainer container)
        {
            // Both services are resolved before anything is registered here, so they must already
            // be in the container when this method runs.
            var webApiRegistrar = container.Resolve<IWebApiRegistrar>();
            var webApiMetadata = container.Resolve<IWebApiMetadata>();

            var apiControllers = DefinedTypes.Where(it => it.IsSubclassOf(typeof(ApiController))).ToList();
            RegisterApiControllers(container, apiControllers, webApiRegistrar);
            // Marks every type of the V3 types (the namespace above the configuration types) for
            // clone-on-deserialize array initialization, not only types that controllers actually use.
            var typesNamespace = typeof(SiteConfigurationInfo).Namespace.Substring(0, typeof(SiteConfigurationInfo).Namespace.LastIndexOf('.'));
            // Suppose SiteConfigurationInfo lives in "X.Types.Configuration". Then typesNamespace
            // is "X.Types". Adding "." to both sides matches "X.Types" and "X.Types.Media" but not
            // "X.TypesOther". A type with no namespace becomes "." and is skipped.
            RegisterTypesForArrayInitialization(webApiMetadata, TypesLoadedHook.GetLoadableTypes(typeof(SiteConfigurationInfo).Assembly)
                .Where(type => (type.Namespace + ".").StartsWith(typesNamespace + ".")));

            container.RegisterDiscoveryServiceEndpoint<AppServiceV3ServiceInfo>();

            container.Fluent(c => c.RegisterType<DeviceRegistrationManager>().Singleton());
            container.Fluent(c => c.RegisterType<DevicePersistenceGateway>());
            container.Fluent(c => c.RegisterType<TempDataEraser>().Singleton());
        }

        private static void RegisterApiControllers(IFenterixContainer container,
            IEnumerable<TypeInfo> apiControllers,
            IWebApiRegistrar webApiRegistrar)
        {
            foreach (var apiController in apiControllers)
            {
                // The lambda captures this per-iteration copy, so each registration uses its own
                // controller type.
                var closureCopy = apiController;
                // A PerRequest lifetime gives each HTTP request its own controller instance.
                container.Fluent(c => c.RegisterType(closureCopy).PerRequest());
                webApiRegistrar.RegisterWebApiHost(closureCopy);
            }
        }

        private static void RegisterTypesForArrayInitialization(IWebApiMetadata webApiMetadata, IEnumerable<Type> types)
        {
            foreach (var type in types)
            {
                webApiMetadata.AddDtoMetadata(type, DeserializationBehavior.InitializeNullArrays, false);
            }
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
            container.Resolve<TempDataEraser>();
        }
    }
}
