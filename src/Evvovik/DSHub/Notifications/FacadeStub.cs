/*
 * Registers this module's Web API controllers with the container and the Web API host.
 * RegisterComponents takes every type in DefinedTypes that derives from ApiController and passes
 * the list to RegisterApiControllers. For each controller, RegisterApiControllers adds a
 * per-request container registration and then registers the type as a web API host. Both consumer
 * initialization hooks do no work, and the async one returns an already completed task.
 */
using VelnoLin.Common;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;

namespace Evvovik.DSHub.Notifications
{
    [FenterixFacadeContext(ModuleExecutionContext.WorkServiceTask)]
    internal class FacadeStub : FenterixFacadeStub
    {
        public override void RegisterComponents(IFenterixContainer container)
        {
            var webApiRegistrar = container.Resolve<IWebApiRegistrar>();
            var webApiMetadata = container.Resolve<IWebApiMetadata>();

            // IsSubclassOf matches types derived from ApiController, directly or indirectly, but
            // not ApiController itself.
            var apiControllers = DefinedTypes.Where(typeInfo => typeInfo.IsSubclassOf(typeof(ApiController))).ToList();
            RegisterApiControllers(container, apiControllers, webApiRegistrar);
        }

        private static void RegisterApiControllers(IFenterixContainer container, IEnumerable<TypeInfo> apiControllers,
            IWebApiRegistrar webApiRegistrar)
        {
            foreach (var apiController in apiControllers)
            {
                // The lambda captures this local, so each registration uses the type from its own
                // iteration.
                var closureCopy = apiController;

                container.Fluent(containerConfiguration =>
                {
                    containerConfiguration
                        .RegisterType(closureCopy)
                        .PerRequest();
                });

                webApiRegistrar.RegisterWebApiHost(closureCopy);
            }
        }

        private static void RegisterTypesForArrayInitialization(IWebApiMetadata webApiMetadata, IEnumerable<Type> types)
        {
            // Each type gets InitializeNullArrays deserialization metadata.
            foreach (var type in types)
                webApiMetadata.AddDtoMetadata(type, DeserializationBehavior.InitializeNullArrays, false);
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
        }

        public override Task InitializeFacadeConsumersAsync(IFenterixContainer container, TaskScheduler taskScheduler)
        {
            return Task.CompletedTask;
        }
    }
}
