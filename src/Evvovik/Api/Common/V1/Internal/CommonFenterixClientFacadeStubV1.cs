/*
 * Registers the shared API services in the container for the GUI and side-swipe contexts, then
 * prepares the client stubs found in module assemblies. InitializeFacadeConsumers scans the
 * "*Module.dll" assemblies beside this assembly and keeps those the module filter admits. It adds
 * their folders to the probing registrar and resolves each stub from the container. It then hands
 * a wire-up callback to the module initialization service, which runs every stub's register, wire
 * and activate steps as three separate passes.
 */
using System;
using System.IO;
using System.Linq;

using VelnoLin.Common;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Runtime;

using Evvovik.Api.Common.V1.Acquisition;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Api.Common.V1.Device;
using Evvovik.Api.Common.V1.DomainModel;
using Evvovik.Api.Common.V1.Internal.Acquisition;
using Evvovik.Api.Common.V1.Internal.ContainerWrapping;
using Evvovik.Api.Common.V1.Internal.CoreServices;
using Evvovik.Api.Common.V1.Internal.Device;
using Evvovik.Api.Common.V1.Internal.DomainModel;
using Evvovik.Api.Common.V1.Internal.Media;
using Evvovik.Api.Common.V1.Internal.MediaUi;
using Evvovik.Api.Common.V1.Internal.Metadata;
using Evvovik.Api.Common.V1.Internal.RemoteControl;
using Evvovik.Api.Common.V1.Internal.Runtime;
using Evvovik.Api.Common.V1.Internal.Settings;
using Evvovik.Api.Common.V1.Internal.Shell;
using Evvovik.Api.Common.V1.Media;
using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.RemoteControl;
using Evvovik.Api.Common.V1.Runtime;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.Api.Common.V1.Shell;
using Evvovik.Media;
using VelnoLin.Tools.Extensions.Container;
using Evvovik.Api.Common.V1.Internal.Media;
using ApplicationEvents = Evvovik.Api.Common.V1.Internal.Shell.ApplicationEvents;

namespace Evvovik.Api.Common.V1.Internal
{
    /// <summary>
    /// Marks the stub for the GuiApp and SideSwipeLoader execution contexts.
    /// </summary>
    [FenterixFacadeContextAttribute(ModuleExecutionContext.GuiApp, ModuleExecutionContext.SideSwipeLoader)]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal   class CommonFenterixClientFacadeStubV1 : FenterixFacadeStub
    {
        /// <summary>
        /// Receives the folder of each discovered module assembly in InitializeFacadeConsumers.
        /// </summary>
        private readonly IProbingRegistrar _probingRegistrar;

        public CommonFenterixClientFacadeStubV1(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        /// <summary>
        /// RegisterSingletonInstance registrations share one instance among all consumers, while
        /// plain Register calls use the container's default lifetime.
        /// </summary>
        public override void RegisterComponents(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<IRuntimeRegistrar, RuntimeRegistrar>();
            container.Register<ILoggerFactory, LoggerFactory>();
            container.Register<IViewService, ViewService>();
            container.Register<IWidgetRegistrar, WidgetRegistrar>();
            container.RegisterSingletonInstance<WidgetConfigurationPool>();

            container.Register<ISettingsGateway, SettingsGateway>();
            container.RegisterSingletonInstance<IMediaDescriptorRegistrar, MediaDescriptorRegistrar>();
            container.RegisterSingletonInstance<IMediaDescriptorService, MediaDescriptorService>();
            container.RegisterSingletonInstance<ISettingsRegistrar, SettingsRegistrar>();
            container.RegisterSingletonInstance<IApplicationEvents, ApplicationEvents>();
            container.RegisterSingletonInstance<IUserGateway, UserGateway>();
            container.RegisterSingletonInstance<IRemoteController, RemoteController>();
            container.RegisterSingletonInstance<ILegacyRemoteEventSource, LegacyRemoteEventSource>();
            container.RegisterSingletonInstance<IRasterImageImporter, RasterImageImporter>();
            container.RegisterSingletonInstance<IApplicationState, ApplicationState>();
            container.RegisterSingletonInstance<IUserInputController, UserInputController>();
            container.Register<ISystemSettingsService, SystemSettingsService>();
            container.Register<ISystemSettings, SystemSettings>();
            container.Register<ISiteInfo, SiteInfo>();
            container.Register<IDentalInfo, DentalInfo>();
            container.Register<IHipaaInfo, HipaaInfo>();
            container.Register<ILanguageInfo, LanguageInfo>();
            container.RegisterSingletonInstance<ILockManager, LockManager>();
            container.Register<MediaInfoFactory>();
            container.Register<MediaFrameFactory>();

            container.Fluent(c => c.RegisterType<WrappingDeviceModelDiArgs>());
            container.Fluent(c =>
                c.RegisterType<DeviceRegistrar>().SetRole<IDeviceRegistrar>().Singleton()
            );

            // The registrar gets a factory rather than a registrar, so each invocation builds a
            // new ServiceRegistrar over this same container. The registrar itself is registered as
            // an already built instance.
            var runtimeServiceRegistrar = new RuntimeServiceRegistrar(() => new ServiceRegistrar(container));
            container.RegisterSingletonInstance<IRuntimeServiceRegistrar>(runtimeServiceRegistrar);

            // A scoped role: the adapter's lifetime follows the container scope rather than being
            // one shared instance.
            container.Fluent(c =>
                c.RegisterType<NotificationClientAdapter>().SetRole<INotificationClient>().Scoped()
            );
            // One adapter type serves both namespace roles.
            container.Fluent(c =>
                c.RegisterType<NamespaceRepositoryAdapter>()
                    .SetRole<INamespaceLocator>()
                    .SetRole<INamespaceDefiner>()
            );

            // Resolving here creates the singleton during registration instead of at first use.
            // The returned instance itself is discarded.
            container.Resolve<ILegacyRemoteEventSource>();
        }

        public override void InitializeFacadeConsumers(IFenterixContainer container)
        {
            var context = container.Resolve<IExecutionContext>();
            // Searches the folder of this assembly for assemblies named like "*Module.dll" and
            // finds IGenericClientStub types declared in them.
            var typesFound = TypeFinderHelper.FindReflectedTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location)), true, "*Module.dll",
                typeof(IGenericClientStub), AssemblyMatchMode.DeclaredTypesOnly);
            
            // Compares the file name without extension against the filter. The query is lazy and
            // only runs when ToList is called on the next line.
            var filteredTypes = typesFound.Where(it => ShallApiBeLoaded(it.Assembly.FileName, context.ModuleFilter));
            var reflectedTypes = filteredTypes.Select(it => it.LoadReflectedType()).ToList();
            // Distinct means a folder that holds several stub assemblies is added as a probing
            // path only once.
            var folders = reflectedTypes.Select(it => Path.GetDirectoryName(it.Assembly.Location)).Distinct().ToList();
            folders.ForEach(it => _probingRegistrar.AddProbingPath(it));
            
            // Stubs are resolved through the container so their constructor dependencies are
            // injected. The cast throws if a resolved object is not an IGenericClientStub.
            var clientStubs = reflectedTypes.Select(it => (IGenericClientStub) container.Resolve(it)).ToList();

            // The three separate loops are needed for ordering. Every stub registers before any
            // stub wires, and all wiring ends before any activation. This lets one stub wire
            // against services that another stub registered.
            void WireUp(IFenterixContainer fenterixContainer)
            {
                foreach (var it in clientStubs)
                {
                    // Each stub gets its own registrar, and Apply runs right after that stub's
                    // RegisterComponents.
                    var registrar = new ServiceRegistrar(container);
                    it.RegisterComponents(registrar);
                    registrar.Apply();
                }

                // One locator over the container serves both the wiring pass and the activation
                // pass.
                var serviceLocator = new ServiceLocator(container);
                foreach (var it in clientStubs)
                {
                    it.WireComponents(serviceLocator);
                }

                foreach (var it in clientStubs)
                {
                    it.ActivateComponents(serviceLocator);
                }
            }

            var initializationService = container.Resolve<IModuleInitializationService>();
            
            // WireUp is not run here. It is only handed over as a stage callback keyed by this
            // stub's type.
            initializationService.RegisterForStage(GetType(), null, null, WireUp, null);
        }


        /// <summary>
        /// Example: with IncludeNamedModules and ModuleNames {"FooModule"}, the file
        /// "C:\m\FooModule.dll" becomes "FooModule" and the method returns true. With
        /// ExcludeNamedModules the same file returns false. Any other mode throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static bool ShallApiBeLoaded(string assemblyFileName, ModuleFilter moduleFilter)
        {
            var moduleFilterConfiguration = moduleFilter.GetConfiguration();
            switch (moduleFilterConfiguration.ModuleFilterMode)
            {
                case ModuleFilterMode.IncludeAllProbedModules:
                    return true;
                case ModuleFilterMode.IncludeNamedModules:
                    return moduleFilterConfiguration.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                case ModuleFilterMode.ExcludeNamedModules:
                    return !moduleFilterConfiguration.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
