/*
 * Wires the application's core services into the IoC container, then brings a subset of them into
 * use. ConfigureContainer only records registrations of three kinds: plain Register calls,
 * RegisterSingletonInstance calls, and Fluent chains. The Fluent chains attach several roles to
 * one implementation type or supply a factory lambda, and a factory lambda resolves its
 * dependencies only when it is first invoked. InitializeComponents resolves from those
 * registrations and relies on some of them directly, such as the DebugManager self-role and the
 * namespace repository's INamespaceDefiner role. It then defines metadata namespaces, adds a
 * handler to the static execution-context transfer manager, starts seven event bridges and starts
 * the connection-state monitor with database persistence marked connected.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.DeviceManagement;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.FindingManagement;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Locking;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.EventBridge;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Processing;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.EventBridge;
using VelnoLin.Business.MediaManagement.Export;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Processing;
using VelnoLin.Business.MediaManagement.Viewset;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.ConnectionStateMonitor;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.ConnectionStateMonitor;
using VelnoLin.Business.Model.Contracts.EventBridge;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.LegacyInterfaces;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.Model.EventBridge;
using VelnoLin.Business.Model.ExternalMetaData.KeyValue;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Business.Model.LegacyInterfaces;
using VelnoLin.Business.Model.Locking;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.Model.Workflow;
using VelnoLin.Business.OrderManagement;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.PatientManagement.Events;
using VelnoLin.Business.PatientManagement.PatientList;
using VelnoLin.Business.SiteManagement;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Business.UserManagement.Events;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Presentation.Printing;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Services.MaintenanceService.Client;
using VelnoLin.Services.MaintenanceService.Contracts.Client;
using VelnoLin.Services.MaintenanceService.Service;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Legacy;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using ConnectionState = VelnoLin.Business.Model.Contracts.Events.ConnectionState;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Help;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Color;
using VelnoLin.Tools.Extensions.Color.Contracts;
using VelnoLin.Tools.Extensions.Commands;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Configuration;
using VelnoLin.Tools.Extensions.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.Debugging.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.ExecutionContextTransfer;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Memory.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.TypeMapping;
using Evvovik.MediaStorage;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    ///     The essential configuration for the application (required for basic functions).
    /// </summary>
    public sealed class BootstrapperEssentialConfiguration : FenterixBootstrapperConfigurationBase
    {
        /// <summary>
        /// Configure the container.
        /// </summary>
        /// <param name="container"> The container (IoC) </param>
        public override void ConfigureContainer(IFenterixContainer container)
        {
            // Puts the container under its own interface so resolved components can take
            // IFenterixContainer as a constructor dependency; the factory lambdas below capture
            // the local container variable instead.
            container.RegisterSingletonInstance<IFenterixContainer>(container);

            // The lambda body runs only when ILockManager is resolved, not on this line, so the
            // lock service, logger, notification manager and receiving manager it resolves must be
            // registered by that time, in any order. This ILockManager is the one reached through
            // the usings, not the fully qualified LockingService client interface registered
            // further down.
            container.Fluent(lockManagerConfiguration => lockManagerConfiguration.Register<ILockManager>(() => LockClientParticipantsFactory.CreateLockManager(container.Resolve<ILockService>(), container.Resolve<ILoggerService>(), container.Resolve<INotificationManager>(), container.Resolve<INotificationReceivingManager>())).SetRole<ILockManager>().Singleton());

            // The locker goes through RegisterSingletonInstance, while the media lock helper below
            // uses plain Register, so the two are registered differently.
            container.RegisterSingletonInstance<ILocker, Locker>();
            // Each user of media locks holds its own helper and disposes it; the shell registers the client's.
            container.Register<IMediaLockHelper, StandardMediaLockHelper>();
            // The lock manager of the media locks, one for all helpers, over the role's locking service.
            container.Fluent(c => c.RegisterType<VelnoLin.Services.LockingService.Client.LockManager>().SetRole<VelnoLin.Services.LockingService.Contracts.Client.ILockManager>().Singleton());

            // Two closed forms of one generic caching helper, one over versionable configurations
            // and one over arrays; each closed generic type is its own registration, so adding a
            // third element type needs a third line.
            container.Register<ICachingHelper<IVersionableConfiguration>, CachingHelper<IVersionableConfiguration>>();
            container.Register<ICachingHelper<Array>, CachingHelper<Array>>();

            container.RegisterSingletonInstance<IWorkflowPhaseIndicator, WorkflowPhaseIndicator>();

            container.RegisterSingletonInstance<IPatientClosable, StandardPatientClosable>();

            container.RegisterSingletonInstance<ICurrentScreenInfo, CurrentScreenInfo>();

            // One RenderService registration carries both the rendering role and the registrar
            // role and is marked Singleton, so IRenderService consumers and
            // IRenderServiceRegistrar callers both map to that same registration.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<RenderService>().SetRole<IRenderService>().SetRole<IRenderServiceRegistrar>().Singleton());
            // The media-frame model render service is a separate registration, not a third role of
            // RenderService.
            container.RegisterSingletonInstance<IMediaFrameModelRenderService, MediaFrameModelRenderService>();

            container.RegisterSingletonInstance<IPackageHelper, PackageHelper>();
            container.RegisterSingletonInstance<IServerPackageManager, ServerPackageManager>();

            container.RegisterSingletonInstance<IFenterixCategorizedConfiguration, FenterixCategorizedConfiguration>();
            // Registered by concrete type only, so a consumer must ask for
            // CategorizedConfigurationSerializer itself rather than for an interface.
            container.RegisterSingletonInstance<CategorizedConfigurationSerializer>();

            // InitializeComponents resolves INamespaceRepository and casts it to
            // INamespaceDefiner. The cast succeeds because this type carries both roles. If
            // INamespaceRepository were mapped to a type that does not implement
            // INamespaceDefiner, those casts would throw InvalidCastException.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<NamespaceRepository>().SetRole<INamespaceRepository>().SetRole<INamespaceLocator>().SetRole<INamespaceDefiner>().Singleton());
            container.RegisterSingletonInstance<IKeyValueStore, KeyValueStore>();

            // Each property-changed listener interface is followed by a factory interface for it,
            // and all four go through plain Register.
            container.Register<INotifyPropertyChangedListener, NotifyPropertyChangedListener>();
            container.Register<INotifyPropertyChangedListenerFactory, NotifyPropertyChangedListenerFactory>();
            container.Register<INotifyPropertyChangedTalkThroughListener, NotifyPropertyChangedTalkThroughListener>();
            container.Register<INotifyPropertyChangedTalkThroughListenerFactory, NotifyPropertyChangedTalkThroughListenerFactory>();

            container.RegisterSingletonInstance<IUiResourceRegistrar, UiResourceRegistrar>();
            container.RegisterSingletonInstance<IOpenMediaRegistrar, OpenMediaRegistrar>();
            container.Register<ICurrentMediaSessionHelper, CurrentMediaSessionHelper>();
            // ExternalAssemblyResolver.Instance is read here, during configuration, and that
            // existing object is handed to the container with IProbingRegistrar as its only role.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterSingletonInstance(ExternalAssemblyResolver.Instance).SetRole<IProbingRegistrar>());

            container.Register<IPrintDialogAdapter, PrintDialogAdapter>();
            container.Register<IPrinterPropertiesDialogAdapter, PrinterPropertiesDialogAdapter>();
            container.Register<IReportXpsDocumentCreator, ReportXpsDocumentCreator>();
            // The print dialog adapters and document creator above use plain Register, while the
            // print service uses RegisterSingletonInstance.
            container.RegisterSingletonInstance<IPrintService, PrintService>();

            // Maps a sequence interface to the matching array type, so a constructor taking
            // IEnumerable<IFenterixViewFilter> is served by whatever the container builds for
            // IFenterixViewFilter[]. The two filter-factory lines below and the loader and saver
            // lists follow the same pattern.
            container.Register<IEnumerable<IFenterixViewFilter>, IFenterixViewFilter[]>();
            container.Register<IEnumerable<IFenterixFilterFactory<IFenterixViewFilter>>, IFenterixFilterFactory<IFenterixViewFilter>[]>();
            container.Register<IEnumerable<IFenterixFilterFactory<IFenterixDataFilterPlugin>>, IFenterixFilterFactory<IFenterixDataFilterPlugin>[]>();

            //attach default media base loaders and savers
            container.Register<IEnumerable<IMediaBaseModelSaver>, IMediaBaseModelSaver[]>();
            // Loaders follow the same sequence-to-array pattern as the savers above; volume
            // loaders and savers get their own lists on the next two lines.
            container.Register<IEnumerable<IMediaBaseModelLoader>, IMediaBaseModelLoader[]>();
            container.Register<IEnumerable<IVolumeLoader>, IVolumeLoader[]>();
            container.Register<IEnumerable<IVolumeSaver>, IVolumeSaver[]>();

            container.RegisterSingletonInstance<IFenterixEventAggregator, FenterixEventAggregator>();
            container.RegisterSingletonInstance<IFenterixModuleConfiguration, FenterixModuleConfiguration>();
            container.RegisterSingletonInstance<IFenterixCommandManager, FenterixCommandManager>();
            container.RegisterSingletonInstance<IViewRegistry, ViewRegistry>();
            container.RegisterSingletonInstance<IRegionMappingManager, RegionMappingManager>();
            container.RegisterSingletonInstance<ILayoutManager, LayoutManager>();
            container.RegisterSingletonInstance<IHelpManager, HelpManager>();
            // The INI-to-XML converter uses plain Register, unlike the settings manager on the
            // next line.
            container.Register<IIniToXmlConverter, IniToXmlConverter>();
            container.RegisterSingletonInstance<ISettingsManager, SettingsManager>();
            container.RegisterSingletonInstance<IMediaBaseModelToSummaryHelper, MediaBaseModelToSummaryHelper>();
            container.RegisterSingletonInstance<ILegacyInterfaceSecurityManager, LegacyInterfaceSecurityManager>();
            container.Register<IFilterLocator, FilterLocator>();
            // GetInstance is called here, during ConfigureContainer, and the object it returns is
            // what gets registered. The debug feature manager on the next line is handled the same
            // way.
            container.RegisterSingletonInstance<IFenterixCertificateStore>(FenterixCertificateStore.GetInstance());
            container.RegisterSingletonInstance<IFenterixDebugFeatureManager>(FenterixDebugFeatureManager.GetInstance());
            // Unlike the two lines above, DataEncryptor.Instance is read inside a factory lambda.
            // The property is therefore read only when IDataEncryptor is first resolved, not
            // during configuration.
            container.Fluent(configuration => configuration.Register<IDataEncryptor>(() => DataEncryptor.Instance).SetRole<IDataEncryptor>().Singleton());

            container.RegisterSingletonInstance<IPatientManager, PatientManager>();
            container.RegisterSingletonInstance<IPatientModelFactory, PatientModelFactory>();
            container.RegisterSingletonInstance<IPatientLegacyModelFactory, PatientLegacyModelFactory>();
            container.RegisterSingletonInstance<IPatientRegistrationManager, PatientRegistrationManager>();
            // The patient event bridge is only registered here; InitializeComponents resolves it
            // and calls Start on it first among the bridges.
            container.RegisterSingletonInstance<IPatientEventBridge, PatientEventBridge>();

            // One-Pattern patient updating
            container.Register<IPatientListDataProvider, PatientListDataProvider>();

            // One gateway registration serves both the reading role and the writing role for the
            // HIPAA configuration.
            container.Fluent(cfg => cfg.RegisterType<HipaaConfigurationGateway>().SetRole<IHipaaConfigurationGateway>().SetRole<IHipaaConfigurationWriter>().Singleton());
            container.RegisterSingletonInstance<ISiteManager, SiteManager>();
            container.RegisterSingletonInstance<IOrderManager, OrderManager>();
            // MediaManager carries both its public and its internal interface on a single
            // Singleton registration.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<MediaManager>().SetRole<IMediaManager>().SetRole<IMediaManagerInternal>().Singleton());

            container.RegisterSingletonInstance<IMediaSummaryGateway, MediaSummaryGateway>();
            container.RegisterSingletonInstance<IVolumeHeaderDataGateway, VolumeHeaderDataGateway>();
            // Under this configuration, IMediaLoadedProcessor maps to EmptyMediaLoadedProcessor.
            container.RegisterSingletonInstance<IMediaLoadedProcessor, EmptyMediaLoadedProcessor>();

            container.Register<IMediaSummaryTreeBuilder, MediaSummaryTreeBuilder>();
            // The typed tree builder context is registered by its concrete type, between the tree
            // builder and the typed summary builder.
            container.Register<MediaSummaryTypedTreeBuilderContext>();
            container.Register<ITypedMediaSummaryBuilder, TypedMediaSummaryBuilder>();
            container.Register<IMediaSummaryContainerBuilder, MediaSummaryContainerBuilder>();

            // The viewset repository's ViewsetNamespace is defined in InitializeComponents,
            // pairing scans with ViewsetDto and orders with ViewBoxDto.
            container.Register<IViewsetRepository, ViewsetRepository>();
            container.Register<IViewsetQueryService, ViewsetQueryService>();
            container.Register<IViewsetMutationService, ViewsetMutationService>();
            container.Register<IViewsetTemplateService, ViewsetTemplateService>();
            container.Register<IViewsetHandlingHelper, ViewsetHandlingHelper>();

            // Adapts the media-to-patient assignment logger interface onto
            // AssignmentLoggerToFenterixLoggerAdapter.
            container.RegisterSingletonInstance<IMediaToPatientAssignmentLogger, AssignmentLoggerToFenterixLoggerAdapter>();
            container.RegisterSingletonInstance<IDeviceManager, DeviceManager>();

            // MediaSession
            container.RegisterSingletonInstance<IMediaSessionManager, MediaSessionManager>();

            // Frame - Layout data support
            container.RegisterSingletonInstance<IMediaSessionPersistenceGateway, MediaSessionPersistenceGateway>();
            container.RegisterSingletonInstance<IMediaSessionIconRegistrar, MediaSessionIconRegistrar>();

            // Arguments to fetch a workspace from the page 
            container.Register<MediaWorkspaceBaseDIArgs>();

            container.RegisterSingletonInstance<IMemoryInfo, MemoryInfo>();
            container.RegisterSingletonInstance<IMediaWorkflowMemoryChecker, MediaWorkflowMemoryChecker>();
            container.RegisterSingletonInstance<IMediaWorkspaceManager, MediaWorkspaceManager>();

            // Filtering / Sorting
            container.Fluent(configuration => configuration.RegisterType<OrderHintBasedMediaWorkspaceSorter>().SetRole<IOrderHintBasedMediaWorkspaceSorter>().SetRole<IMediaWorkspaceSorter>().Singleton());
            // The registrar role is a second RegisterSingletonInstance registration of the same
            // type, not a third role on the Fluent registration above; whether the two resolve to
            // one object is up to the container.
            container.RegisterSingletonInstance<IOrderHintBasedMediaWorkspaceSorterRegistrar, OrderHintBasedMediaWorkspaceSorter>();
            // Of the three strategies, only the catalog strategy also takes the general
            // IMediaWorkspaceSelectionStrategy role. The open and open-then-catalog strategies are
            // reachable only through their own interfaces.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<CatalogMediaWorkspaceSelectionStrategy>().SetRole<ICatalogMediaWorkspaceSelectionStrategy>().SetRole<IMediaWorkspaceSelectionStrategy>().Singleton());
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<OpenMediaWorkspaceSelectionStrategy>().SetRole<IOpenMediaWorkspaceSelectionStrategy>().Singleton());
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<OpenThenCatalogMediaWorkspaceSelectionStrategy>().SetRole<IOpenThenCatalogMediaWorkspaceSelectionStrategy>().Singleton());
            // The strategy collection is registered under its own interface, alongside the three
            // individual strategies above.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<MediaWorkspaceSelectionStrategies>().SetRole<IMediaWorkspaceSelectionStrategies>().Singleton());

            // MediaSessionModel is reachable here only through the internal interface. Its type
            // also appears in InitializeComponents as an owner of persistence metadata.
            container.Register<IMediaSessionModelInternal, MediaSessionModel>();
            container.Register<IColorProvider, ColorProvider>();

            // The descriptor manager carries both the public manager role and the internal factory
            // role; the descriptor model on the next line uses plain Register.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<MediaBaseDescriptorManager>().SetRole<IMediaBaseDescriptorManager>().SetRole<IMediaBaseDescriptorFactoryInternal>().Singleton());
            container.Register<IMediaBaseDescriptorModel, MediaBaseDescriptorModel>();
            container.RegisterSingletonInstance<IMediaDescriptorNameResolver, MediaDescriptorNameResolver>();

            container.RegisterSingletonInstance<IFindingManager, FindingManager>();
            container.RegisterSingletonInstance<IFindingEventBridge, FindingEventBridge>();
            container.Register<IOrderModel, OrderModel>();

            // MediaBase ...
            container.Register<IMediaBaseModel, RasterImageModel>("RasterImage");
            // Each media kind is registered twice: under IMediaBaseModel with a string name
            // (raster images on the line above) and under its own typed interface. For example,
            // resolving IMediaBaseModel named "Volume" gives VolumeModel, and IVolumeModel also
            // maps to VolumeModel.
            container.Register<IRasterImageModel, RasterImageModel>();
            container.Register<IMediaBaseModel, VolumeModel>("Volume");
            container.Register<IVolumeModel, VolumeModel>();
            container.Register<IMediaBaseModel, MeshModel>("Mesh");
            container.Register<IMeshModel, MeshModel>();
            container.Register<IMediaBaseModel, SurfaceModel>("Surface");
            container.Register<ISurfaceModel, SurfaceModel>();
            container.Register<IMediaBaseModel, CadCamCaseModel>("CADCAM");
            container.Register<ICadCamCaseModel, CadCamCaseModel>();
            container.Register<IMediaBaseModel, TextureSequenceModel>("TextureSequence");
            container.Register<ITextureSequenceModel, TextureSequenceModel>();
            container.Register<IMediaBaseModel, ScanModel>("Scan");
            container.Register<IScanModel, ScanModel>();
            // CadCamModel is registered only under the name "CADCAM.CadCamCase.Cerec", with no
            // typed interface. This differs from "CADCAM", which maps to CadCamCaseModel and also
            // has ICadCamCaseModel.
            container.Register<IMediaBaseModel, CadCamModel>("CADCAM.CadCamCase.Cerec");

            // Unsupported Model support
            container.Register<UnsupportedExtensionMediaModel>();

            container.Register<IUserModel, UserModel>();
            container.Register<IPatientModel, PatientModel>();
            container.Register<IFindingModel, FindingModel>();
            // The device state interface maps to DeviceStateModel; the user, patient and finding
            // models around it use plain Register, and their managers use
            // RegisterSingletonInstance.
            container.Register<IDeviceState, DeviceStateModel>();
            container.RegisterSingletonInstance<IUserManager, UserManager>();
            container.RegisterSingletonInstance<IUserEventBridge, UserEventBridge>();

            // Process
            container.Register<IVolumeAlgorithms, VolumeAlgorithms>();

            container.Register<IProgressSequence, ProgressSequence>();
            // IFilterProgressManager maps to IOFilterProgressManager, while each progress sequence
            // above uses plain Register.
            container.RegisterSingletonInstance<IFilterProgressManager, IOFilterProgressManager>();

            // ExportableImageViewProvider is registered twice through separate
            // RegisterSingletonInstance calls, once here for the provider interface and once on
            // the next line for the registrar interface.
            container.RegisterSingletonInstance<IExportableImageViewProvider, ExportableImageViewProvider>();
            container.RegisterSingletonInstance<IImageViewExportProviderRegistrar, ExportableImageViewProvider>();

            // Adhoc
            container.Fluent(containerConfiguration => containerConfiguration.Register(() => new MaintenanceServiceLogic()).Singleton());
            // MaintenanceServiceLogic on the line above comes from a factory lambda calling its
            // parameterless constructor and is registered only by its own type. MaintenanceManager
            // is registered under IMaintenanceManager.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<MaintenanceManager>().SetRole<IMaintenanceManager>().Singleton());

            // DebugManager takes its own concrete type as a role, which lets InitializeComponents
            // resolve DebugManager directly. The registrar and object-context roles share the same
            // Singleton registration.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<DebugManager>().SetRole<DebugManager>().SetRole<IDebugRegistrar>().SetRole<IDebugObjectContext>().Singleton());

            container.RegisterSingletonInstance<INotificationSender, NotificationSender>();
            container.RegisterSingletonInstance<INotificationReceiver, NotificationReceiver>();

            // EventBridges that need to be brought to live
            container.RegisterSingletonInstance<IMediaEventBridge, MediaEventBridge>();
            // Together with the patient, finding and user bridges registered earlier, these make
            // up the seven bridges that InitializeComponents starts.
            container.RegisterSingletonInstance<IImportEventBridge, ImportEventBridge>();
            container.RegisterSingletonInstance<IBusinessEventBridge, BusinessEventBridge>();
            container.RegisterSingletonInstance<IOrderEventBridge, OrderEventBridge>();

            // The monitor is started in InitializeComponents with its initial connection map.
            container.RegisterSingletonInstance<IConnectionStateMonitor, ConnectionStateMonitor>();
            // The query provider and the scoped entity manipulator map the data-access contracts
            // onto NHibernate implementations through plain Register.
            container.Register<IDbQueryProvider, NHibernateDbQueryProvider>();
            container.Register<IDbEntityScopedManipulator, NHibernateDbEntityScopedManipulator>();
        }

        /// <summary>
        /// Initialize the components.
        /// </summary>
        public override void InitializeComponents(IFenterixContainer container)
        {
            // Resolving DebugManager builds it before the namespaces and bridges below. The
            // returned object is not kept, so only its construction takes effect here.
            container.Resolve<DebugManager>();

            // Each chain casts the repository to INamespaceDefiner, opens a namespace and binds
            // owner types to metadata types by name. nameof yields only the simple name, so the
            // workspace entry passes "MediaWorkspaceBase" even though its type argument is fully
            // qualified. The hash bag entry pairs the IMediaSessionModel type with the owner name
            // "MediaSessionModel" and the literal "PersistenceHashBag".
            var namespaceRepository = container.Resolve<INamespaceRepository>();

            ((INamespaceDefiner)namespaceRepository)
                .DefineNamespaceFor("FENTERIX.Internal.MediaBaseModel")
                .DefineTypedMetadata<IMediaBaseModel, MediaBaseMetadata>(nameof(IMediaBaseModel), nameof(MediaBaseMetadata))
                .DefineTypedMetadata<IMediaBaseModel, VolumeMetadata>(nameof(IMediaBaseModel), nameof(VolumeMetadata))
                .DefineTypedMetadata<IMediaBaseModel, ExtendedVolumeMetadata>(nameof(IMediaBaseModel), nameof(ExtendedVolumeMetadata))
                .DefineTypedMetadata<IMediaBaseModel, RasterImageMetadata>(nameof(IMediaBaseModel), nameof(RasterImageMetadata))
                .DefineTypedMetadata<IMediaBaseModel, MeshMetadata>(nameof(IMediaBaseModel), nameof(MeshMetadata))
                .DefineTypedMetadata<IMediaBaseModel, CadCamCaseMetadata>(nameof(IMediaBaseModel), nameof(CadCamCaseMetadata));

            ((INamespaceDefiner)namespaceRepository)
                .DefineNamespaceFor(AcquisitionInfoPatchGateway.MetadataNamespace)
                .DefineTypedMetadata<IMediaBaseModel, AcquisitionInfoPatch>(nameof(IMediaBaseModel), nameof(AcquisitionInfoPatch));

            ((INamespaceDefiner)namespaceRepository).DefineNamespaceFor("FENTERIX.Internal.MediaSessionPersistence")
                .DefineTypedMetadata<MediaFrameBase, MetaObject>(nameof(MediaFrameBase), nameof(MetaObject))
                .DefineTypedMetadata<Business.MediaManagement.MediaSession.MediaWorkspaceBase, MetaObject>(nameof(MediaWorkspaceBase), nameof(MetaObject))
                .DefineTypedMetadata<MediaSessionModel, MetaObject>(nameof(MediaSessionModel), nameof(MetaObject))
                .DefineTypedMetadata<IMediaSessionModel, HashBag>(nameof(MediaSessionModel), "PersistenceHashBag");

            // The viewset repository keeps a viewset scan's layout and an order's view box in one namespace.
            ((INamespaceDefiner)namespaceRepository).DefineNamespaceFor(ViewsetRepository.ViewsetNamespace)
                .DefineTypedMetadata<IScanModel, ViewsetDto>(nameof(IScanModel), nameof(ViewsetDto))
                .DefineTypedMetadata<IOrderModel, ViewBoxDto>(nameof(IOrderModel), nameof(ViewBoxDto));

            ((INamespaceDefiner)namespaceRepository).DefineNamespaceFor("FENTERIX.Internal.Diagnosis")
                .DefineTypedMetadata<IFindingModel, ViewFocusStateMetaData>(nameof(IFindingModel), nameof(ViewFocusStateMetaData));

            // The handler is registered with the static ExecutionContextTransferManager instance,
            // not the container, and this happens before any event bridge is started below.
            ExecutionContextTransferManager.Instance.RegisterHandler(new NotificationScopeTransferHandler());

            // Registration of EventBridges (also to bring them to live)
            container.Resolve<IPatientEventBridge>().Start();
            // The bridges start one after another in a fixed order, with patient first on the line
            // above and user last. Each Start runs on the object the container resolves for that
            // interface.
            container.Resolve<IMediaEventBridge>().Start();
            container.Resolve<IFindingEventBridge>().Start();
            container.Resolve<IImportEventBridge>().Start();
            container.Resolve<IBusinessEventBridge>().Start();
            container.Resolve<IOrderEventBridge>().Start();
            container.Resolve<IUserEventBridge>().Start();

            // The monitor starts with a map holding a single entry, database persistence marked
            // Connected; the map names no other connection type.
            container.Resolve<IConnectionStateMonitor>().Start(new Dictionary<ConnectionType, ConnectionState>
            {
                { ConnectionType.DbPersistence, ConnectionState.Connected }
            });
        }
    }
}
