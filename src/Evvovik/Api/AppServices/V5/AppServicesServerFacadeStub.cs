/*
 * Sets up the V5 app services in the container when the server starts. Every ApiController
 * subclass in DefinedTypes is registered once per request and exposed as a web API host. A
 * discovery endpoint is published, and the device, synchronisation and temp-data managers are
 * registered as singletons; the persistence gateway is registered without a lifetime call.
 * Registration must come first: InitializeFacadeConsumers later resolves the eraser and
 * synchronisation manager, which only works once those types are registered.
 */
namespace Evvovik.Api.AppServices.V5 {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Common.Internal;
    using Device.Backend;
    using EntitySynchronisation.Backend;
    using Media;
    using VelnoLin.Common;
    using VelnoLin.Tools.Extensions.Communication;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.ServiceDiscovery;

    [FenterixFacadeContext(VelnoLin.Tools.Extensions.Modularity.ModuleExecutionContext.ServerAction)]
    internal class AppServicesServerFacadeStub : FenterixFacadeStub {
        public override void RegisterComponents(IFenterixContainer container) {
            var webApiRegistrar = container.Resolve<IWebApiRegistrar>();
            container.Resolve<IWebApiMetadata>();

            // Registers all ApiControllers
            var apiControllers = DefinedTypes.Where(typeInfo => typeInfo.IsSubclassOf(typeof(ApiController))).ToList();
            // The filtered list is built once with ToList, so the type scan runs a single time
            // before the loop.
            RegisterApiControllers(container, apiControllers, webApiRegistrar);

            // Makes the V5 service info findable through service discovery.
            container.RegisterDiscoveryServiceEndpoint<Discovery.AppServiceV5ServiceInfo>();

            container.Fluent(containerConfiguration => { containerConfiguration.RegisterType<DeviceRegistrationManager>().Singleton(); });
            container.Fluent(containerConfiguration => { containerConfiguration.RegisterType<DevicePersistenceGateway>(); });
            container.Fluent(containerConfiguration => { containerConfiguration.RegisterType<EntitySynchronisationManager>().Singleton(); });
            container.Fluent(containerConfiguration => { containerConfiguration.RegisterType<TempDataEraser>().Singleton(); });
        }

        /// <summary>
        /// Each controller type goes to both the container and the web API registrar, so the host
        /// can route to it and the container can construct it.
        /// </summary>
        private static void RegisterApiControllers(IFenterixContainer container, IEnumerable<TypeInfo> apiControllers, IWebApiRegistrar webApiRegistrar) {
            foreach (var apiController in apiControllers) {
                // Each lambda captures this per-iteration copy, so every deferred registration
                // gets the controller type of its own iteration.
                var closureCopy = apiController;
                // PerRequest gives each HTTP request its own controller instance along with its
                // injected dependencies.
                container.Fluent(containerConfiguration => { containerConfiguration.RegisterType(closureCopy).PerRequest(); });
                webApiRegistrar.RegisterWebApiHost(closureCopy);
            }
        }

        /// <summary>
        /// Records DTO metadata for each given type, asking deserialization to initialize null
        /// arrays. The false flag is passed through as it is.
        /// </summary>
        private static void RegisterTypesForArrayInitialization(IWebApiMetadata webApiMetadata, IEnumerable<Type> types) {
            foreach (var t in types)
                webApiMetadata.AddDtoMetadata(t, VelnoLin.Tools.Extensions.Communication.DeserializationBehavior.InitializeNullArrays, false);
        }

        /// <summary>
        /// Resolving these two singletons here builds them, and runs their constructors, during
        /// startup rather than on first use.
        /// </summary>
        public override void InitializeFacadeConsumers(IFenterixContainer container) {
            container.Resolve<TempDataEraser>();
            container.Resolve<EntitySynchronisationManager>();
        }

        /// <summary>
        /// Returns a thread-pool task with an empty body, so it completes almost at once. The given
        /// scheduler is not passed to Task.Run.
        /// </summary>
        public override Task InitializeFacadeConsumersAsync(IFenterixContainer container, TaskScheduler taskScheduler) =>
            Task.Run(() => {
                // intentionally left blank
            });
    }
}
