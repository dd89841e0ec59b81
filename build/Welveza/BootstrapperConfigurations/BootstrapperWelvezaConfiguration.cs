/*
 * Sets up the dependency container and start-up steps for the WELVEZA server. Many UI, media and
 * shell contracts are bound to dummy types, while workflow, settings, security and RabbitMq-based
 * notification services get working implementations. At start-up, InitializeComponents resolves
 * the closable app and checks the server for package updates. It then blocks until the
 * notification managers are initialized, and that step relies on the managers registered in
 * ConfigureContainer. A connection-state subscription made during that step sets a static
 * lock-server flag once a server connection is reported.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Business.Model.UserIdleStateDetector;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Presentation.Shell.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Presentation.Exposure;
using Evvovik.Sidexis.Business.Common.Configuration.LegacyVoidPlugins;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.LegacyVoidPlugins;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Services;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Welveza;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Media;
using Evvovik.Sidexis.Business.KeyboardCommandManager;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;
using Evvovik.Sidexis.Security.Revocation;
using WELVEZA.ApplicationContext;
using WELVEZA.Converter;
using WELVEZA.Dummies;
using WELVEZA.Helper;
using WELVEZA.License;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

namespace WELVEZA.BootstrapperConfigurations
{
  /// <summary>
  /// Container and start-up setup for the WELVEZA server. Many UI-facing contracts are bound to
  /// dummy types so that shared components can be resolved without a real user interface.
  /// </summary>
  class BootstrapperWelvezaConfiguration : FenterixBootstrapperConfigurationBase
  {
    /// <summary>
    /// Hold the three notification managers resolved in InitializeNotificationManagersAsync. They
    /// are typed as object, so each use casts back to the matching interface.
    /// </summary>
    private object _notificationManager;
    private object _notificationReceivingManager;
    private object _notificationSendingManager;

    public override void ConfigureContainer(IFenterixContainer container)
    {
      // Registers the already running WPF Application object itself under the Application role,
      // rather than having the container construct one.
      container.Fluent(x => x.RegisterSingletonInstance(Application.Current).SetRole<Application>());
      container.Fluent(x => x.RegisterType<VelnoLin.WpfAppClosable>().Singleton().SetRole<IPatientClosable>());
      // MainWindow is registered once with singleton lifetime and two roles, as shell and as view
      // conductor.
      container.Fluent(x =>
          x.RegisterType<MainWindow>().SetRole<VelnoLin.Presentation.Shell.Contracts.IShell>().SetRole<IViewConductor>().Singleton());
      container.Fluent(x =>
          x.RegisterType<HipaaConfigurationGateway>().SetRole<IHipaaConfigurationGateway>()
              .SetRole<IHipaaConfigurationWriter>().Singleton());
      // This registration adds the IAppClosable role to WpfAppClosable alongside IPatientClosable,
      // again with singleton lifetime.
      container.Fluent(x =>
          x.RegisterType<VelnoLin.WpfAppClosable>().SetRole<IPatientClosable>().SetRole<IAppClosable>().Singleton());
      container.RegisterSingletonInstance<IUserIdleStateDetector, UserIdleStateDetector>();

      container.RegisterSingletonInstance<IViewRegistry, ViewRegistry>();
      container.RegisterSingletonInstance<IRegionMappingManager, RegionMappingManager>();
      container.RegisterSingletonInstance<IDockHostAdapter, DockHostAdapter>();

      container.RegisterSingletonInstance<IWorkflowManager, Business.WorkflowManager>();
      // From here the media, dialog, input, settings, widget, export and traybar contracts are
      // bound to dummy types. Components that depend on them can then be resolved on a server
      // without a real display.
      container.RegisterSingletonInstance<IImageRepoCacheController, ImageRepoCacheControllerDummy>();
      container.Register<Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.ISidexisMediaFrameFactory, SidexisMediaFrameFactoryDummy>();
      container.Register<IMediaFrameFactory, MediaFrameFactoryDummy>();
      container.Register<IViewsetRepository, ViewsetRepositoryDummy>();
      container.RegisterSingletonInstance<IFenterixFilterFactory<IFenterixDataFilterPlugin>, FenterixFilterFactoryDummy>();
      container.RegisterSingletonInstance<IMediaSaver, MediaSaver>();
      container.Register<IDialogService, DialogServiceDummy>();
      container.Register<IUserInputController, UserInputControllerDummy>();
      container.Register<ISettingsExplorerController, SettingsExplorerControllerDummy>();
      container.Register<IWidgetCatalogRegistration, WidgetCatalogRegistrationDummy>();
      container.Register<IExportPluginsFactory, ExportPluginsFactoryDummy>();
      container.Register<IDDRasterImageExportOptions, RasterImageExportConfigDummy>();
      container.Register<IMediaDisplayer, MediaDisplayerDummy>();
      container.RegisterSingletonInstance<ISettingsManager, SettingsManagerDummy>();
      container.RegisterSingletonInstance<IProgressOverlayView, ProgressOverlayViewDummy>();
      container.Register<ICommandWidgetVisualizationInfoFactory, CommandWidgetVisualizationInfoFactoryDummy>();
      container.Register<ICommandTraybarItemView, CommandTraybarItemViewDummy>();
      container.Register<ICommandTraybarItemViewModel, CommandTraybarItemViewModelDummy>();
      container.Register<ICommandTraybarItemModel, CommandTraybarItemModelDummy>();
      container.RegisterSingletonInstance<ILegacyVoidPluginRegistrar, LegacyVoidPluginRegistrar>();
      container.RegisterSingletonInstance<IKeyboardCommandDispatcher, KeyboardCommandDispatcher>();

      container.RegisterSingletonInstance<IPrintWorkflow, PrintWorkflowDummy>();

      container.RegisterSingletonInstance<IApplicationContext, WelvezaApplicationContext>();

      // Registers the notification manager, registry, sending manager and receiving manager, all
      // as singleton instances.
      RegisterNotificationAndEventSystem(container);

      container.RegisterSingletonInstance<ModelToExportableImageConverter>();


      container.RegisterSingletonInstance<IRevocationManager, RevocationManager>();

        // Registers a client-side proxy for IServerAliveService, keyed by the given name string.
        container.RegisterClientProxy<IServerAliveService>("serverAliveService");
        container.RegisterSingletonInstance<Business.WelvezaModel>();

      container.RegisterSingletonInstance<Business.WelvezaConfig>();
      container.RegisterSingletonInstance<Business.WelvezaInfo>();
      container.RegisterSingletonInstance<Business.WelvezaOutput>();
      container.RegisterSingletonInstance<Business.ApplicationController>();

      container.Register<WELVEZA.Helper.CmdLineParser>();

      container.Register<IUIDispatcherContext, UIDispatcherContext>();
      container.Register<IRegNoLicenseController, RegNoLicenseController>();
    }

    /// <summary>
    /// Puts all notification registrations in one place. The three managers registered here are the
    /// ones InitializeNotificationManagersAsync resolves and starts.
    /// </summary>
    private static void RegisterNotificationAndEventSystem(IFenterixContainer container)
    {
      container.RegisterSingletonInstance<INotificationManager, RabbitMqNotificationManager>();
      container.RegisterSingletonInstance<INotificationRegistry, VelnoLin.Services.Notifications.NotificationRegistry>();
      container.RegisterSingletonInstance<INotificationSendingManager, RabbitMqNotificationSendingManager>();
      container.RegisterSingletonInstance<INotificationReceivingManager, RabbitMqNotificationReceivingManager>();
    }

    public override void InitializeComponents(IFenterixContainer container)
    {
      // Resolving the closable app here makes the container create its singleton during start-up,
      // before later code asks for it.
      container.Resolve<VelnoLin.WpfAppClosable>();
      container.Resolve<IClientPackageManager>().CheckServerForPackageUpdates();
      // Task.Run moves the async initialization onto a thread-pool thread, and the caller then
      // blocks with no timeout and no cancellation. Because the awaits inside use
      // ConfigureAwait(false), they do not need to resume on the blocked caller's synchronization
      // context, such as a UI dispatcher. Failures that the initializer rethrows surface through
      // this wait.
      Task.Run(async () => await this.InitializeNotificationManagersAsync(container).ConfigureAwait(false))
          .WaitAndUnwrapException(Timeout.Infinite, CancellationToken.None);
    }

    public override void ConfigureRegionAdapterMappings(IFenterixContainer container, IFenterixRegionAdapterMappings mappings)
    {
      // Maps each region control type to an adapter. DockHost uses the registered IDockHostAdapter
      // singleton converted with ToRegionAdapter, while the other three adapters are resolved by
      // their concrete types.
      mappings.RegisterMapping(typeof(DockHost), container.Resolve<IDockHostAdapter>().ToRegionAdapter());
      mappings.RegisterMapping(typeof(FenterixItemsControl), container.Resolve<FenterixItemsControlRegionAdapter>().ToRegionAdapter());
      mappings.RegisterMapping(typeof(FenterixSelector), container.Resolve<FenterixSelectorRegionAdapter>().ToRegionAdapter());
      mappings.RegisterMapping(typeof(FenterixContentControl), container.Resolve<FenterixContentControlRegionAdapter>().ToRegionAdapter());
    }

    private async Task InitializeNotificationManagersAsync(IFenterixContainer container)
    {
      // The logger is obtained for this configuration's runtime type.
      var logger = container.Resolve<ILoggerService>().GetLogger(this.GetType());
      this._notificationManager = container.Resolve<INotificationManager>();
      this._notificationSendingManager = container.Resolve<INotificationSendingManager>();
      this._notificationReceivingManager = container.Resolve<INotificationReceivingManager>();
      // The subscription is made before any manager is initialized, so a connection-state change
      // raised during the connect steps below reaches OnConnectionStateChanged. The handler runs
      // on a background thread rather than the publishing thread.
      container.Resolve<IFenterixEventAggregator>().GetEvent<ConnectionStateChangedEvent>().Subscribe(OnConnectionStateChanged, FenterixThreadOption.BackgroundThread);

      try
      {
        // The locker is initialized with the receiving manager's ClientId, read before that
        // manager's own InitializeAsync has run. The steps run in this order: locker, sending
        // manager, notification manager, then receiving manager. If an earlier step throws, none
        // of the later steps run.
        container.Resolve<ILocker>().Initialize(((INotificationReceivingManager)this._notificationReceivingManager).ClientId);
        ((INotificationSendingManager)this._notificationSendingManager).Initialize();
        await ((INotificationManager)this._notificationManager).InitializeAsync().ConfigureAwait(false);
        await ((INotificationReceivingManager)this._notificationReceivingManager).InitializeAsync().ConfigureAwait(false);
      }
      catch (InvalidOperationException ex)
      {
        // An InvalidOperationException is logged and swallowed. Start-up therefore continues, and
        // any steps after the failing one stay uninitialized.
        logger.Error(ex);
      }
      catch (Exception ex)
      {
        // Any other exception is logged and rethrown, so it propagates out of the task and makes
        // the blocking wait in InitializeComponents fail.
        logger.Error(ex);
        throw;
      }
    }

    private void OnConnectionStateChanged(ConnectionStateChangedEventArgument argument)
    {
      // Only a Connected state on a Server-type connection sets the flag. No branch here ever sets
      // it back to false, so once a server connection is reported the flag stays true.
      if (argument.ConnectionState == ConnectionState.Connected && argument.ConnectionType == ConnectionType.Server)
      {
        Business.LockServerConnectionHelper.IsConnectedToLockServer = true;
      }
    }
  }
}
