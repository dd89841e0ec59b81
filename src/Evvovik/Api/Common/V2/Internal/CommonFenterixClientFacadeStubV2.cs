/*
 * Two facade stubs configure a dependency-injection container for the API, one for client
 * execution contexts and one for the server context. The client stub registers its services,
 * starts the remote event source, merges a style dictionary into the WPF application resources and
 * installs an accordion factory. It then finds client stub types in "*Module.dll" assemblies,
 * filters them by module name, and queues a stage callback. In that callback all stubs register,
 * then all wire, then all activate, and the export, view filter and workspace registrars start
 * last. The server stub registers the few services that migration steps take, finds migration
 * stubs, and hands a synchronous and an asynchronous migration delegate to the migration worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Common;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Presentation.Controls;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Common.V2.Acquisition;
using Evvovik.Api.Common.V2.CoreServices;
using Evvovik.Api.Common.V2.Device;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Export;
using Evvovik.Api.Common.V2.Finding;
using Evvovik.Api.Common.V2.Internal.Acquisition;
using Evvovik.Api.Common.V2.Internal.CoreServices;
using Evvovik.Api.Common.V2.Internal.Device;
using Evvovik.Api.Common.V2.Internal.DomainModel;
using Evvovik.Api.Common.V2.Internal.Export;
using Evvovik.Api.Common.V2.Internal.Finding;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.Internal.MediaFrame;
using Evvovik.Api.Common.V2.Internal.MediaWorkspace;
using Evvovik.Api.Common.V2.Internal.Metadata;
using Evvovik.Api.Common.V2.Internal.Printing;
using Evvovik.Api.Common.V2.Internal.Rendering;
using Evvovik.Api.Common.V2.Internal.RemoteControl;
using Evvovik.Api.Common.V2.Internal.Runtime;
using Evvovik.Api.Common.V2.Internal.ServerMigration;
using Evvovik.Api.Common.V2.Internal.Settings;
using Evvovik.Api.Common.V2.Internal.Shell;
using Evvovik.Api.Common.V2.Internal.ToolsArea;
using Evvovik.Api.Common.V2.Internal.ViewFilter;
using Evvovik.Api.Common.V2.Internal.Widgets;
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.Printing;
using Evvovik.Api.Common.V2.Rendering;
using Evvovik.Api.Common.V2.RemoteControl;
using Evvovik.Api.Common.V2.Runtime;
using Evvovik.Api.Common.V2.ServerMigration;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.Internal.ContainerWrapping;
using Evvovik.Api.Common.V2.Internal.MediaFrame.Splines;
using Evvovik.Api.Common.V2.Internal.MediaSession;
using Evvovik.Api.Common.V2.Internal.ToolsArea.ToolsSections;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.MediaFrame.Splines;
using Evvovik.Api.Common.V2.MediaSession;
using Evvovik.Api.Common.V2.MediaWorkspace;
using Evvovik.Api.Common.V2.Metadata;
using Evvovik.Api.Common.V2.ToolsArea;
using Evvovik.Api.Common.V2.UiControls;
using Evvovik.Api.Common.V2.ViewFilter;
using Evvovik.Api.Common.V2.Widgets;
using ApplicationEvents = Evvovik.Api.Common.V2.Internal.Shell.ApplicationEvents;

namespace Evvovik.Api.Common.V2.Internal
{
    /// <summary>
    /// Module stub providing the client functionalities of the API.
    /// </summary>
    [FenterixFacadeContext(ModuleExecutionContext.XrayEmbedded, ModuleExecutionContext.XrayStandalone)]
    internal class CommonFenterixClientFacadeStubV2 : FenterixFacadeStub
    {
        /// <summary>
        /// Receives the directory of every discovered stub assembly so the runtime can probe those
        /// folders when loading assemblies.
        /// </summary>
        private readonly IProbingRegistrar _probingRegistrar;

        public CommonFenterixClientFacadeStubV2(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        #region Implementation of IFenterixFacadeStub

        public override void RegisterComponents(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<IRuntimeRegistrar, RuntimeRegistrar>();


            container.Register<ILoggerFactory, LoggerFactory>();
            container.Register<IViewService, ViewService>();
            container.Register<IWidgetRegistrar, WidgetRegistrar>();
            // Registered under its concrete type as a singleton, so everyone who resolves the pool
            // shares one list of widget configurations.
            container.RegisterSingletonInstance<WidgetConfigurationPool>();
            container.Register<ISettingsGateway, SettingsGateway>();
            container.RegisterSingletonInstance<IMediaDescriptorRegistrar, MediaDescriptorRegistrar>();
            container.RegisterSingletonInstance<IMediaDescriptorService, MediaDescriptorService>();
            container.RegisterSingletonInstance<ISettingsRegistrar, SettingsRegistrar>();
            container.RegisterSingletonInstance<IToolsAreaRegistrar, ToolsAreaRegistrar>();
            container.RegisterSingletonInstance<ISystemToolsSections, SystemToolsSections>();
            container.RegisterSingletonInstance<IApplicationEvents, ApplicationEvents>();
            container.RegisterSingletonInstance<IUserGateway, UserGateway>();
            container.RegisterSingletonInstance<IRemoteController, RemoteController>();
            container.RegisterSingletonInstance<ILegacyRemoteEventSource, LegacyRemoteEventSource>();
            container.RegisterSingletonInstance<IRasterImageImporter, RasterImageImporter>();


            container.RegisterSingletonInstance<IApplicationState, ApplicationState>();
            container.RegisterSingletonInstance<IUserInputController, UserInputController>();
            container.RegisterSingletonInstance<IWorkspaceRegistrar, WorkspaceRegistrar>();
            // Registering under both the interface and the concrete type lets consumers resolve
            // the factory either way.
            container.Fluent(c => c.RegisterType<WorkspaceFactory>().SetRole<IWorkspaceFactory>().SetRole<WorkspaceFactory>());
            container.Register<ISystemSettingsService, SystemSettingsService>();
            container.Register<ISystemSettings, SystemSettings>();
            container.Register<ISiteInfo, SiteInfo>();
            container.Register<IDentalInfo, DentalInfo>();
            container.Register<IHipaaInfo, HipaaInfo>();
            container.Register<ILanguageInfo, LanguageInfo>();
            container.Register<LoadedMediaFrameFactory>();
            container.Register<PrototypeWorkspaceModel>();
            container.Register<WrappingWorkspaceModel>();
            container.RegisterSingletonInstance<ILockManager, LockManager>();
            container.Register<MediaContainerFactory>();
            container.Register<MediaFrameSnapshotConverter>();
            container.Register<IMediaSessionGateway, MediaSessionGateway>();
            container.Register<IMediaFrameRenderer, MediaFrameRenderer>();
            container.Register<MediaFrameHelper>();
            container.Register<IFindingGateway, FindingGateway>();
            container.Register<IMediaFrameForFindingFactory, MediaFrameForFindingFactory>();
            container.Register<ISplineAdapter, SplineAdapter>();
            container.Register<IReportExportGateway, ReportExportGateway>();

            container.Register<IPrinterGateway, PrinterGateway>();

            container.Register<IControlFactory, ControlFactory>();
            container.RegisterSingletonInstance<IViewFilterRegistrar, ViewFilterRegistrar>();

            container.Fluent(c => c.RegisterType<WrappingDeviceModelDiArgs>());
            container.Fluent(c => c.RegisterType<DeviceRegistrar>().SetRole<IDeviceRegistrar>().Singleton());

            // The registrar gets a delegate, not a registrar instance, so each invocation builds a
            // fresh ServiceRegistrar over this same container.
            container.RegisterSingletonInstance<IRuntimeServiceRegistrar>(
                new RuntimeServiceRegistrar(() => new ServiceRegistrar(container)));

            // Scoped lifetime, unlike the singletons around it.
            container.Fluent(c => c.RegisterType<NotificationClientAdapter>().SetRole<INotificationClient>().Scoped());

            container.Fluent(c => c.RegisterType<NamespaceRepositoryAdapter>().SetRole<INamespaceLocator>().SetRole<INamespaceDefiner>());
            // Also registered under its concrete type because StartComponents resolves
            // ExportRegistrar directly to call RegisterExportPlugins.
            container.Fluent(c => c.RegisterType<ExportRegistrar>().SetRole<ExportRegistrar>().SetRole<IExportRegistrar>().Singleton());


            // Take care to autostart the remote event source to capture remote events
            container.Resolve<ILegacyRemoteEventSource>();

            // The accordion factory reads resources each time it runs, not when it is assigned, so
            // it depends on the resources present at that later point.
            MergeStylesWithAppResources();
            WrapAccordionControl();
        }

        private static void MergeStylesWithAppResources()
        {
            // Needs a running WPF application, because Application.Current is dereferenced. The
            // pack URI loads the XAML dictionary from the component assembly named in the URI.
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Fenterix;component/Evvovik.Api.Common.V2.Internal/Resources/Styles.xaml")
            });
        }

        private static void WrapAccordionControl()
        {
            // InnerControlFactory is a static property, so this replaces the inner control for
            // every AccordionControl created afterwards in the process. A key missing from the
            // resources yields null, and a resource of the wrong type throws InvalidCastException
            // at creation time.
            AccordionControl.InnerControlFactory = () => new Accordion()
            {
                ItemContainerStyle = (Style)Application.Current.Resources["Sidexis_ToolBarAccordionItemContainerStyle"],
                ItemHeaderTemplate = (DataTemplate)Application.Current.Resources["CommonApiV2_ToolbarHeaderTemplate"]
            };
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
            // The execution context supplies the ModuleFilter that decides which discovered module
            // stubs are kept.
            var execContext = container.Resolve<IExecutionContext>();

            var packageManager = container.Resolve<IClientPackageManager>();

            // Two folders are searched: this assembly's folder and the package deployment path.
            // The name filter runs on the assembly file name before LoadReflectedType, so only
            // modules that pass are loaded, and ToList runs the whole query once.
            var discoveredStubTypes = FindClientStubTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location)))
                .Concat(FindClientStubTypes(new DirectoryInfo(packageManager.GetDeploymentPath())))
                .Where(it => ShallApiBeLoaded(it.Assembly.FileName, execContext.ModuleFilter))
                .Select(it => it.LoadReflectedType())
                .ToList();

            // Distinct keeps a folder that holds several stub assemblies from being added more
            // than once.
            foreach (var directory in discoveredStubTypes.Select(it => Path.GetDirectoryName(it.Assembly.Location)).Distinct().ToList())
            {
                _probingRegistrar.AddProbingPath(directory);
            }

            // Stubs are resolved through the container so their constructor dependencies are
            // injected. They are built now, but they are used only inside the stage callback
            // below.
            var clientStubs = discoveredStubTypes.Select(it => (IGenericClientStub) container.Resolve(it)).ToList();

            // Nothing in the lambda runs here. It is queued with the initialization service and
            // runs when that stage is reached.
            container.Resolve<IModuleInitializationService>().RegisterForStage(
                GetType(),
                null,
                null,
                c =>
                {
                    foreach (var stub in clientStubs)
                    {
                        // Each stub gets its own ServiceRegistrar. Its registrations are committed
                        // to the container by Apply before the next stub starts.
                        var registrar = new ServiceRegistrar(container);
                        stub.RegisterComponents(registrar);
                        registrar.Apply();
                    }

                    // One locator over the container serves both the wiring and the activation
                    // passes for all stubs.
                    var locator = new ServiceLocator(container);

                    // The passes are kept as separate loops. Every stub has registered before any
                    // stub wires, and every stub has wired before any activates, so a stub can
                    // resolve services that another stub registered, whatever the list order.
                    foreach (var stub in clientStubs)
                    {
                        stub.WireComponents(locator);
                    }

                    foreach (var stub in clientStubs)
                    {
                        stub.ActivateComponents(locator);
                    }

                    // Runs only after every stub has activated. This lets export plugins, view
                    // filters and workspaces see everything the module stubs contributed.
                    StartComponents(container);
                },
                null);

        }

        private static IEnumerable<LoadedTypeDefinition> FindClientStubTypes(DirectoryInfo searchDir)
        {
            // Only assemblies whose names match "*Module.dll" are searched, and only types
            // implementing IGenericClientStub are returned.
            return TypeFinderHelper.FindReflectedTypes(
                searchDir,
                true,
                "*Module.dll",
                typeof (IGenericClientStub),
                AssemblyMatchMode.AssemblyNamePattern);
        }

        /// <summary>
        /// This decides from a module assembly's file name, without its extension, whether the
        /// module's stub is loaded. IncludeAllProbedModules lets every module through, IncludeNamedModules lets
        /// through only the listed names, and ExcludeNamedModules lets through everything except the listed names. Any
        /// other mode throws.
        /// </summary>
        private static bool ShallApiBeLoaded(string assemblyFileName, ModuleFilter moduleFilter)
        {
            var filterCfg = moduleFilter.GetConfiguration();
            switch (filterCfg.ModuleFilterMode)
            {
                case ModuleFilterMode.IncludeAllProbedModules:
                {
                    // With IncludeAllProbedModules nothing is filtered at this point, so every discovered
                    // module passes.
                    return true;
                }
                case ModuleFilterMode.IncludeNamedModules:
                {
                    // The comparison uses the file name without its extension, e.g.
                    // "ReportModule.dll" is checked as "ReportModule".
                    return filterCfg.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                }
                case ModuleFilterMode.ExcludeNamedModules:
                {
                    return
                        !filterCfg.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                }
                default:
                    // The exception surfaces from the ToList in InitializeFacadeConsumers, so no
                    // client stub is loaded.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void StartComponents(IFenterixContainer container)
        {
            // Export plugins are registered first, then view filters, then the workspace registrar
            // is configured.
            container.Resolve<ExportRegistrar>().RegisterExportPlugins();
            container.Resolve<ViewFilterRegistrar>().RegisterFiltersInFenterix();
            container.Resolve<WorkspaceRegistrar>().Configure();
        }

        #endregion
    }


    /// <summary>
    /// Module stub providing the server-side functionalities of the API (server migration).
    /// </summary>
    [FenterixFacadeContext(ModuleExecutionContext.AxeosServer)]
    internal class CommonFenterixServerFacadeStubV2 : FenterixFacadeStub
    {
        /// <summary>
        /// Gets the directories of the discovered migration stub assemblies, as on the client side.
        /// </summary>
        private readonly IProbingRegistrar _probingRegistrar;

        public CommonFenterixServerFacadeStubV2(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        #region Implementation of IFenterixFacadeStub

        public override void RegisterComponents(IFenterixContainer container)
        {
            // Only the services that migration steps take as arguments are registered here, plus
            // the logger factory used to name their loggers.
            container.Register<ILoggerFactory, LoggerFactory>();
            container.Register<ISettingsGateway, SettingsGateway>();
            
            container.Fluent(c => c.RegisterType<NamespaceRepositoryAdapter>().SetRole<INamespaceLocator>().SetRole<INamespaceDefiner>());
            container.Fluent(c => c.RegisterType<DomainModelQueryService>().SetRole<IDomainModelQueryService>());
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
            // Unlike the client stub, this searches only this assembly's own folder, applies no
            // module filter, and looks for IServerMigrationStub implementations.
            var discoveredStubTypes = TypeFinderHelper
                .FindReflectedTypes(
                new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location)),
                true,
                "*Module.dll",
                typeof(IServerMigrationStub),
                AssemblyMatchMode.AssemblyNamePattern)
                .Select(it => it.LoadReflectedType())
                .ToList();

            foreach (var directory in discoveredStubTypes.Select(it => Path.GetDirectoryName(it.Assembly.Location)).Distinct().ToList())
            {
                _probingRegistrar.AddProbingPath(directory);
            }

            var serverMigrationStubs = discoveredStubTypes.Select(it => (IServerMigrationStub)container.Resolve(it)).ToList();

            // Logger for this facade stub, used for the start, finish and error lines of each
            // step.
            var logger = container.Resolve<ILoggerService>().GetLogger(GetType());

            // Two delegates are handed over, the first running the synchronous step and the second
            // the asynchronous step of every stub. When they are invoked is decided by the worker.
            container.Resolve<Sidexis.Business.Common.Contracts.Server.IServerMigrationWorker>().RegtisterMigration(
                () =>
                    {
                        foreach (var stub in serverMigrationStubs)
                        {
                            logger.Info("Starting synchronous server migration step:" + stub.GetType().FullName);
                            // The catch is inside the loop, so a failing stub is logged and the
                            // loop goes on with the next stub.
                            try
                            {
                                // Every argument is resolved from the container per stub. The
                                // logger is named after the stub's short type name, while the log
                                // lines here use its full name.
                                stub.MigrateMetadataSync(
                                    container.Resolve<ILoggerFactory>().GetLogger(stub.GetType().Name),
                                    container.Resolve<IDomainModelQueryService>(),
                                    container.Resolve<INamespaceDefiner>(),
                                    container.Resolve<INamespaceLocator>(),
                                    container.Resolve<ISettingsGateway>(),
                                    VelnoLin.Services.Core.ServiceGroupDescriptor.AppServicesBaseUrl);
                                logger.Info("Finished synchronous server migration step:" + stub.GetType().FullName);
                            }
                            catch (Exception ex)
                            {
                                logger.Error(
                                    string.Format(
                                        "Synchronous server migration step for stub {0} ended with errors.",
                                        stub.GetType().FullName),
                                    ex);
                            }

                        }
                    },
                () =>
                    {
                        // Same order and per-stub error handling as the synchronous pass, but
                        // calling MigrateMetadataAsync.
                        foreach (var stub in serverMigrationStubs)
                        {
                            logger.Info("Starting async server migration step:" + stub.GetType().FullName);

                            try
                            {
                                stub.MigrateMetadataAsync(
                                    container.Resolve<ILoggerFactory>().GetLogger(stub.GetType().Name),
                                    container.Resolve<IDomainModelQueryService>(),
                                    container.Resolve<INamespaceDefiner>(),
                                    container.Resolve<INamespaceLocator>(),
                                    container.Resolve<ISettingsGateway>(),
                                    VelnoLin.Services.Core.ServiceGroupDescriptor.AppServicesBaseUrl);
                                logger.Info("Finished async server migration step:" + stub.GetType().FullName);
                            }
                            catch (Exception ex)
                            {
                                logger.Error(
                                    string.Format(
                                        "Synchronous server migration step for stub {0} ended with errors.",
                                        stub.GetType().FullName),
                                    ex);
                            }

                        }
                    }
                );

        }

        #endregion
    }
}
