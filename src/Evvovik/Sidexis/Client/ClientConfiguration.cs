using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Evvovik.Business.Import;
using Evvovik.Presentation.MediaManagement;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Export;
using Evvovik.Sidexis.Business.Common.Media;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Business.Common.PatientManagement;
using Evvovik.Sidexis.Business.Common.Printing;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Business.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Workflow;
using Evvovik.Sidexis.Business.KeyboardCommandManager;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspceNavigation;
using Evvovik.Sidexis.Presentation.Common.PatientSession;
using Evvovik.Sidexis.Presentation.Common.Reporting;
using Evvovik.Sidexis.Presentation.Common.Traybar;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Sidexis.Client
{
    /// <summary>
    /// What the client program adds to the configurations of its role and layer: the WPF application, which the shell's
    /// closable takes; the command line handler, one instance with which the modules register their commands while they
    /// initialize; once they all have, it runs the program's arguments. And the services of the Sidexis business and
    /// presentation parts that the client's modules resolve and no configuration registers (as WELVEZA's configuration
    /// registers them for its program). And the region adapters of the shell's elements, as the preview generator's
    /// configuration maps them. At its start it takes the server's packages.
    /// </summary>
    public class ClientConfiguration : FenterixBootstrapperConfigurationBase
    {
        private readonly RestRole _role;
        private readonly IEnumerable<string> _commandLine;

        public ClientConfiguration(RestRole role, IEnumerable<string> commandLine)
        {
            _role = role;
            _commandLine = commandLine;
        }

        public override void ConfigureContainer(IFenterixContainer container)
        {
            container.Fluent(c => c.RegisterSingletonInstance(Application.Current).SetRole<Application>());
            container.Fluent(c => c.RegisterType<CommandLineHandler>().SetRole<ICommandLineHandler>().SetRole<CommandLineHandler>().Singleton());

            container.Register<IUIDispatcherContext, UIDispatcherContext>();
            container.RegisterSingletonInstance<IFenterixFeatureInfo, FenterixFeatureInfo>();
            container.RegisterSingletonInstance<IApplicationFeatureInfoProvider, DefaultApplicationFeatureInfoProvider>();
            container.RegisterSingletonInstance<IKeyboardCommandDispatcher, KeyboardCommandDispatcher>();
            container.RegisterSingletonInstance<IWorkflowManager, WorkflowManager>();
            container.RegisterSingletonInstance<IKeyWorkflow, KeyWorkflow>();
            container.RegisterSingletonInstance<IImportFinishedRegistrar, ImportNotificationHandler>();
            container.RegisterSingletonInstance<IMediaSaver, MediaSaver>();
            container.Register<ISaveSessionInteractionHandler, SaveSessionInteractionHandler>();
            container.RegisterSingletonInstance<IExportPluginsFactory, ExportPluginsFactory>();
            container.RegisterSingletonInstance<IReportService, ReportService>();
            container.RegisterSingletonInstance<IMediaWorkspaceNavigationRegistrar, MediaWorkspaceNavigationRegistrar>();
            container.RegisterSingletonInstance<IPatientManagementEventReceiver, PatientManagementEventReceiver>();
            container.RegisterSingletonInstance<ISidexisMediaFrameFactory, SidexisMediaFrameFactory>();
            container.RegisterSingletonInstance<IViewsetChangedBroker, ViewsetChangedBroker>();
            // The Sidexis HIPAA configuration, which the patient module's HIPAA controller, the print reports and the API
            // read and write: one instance under both roles (as the options manager's and the migration's configurations).
            container.Fluent(c => c.RegisterType<Evvovik.Sidexis.Business.Common.Configuration.PatientManagement.HipaaConfigurationModel>()
                .SetRole<Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.IHipaaConfigurationGateway>()
                .SetRole<Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.IHipaaConfigurationWriter>().Singleton());
            // A mapper keeps what it mapped for the way back: each workspace has its own.
            container.Register<IMediaFrameVolProjectionMapper, MediaFrameVolProjectionMapper>();
            container.Register<IMediaManagementViewModelFactory, MediaManagementViewModelFactory>();
            container.Register<IMediaManagementViewFactory, MediaManagementViewFactory>();
            container.Register<IMediaManagementView, MediaManagementView>();
            container.Register<IMediaGallery, MediaGallery>();
            container.Register<IMediaGalleryViewModel, MediaGalleryViewModel>();
            container.Register<ISessionGallery, SessionGallery>();
            container.Register<ISessionGalleryViewModel, SessionGalleryViewModel>();
            // The tray icon of a V1/V2 plug-in (IViewService.RegisterTrayIcon), which the layout manager creates.
            container.Register<ICommandTraybarItemView, CommandTraybarItemView>();
            container.Register<ICommandTraybarItemViewModel, CommandTraybarItemViewModel>();
            // The Sidexis widget order, one instance: the rule that the toolbars read and to which a V1/V2 plug-in's widget
            // registrar adds the order hints of its widgets.
            container.Fluent(c => c.RegisterType<SidexisWidgetOrderRule>().SetRole<IWidgetOrderRule>().SetRole<ISidexisWidgetOrderRule>().Singleton());
            // The printer gateway of a V2 plug-in prints a bitmap on a Windows printer and lists the DICOM printers beside them.
            container.Register<IBitmapPrinter, BitmapPrinter>();
            container.RegisterSingletonInstance<ISidicomPrintService, SidicomPrintService>();
            // One instance: ConfigureRegionAdapterMappings maps it for the dock hosts.
            container.RegisterSingletonInstance<IDockHostAdapter, DockHostAdapter>();

            ConfigureServerConnection(container);
        }

        /// <summary>
        /// The client's services of its server in its role (no WPF type among them): the server's services that no other
        /// configuration registers and the notification services.
        /// </summary>
        public void ConfigureServerConnection(IFenterixContainer container)
        {
            // The server's patient data service, which the standalone server registers in-process, through its WCF proxy
            // (the server program hosts it under this name).
            if (_role == RestRole.ClientServer)
            {
                // The server program's HTTP listener under Mono closes a connection idle for 15 s, so a call sent on one just
                // then finds it closed (ReceiveFailure): the client lets its idle connections go before that.
                System.Net.ServicePointManager.MaxServicePointIdleTime = 10000;
                container.RegisterClientProxy<IPatientDataService>("patientDataService");
                // The package service of the client package manager, which V2's client facade stub takes.
                container.RegisterClientProxy<VelnoLin.Common.PackageDeployment.IPackageService>("packageService");
                // The notification managers send to and receive from the server's notification hub (SignalR), below the app
                // services' root, in place of the essential layer's silent sender and receiver.
                var configuration = VelnoLin.Tools.Configuration.ServiceConsumerConfiguration.GetInstance();
                var hub = $"{configuration.AppServicesHttpTransport}://{configuration.Server}:{configuration.AppServicesPort}/{configuration.AppServicesUrlRoot.Trim('/')}/";
                container.Fluent(c => c.Register<VelnoLin.Services.NotificationService.Contracts.INotificationSender>(() => new VelnoLin.Services.NotificationService.Client.NotificationSender(
                    hub, container.Resolve<VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService>())).Singleton());
                container.Fluent(c => c.Register<VelnoLin.Services.NotificationService.Contracts.INotificationReceiver>(() => new VelnoLin.Services.NotificationService.Client.NotificationReceiver(
                    hub, container.Resolve<VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService>())).Singleton());
            }
            else
            {
                // In-process, the notification managers send to and receive from each other (VelnoLin.Services.NotificationService.Standalone's pair).
                container.Fluent(c => c.RegisterType<VelnoLin.Services.NotificationService.Standalone.StandaloneNotificationReceiver>()
                    .SetRole<VelnoLin.Services.NotificationService.Standalone.StandaloneNotificationReceiver>().SetRole<VelnoLin.Services.NotificationService.Contracts.INotificationReceiver>().Singleton());
                container.RegisterSingletonInstance<VelnoLin.Services.NotificationService.Contracts.INotificationSender, VelnoLin.Services.NotificationService.Standalone.StandaloneNotificationSender>();
            }

            // The modules' and the in-process API's (V1/V2) notification client, over those notification sender and receiver
            // (the SLIDA inbox's patient notifications), as the server's API tells and hears through its own.
            container.Fluent(c => c.RegisterType<VelnoLin.Services.NotificationService.Legacy.NotificationClient>()
                .SetRole<INotificationClient>().SetRole<INotificationSender>().Singleton());
        }

        /// <summary>
        /// The adapters through which the bootstrapper creates the regions that the shell's elements name.
        /// </summary>
        public override void ConfigureRegionAdapterMappings(IFenterixContainer container, IFenterixRegionAdapterMappings mappings)
        {
            mappings.RegisterMapping(typeof(DockHost), container.Resolve<IDockHostAdapter>().ToRegionAdapter());
            mappings.RegisterMapping(typeof(ContentControl), container.Resolve<FenterixContentControlRegionAdapter>().ToRegionAdapter());
            mappings.RegisterMapping(typeof(ItemsControl), container.Resolve<FenterixItemsControlRegionAdapter>().ToRegionAdapter());
            mappings.RegisterMapping(typeof(Selector), container.Resolve<FenterixSelectorRegionAdapter>().ToRegionAdapter());
        }

        /// <summary>
        /// Before the plug-ins load (the API's client stubs load them as the modules initialize), the client takes the
        /// server's packages into its package folder, where V2's stub looks for them (as WELVEZA's start does).
        /// </summary>
        public override void InitializeComponents(IFenterixContainer container)
        {
            container.Resolve<IClientPackageManager>().CheckServerForPackageUpdates();
        }

        /// <summary>
        /// The bootstrapper calls this after every module has initialized.
        /// </summary>
        public override void InitializeModules(IFenterixContainer container)
        {
            container.Resolve<CommandLineHandler>().Execute(_commandLine);
        }
    }
}
