/*
 * Registers the standalone server's services in the container: the media factory, data and storage
 * services, the device services, the NHibernate session factory, locking, volume and media loader
 * facades, notifications and the raw data eraser's facades. Several registrations use factory
 * lambdas that resolve their dependencies from this same container when the lambda runs, not when
 * it is registered. So those dependencies need only be registered by the time the first resolve
 * happens. InitializeModules resolves the raw data eraser service, which relies on
 * ConfigureContainer having registered it.
 */
using System;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Common.Registration.Extensions;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.ActiveClients;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Data.FindingManagement;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Data.Services.Viewsets;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Data.DeviceManagement.V3;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.NotificationService.Legacy;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Services.LockingService.Contracts.Service.Configuration;
using VelnoLin.Services.LockingService.Service;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.MaintenanceService.Contracts.Service;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using static VelnoLin.Infrastructure.DatabaseManagement.Contracts.IHibernateConfigurationLocatorExtensions;
using VelnoLin.Tools.Extensions.IO;
using Evvovik.MediaStorage.MediaService;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Services.MaintenanceService.Service;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// Container setup for a server that runs its data, locking, notification and eraser services
    /// in the same process.
    /// </summary>
    public class BootstrapperStandaloneServerConfiguration : FenterixBootstrapperConfigurationBase
    {
        /// <summary>
        /// Registers each service one after another; nothing is resolved here except inside factory
        /// lambdas, which run later.
        /// </summary>
        public override void ConfigureContainer(IFenterixContainer container)
        {
            // The media factory is the standalone variant, registered as a single instance.
            container.RegisterSingletonInstance<IMediaFactory, StandaloneMediaFactory>();

            // Both extension calls run before the data services below, and they stay in this
            // order.
            container.RegisterDataServicesTypes();
            container.RegisterDataServices();

            // The media share types are written with their full namespace.
            container.RegisterSingletonInstance<IVirtualStorageLocationProvider, VirtualStorageLocationProvider>();
            container.RegisterSingletonInstance<VelnoLin.Tools.IMediaShare, VelnoLin.Tools.MediaShare>();
            container.RegisterSingletonInstance<VelnoLin.Tools.ISecureMediaShare, VelnoLin.Tools.SecureMediaShare>();

            // One registration carries two roles, so requests for both ILegacyPatientDataService
            // and IPatientDataService are served by this single LegacyPatientDataService
            // registration.
            container.Fluent(c => c.RegisterType<LegacyPatientDataService>().SetRole<ILegacyPatientDataService>().SetRole<IPatientDataService>().Singleton());
            // The finding, order and media data services are each bound one-to-one as single
            // instances.
            container.RegisterSingletonInstance<IFindingDataService, FindingDataService>();
            container.RegisterSingletonInstance<IOrderHelperDataService, OrderHelperDataService>();
            container.RegisterSingletonInstance<IOrderDataService, OrderDataService>();
            container.RegisterSingletonInstance<IMediaSessionDataService, MediaSessionDataService>();
            container.RegisterSingletonInstance<IMediaBaseDescriptorDataService, MediaBaseDescriptorDataService>();
            container.RegisterSingletonInstance<IMediaQueryDataService, MediaQueryDataService>();

            // Provisioning and maintenance run in-process; maintenance is reached through its
            // facade.
            container.RegisterSingletonInstance<IProvisioningService, ProvisioningService>();
            container.RegisterSingletonInstance<IMaintenanceService, MaintenanceServiceFacade>();

            // Full namespaces are written out for the external metadata contract and its
            // implementation.
            container.RegisterSingletonInstance<VelnoLin.Business.Model.Contracts.ExternalMetadata.IExternalMetadataRepository,
                VelnoLin.Business.Model.ExternalMetaData.ExternalMetadataRepository>();

            container.RegisterSingletonInstance<IMoveMediaDataService, MoveMediaDataService>();

            container.RegisterSingletonInstance<IViewsetDataService, ViewsetDataService>();

            // DeviceService is bound to the two V2 interfaces by two separate Register calls,
            // unlike the single multi-role registration used for the patient data service.
            container.Register<VelnoLin.Api.DeviceService.V2.Types.IDeviceServiceInternal, VelnoLin.Data.DeviceManagement.DeviceService>();
            container.Register<VelnoLin.Api.DeviceService.V2.Types.IDeviceService, VelnoLin.Data.DeviceManagement.DeviceService>();

            // This IDeviceService is the V3 contract, a different type from the V2 one above
            // despite the same name.
            container.Register<VelnoLin.Api.DeviceService.V3.Types.IDeviceService, V3DeviceService>();

            // The session factory lambda below resolves IHibernateConfigurationLocator and
            // IConfigurationUnprotector, so both must be resolvable by the time
            // INHibernateSessionFactory is first requested.
            container.RegisterDatabaseManagementTypes();

            // The lambda resolves the locator and unprotector only when INHibernateSessionFactory is
            // first requested. Because of Singleton, only one NHibernateSessionFactory is ever built from
            // them.
            container.Fluent(c => c.Register(() => new NHibernateSessionFactory(container.Resolve<IHibernateConfigurationLocator>().GetDefaultConfigFilePath(null), container.Resolve<IConfigurationUnprotector>()))
                .SetRole<INHibernateSessionFactory>()
                .Singleton());

            // VirtualStorage is reachable both as IDirectoryWatcher and by its own concrete type
            // through one singleton registration.
            container.Fluent(c => c.RegisterType<VirtualStorage>()
                .SetRole<IDirectoryWatcher>()
                .SetRole<VirtualStorage>().Singleton());

            // Chunk storage is file-based, while the general data repository below goes through
            // NHibernate.
            container.Register<IChunkRepository, ChunkFileRepository>();

            container.Register<IDataRepository, NHibernateDataRepository>();

            container.Register<IActiveClientsStorageService, ActiveClientsStorageService>();

            // The lock service comes from LockServerParticipantsFactory, built on first request
            // from the logger, notification manager and notification sending manager. All three
            // must be resolvable at that time.
            container.Fluent(c => c.Register(() => LockServerParticipantsFactory.CreateLockService(
                container.Resolve<ILoggerService>(),
                container.Resolve<INotificationManager>(),
                container.Resolve<INotificationSendingManager>()))
                .SetRole<ILockService>()
                .Singleton());

            // The locking service that the media locks go through (the essential layer's lock manager), in-process too.
            container.Fluent(c => c.Register<ILockingService>(() => new LockingServiceFacade(new LockingServiceLogic(LockingServiceConfiguration.Section.LeaseTimeout)))
                .SetRole<ILockingService>().Singleton());

            // One VolumeServiceFacade type is bound here and again below for the load and save
            // role.
            container.Register<IVolumeService, VolumeServiceFacade>();
            // The same facade loads and saves volumes for the app services' media controllers.
            container.Register<IVolumeLoadSaveService, VolumeServiceFacade>();
            // The media share's volumes for the V3 media controller and the volume loaders.
            container.Register<IMediaLoaderService, MediaLoaderServiceFacade>();

            // Package deployment is bound to its facade.
            container.Register<IPackageService, PackageServiceFacade>();

            // Notifications are forwarded by the standalone forwarder, held as a single instance.
            container.RegisterSingletonInstance<INotificationForwarder, StandaloneNotificationForwarder>();

            // The V1 notification service contract is served by a singleton
            // NotificationServiceFacade.
            container.Fluent(c => c.RegisterType<NotificationServiceFacade>().SetRole<VelnoLin.Api.NotificationService.V1.INotificationService>().Singleton());

            // The legacy notification manager receives the logger and a fixed 30-second TimeSpan.
            // That value lives only here, so changing it means editing this line.
            container.Fluent(c => c.Register(() => new LegacyNotificationManager(
                container.Resolve<ILoggerService>(),
                TimeSpan.FromSeconds(30)
            )).SetRole<ILegacyNotificationManager>().Singleton());

            // The raw data eraser service in-process, with the facades of its plug-ins' context, as the server's eraser
            // module (Evvovik.RawDataEraser.ServiceImplementation) registers them.
            container.Fluent(c => c.Register(() => new Evvovik.RawDataEraser.ServiceImplementation.Internal.V2.LoggerFacade(
                container.Resolve<ILoggerService>().GetLogger("RawDataEraserContext"))).SetRole<Evvovik.Api.RawDataEraser.V2.ILoggerFacade>());
            // Each remaining eraser facade is bound one-to-one to its internal V2 implementation.
            container.Register<Evvovik.Api.RawDataEraser.V2.IPatientManagerFacade, Evvovik.RawDataEraser.ServiceImplementation.Internal.V2.PatientManagerFacade>();
            container.Register<Evvovik.Api.RawDataEraser.V2.IMediaSummaryGatewayFacade, Evvovik.RawDataEraser.ServiceImplementation.Internal.V2.MediaSummaryGatewayFacade>();
            container.Register<Evvovik.Api.RawDataEraser.V2.INamespaceLocatorFacade, Evvovik.RawDataEraser.ServiceImplementation.Internal.V2.NamespaceLocatorFacade>();
            container.Register<Evvovik.Api.RawDataEraser.V2.IMetadataFacade, Evvovik.RawDataEraser.ServiceImplementation.Internal.V2.MetadataFacade>();
            // The eraser service itself is held as a single instance, which InitializeModules
            // resolves.
            container.RegisterSingletonInstance<Evvovik.RawDataEraser.ServiceContracts.IRawDataEraserService, Evvovik.RawDataEraser.ServiceImplementation.RawDataEraserServiceHost>();
        }

        /// <summary>
        /// Builds the raw data eraser service at the start, as the server's host does, so that its schedule runs; once the
        /// components have defined the metadata namespaces that its plug-ins look up.
        /// </summary>
        public override void InitializeModules(IFenterixContainer container)
        {
            // The returned instance is discarded; only its construction matters. Without this
            // line, this method would not build the service.
            container.Resolve<Evvovik.RawDataEraser.ServiceContracts.IRawDataEraserService>();
        }
    }
}
