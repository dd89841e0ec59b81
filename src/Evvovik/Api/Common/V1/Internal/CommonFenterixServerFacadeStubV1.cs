/*
 * Prepares the application server side: it registers a few metadata and settings services, then
 * collects server migration stubs from the "*Module.dll" assemblies beside this assembly. Every
 * stub found is loaded with no module filter, its folder is added as a probing path, and the stub
 * is resolved from the container. Two callbacks go to the migration worker. One runs each stub's
 * synchronous migration and the other its asynchronous migration, with every step logged and each
 * stub's failure isolated.
 */
using System;
using System.IO;
using System.Linq;

using VelnoLin.Common;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Core;

using Evvovik.Api.Common.V1.CoreServices;

using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.Settings;

using Evvovik.Sidexis.Business.Common.Contracts.Server;
using Evvovik.Api.Common.V1.ServerMigration;
using Evvovik.Api.Common.V1.Internal.Metadata;
using Evvovik.Api.Common.V1.Internal.Settings;
using Evvovik.Api.Common.V1.Internal.CoreServices;
using Evvovik.Api.Common.V1.Internal.ServerMigration;

namespace Evvovik.Api.Common.V1.Internal
{
    [FenterixFacadeContextAttribute(ModuleExecutionContext.AppServer)]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class CommonFenterixServerFacadeStubV1 : FenterixFacadeStub
    {
        private readonly IProbingRegistrar _probingRegistrar;

        public CommonFenterixServerFacadeStubV1(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        /// <summary>
        /// Only the services the migration steps need are registered: logger factory, settings
        /// gateway, namespace roles and domain model queries.
        /// </summary>
        public override void RegisterComponents(IFenterixContainer container)
        {
            container.Register<ILoggerFactory, LoggerFactory>();
            container.Register<ISettingsGateway, SettingsGateway>();
            container.Fluent(c =>
                c.RegisterType<NamespaceRepositoryAdapter>()
                    .SetRole<INamespaceLocator>()
                    .SetRole<INamespaceDefiner>()
            );
            container.Fluent(c =>
                c.RegisterType<DomainModelQueryService>().SetRole<IDomainModelQueryService>()
            );
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
            var typesFound = TypeFinderHelper.FindReflectedTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location)), true, "*Module.dll",
                typeof(IServerMigrationStub), AssemblyMatchMode.DeclaredTypesOnly);
            
            // Unlike the client stub, no module filter is applied, so every matching type is
            // loaded.
            var reflectedTypes = typesFound.Select(it => it.LoadReflectedType()).ToList();
            var folders = reflectedTypes.Select(it => Path.GetDirectoryName(it.Assembly.Location)).Distinct().ToList();
            folders.ForEach(it => _probingRegistrar.AddProbingPath(it));
            
            // The stubs are resolved once here and reused by both migration callbacks.
            var serverMigrationStubs = reflectedTypes.Select(it => (IServerMigrationStub) container.Resolve(it)).ToList();
            var logger = container.Resolve<ILoggerService>().GetLogger(GetType());
            // The first delegate runs the synchronous migrations and the second the asynchronous
            // ones. The stubs run in list order in both.
            container.Resolve<IServerMigrationWorker>().RegtisterMigration(() =>
            {
                foreach (var it in serverMigrationStubs)
                {
                    logger.Info("Starting synchronous server migration step:" + it.GetType().FullName);
                    try
                    {
                        // The services are resolved at call time inside the loop. Each stub gets a
                        // logger named after its type's short name and the app services base URL.
                        it.MigrateMetadataSync(container.Resolve<ILoggerFactory>().GetLogger(it.GetType().Name), container.Resolve<IDomainModelQueryService>(),
                            container.Resolve<INamespaceDefiner>(), container.Resolve<INamespaceLocator>(), container.Resolve<ISettingsGateway>(),
                            ServiceGroupDescriptor.AppServicesBaseUrl);
                        logger.Info("Finished synchronous server migration step:" + it.GetType().FullName);
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed, so one failing stub does not stop
                        // the stubs after it.
                        logger.Error($"Synchronous server migration step for stub {it.GetType().FullName} ended with errors.", e);
                    }
                }
            }, () =>
            {
                foreach (var it in serverMigrationStubs)
                {
                    logger.Info("Starting async server migration step:" + it.GetType().FullName);
                    try
                    {
                        // The arguments are the same as in the synchronous step, and only the
                        // migration method called differs.
                        it.MigrateMetadataAsync(container.Resolve<ILoggerFactory>().GetLogger(it.GetType().Name), container.Resolve<IDomainModelQueryService>(),
                            container.Resolve<INamespaceDefiner>(), container.Resolve<INamespaceLocator>(), container.Resolve<ISettingsGateway>(),
                            ServiceGroupDescriptor.AppServicesBaseUrl);
                        logger.Info("Finished async server migration step:" + it.GetType().FullName);
                    }
                    catch (Exception e)
                    {
                        // As in the synchronous pass, a failure is logged and the loop goes on to
                        // the next stub.
                        logger.Error($"Async server migration step for stub {it.GetType().FullName} ended with errors.", e);
                    }
                }
            });
        }
    }
}
