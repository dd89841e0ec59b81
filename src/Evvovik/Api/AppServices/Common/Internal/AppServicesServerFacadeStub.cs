/*
 * Wires this module's Web API controllers and the network device image provider into the
 * container. RegisterComponents finds the ApiController subclasses among DefinedTypes, registers
 * each per request and as a Web API host, then registers NetworkDeviceImageProvider as a
 * singleton. InitializeFacadeConsumers resolves that provider once, which runs its constructor and
 * creates its folder if it is missing. The async hook runs an empty task.
 */
using VelnoLin.Common;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Modularity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace Evvovik.Api.AppServices.Common.Internal
{
    [FenterixFacadeContext(ModuleExecutionContext.AppServices)]
    internal class AppServicesServerFacadeStub : FenterixFacadeStub
    {
        /// <inheritdoc />
        public override void RegisterComponents(IFenterixContainer container)
        {
            var webApiRegistrar = container.Resolve<IWebApiRegistrar>();

            // IsSubclassOf matches both direct and indirect subclasses but not ApiController
            // itself.
            var apiControllers = DefinedTypes.Where(typeInfo => typeInfo.IsSubclassOf(typeof(ApiController))).ToList();

            RegisterApiControllers(container, apiControllers, webApiRegistrar);

            container.Fluent((containerConfiguration) =>
            {
                containerConfiguration.RegisterType<NetworkDeviceImageProvider>().Singleton();
            });
        }

        private static void RegisterApiControllers(IFenterixContainer container, IEnumerable<TypeInfo> apiControllers, IWebApiRegistrar webApiRegistrar)
        {
            foreach (var apiController in apiControllers)
            {
                // The lambda below captures this per-iteration local.
                var closureCopy = apiController;

                // A per-request lifetime gives each request its own controller instance, because a
                // controller holds per-request state such as Request.
                container.Fluent(containerConfiguration => containerConfiguration.RegisterType(closureCopy)
                    .PerRequest());

                // Container registration and host registration happen for the same type in each
                // pass, so every discovered controller gets both.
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
            container.Resolve<NetworkDeviceImageProvider>();
        }

        /// <inheritdoc />
        public override Task InitializeFacadeConsumersAsync(IFenterixContainer container, TaskScheduler taskScheduler)
        {
            return Task.Run(() =>
            {
            });
        }
    }
}
