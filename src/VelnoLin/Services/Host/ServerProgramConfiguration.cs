using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.ServiceDiscovery;

namespace VelnoLin.Services.Host
{
    /// <summary>
    /// What the server program adds to the configurations of its role and layer: the discovery registrar, the Web API
    /// address resolver and the hosts of the WCF services that the clients name (locking, read-write lock, provisioning,
    /// notification, package, the media loader (streaming), and the data services that the clients' proxies reach; the maintenance contract has no operation
    /// to serve). Its bootstrapper runs in the Server execution context: the API
    /// configuration loads the facade stubs of that context and the module catalog the server-role modules. The server's
    /// other facade stubs name other contexts; after the modules, this loads the stubs of each of those contexts
    /// (BootstrapperOtherContextsApiConfiguration).
    /// </summary>
    public sealed class ServerProgramConfiguration : FenterixBootstrapperConfigurationBase
    {
        private readonly ModuleExecutionContext[] _contexts;

        public ServerProgramConfiguration(params ModuleExecutionContext[] contexts) => _contexts = contexts;

        public override void ConfigureContainer(IFenterixContainer container)
        {
            // The stubs announce their endpoints to the discovery registrar, which nothing else registers.
            container.RegisterSingletonInstance<IDiscoveryServiceRegistrar, EndpointInfoRegistrar>();
            // The controllers build the addresses in their answers on the server's own.
            container.Fluent(c => c.RegisterType<WebApiAddressResolver>().SetRole<IWebApiAddressResolver>().SetRole<ISecuredWebApiAddressResolver>().Singleton());
            // The server's notifications go out to the clients connected to its notification hub; registered here, as
            // the essential layer's (legacy, silent) sender comes after the role's configuration.
            container.RegisterSingletonInstance<VelnoLin.Services.NotificationService.Contracts.INotificationSender, NotificationServiceSender>();
            // The hub's store of what the clients push for the V1 notification service's pollers, with the legacy manager's session timeout.
            container.Fluent(c => c.Register(() => new VelnoLin.Services.NotificationService.Common.NotificationManager(System.TimeSpan.FromSeconds(30))).Singleton());
            // The in-process API's notification client (V1/V2 stubs), over the server's sender and receiver; the V2 and V3
            // media facades and V3's device registration inform through it.
            container.Fluent(c => c.RegisterType<VelnoLin.Services.NotificationService.Legacy.NotificationClient>().SetRole<INotificationClient>().SetRole<INotificationSender>().Singleton());
            // The clients' package managers list and download the server's packages through it.
            container.Register<VelnoLin.Common.PackageDeployment.IPackageService, VelnoLin.Common.PackageDeployment.PackageServiceFacade>();
        }

        public override void InitializeComponents(IFenterixContainer container)
        {
            // The WCF services that the clients reach under these endpoint names; no stub or module registers their hosts.
            var hosts = container.Resolve<IServiceHostRegistrar>();
            hosts.RegisterHost(container.Resolve<ILockingService>, "lockingService", new ServiceMetadata<ILockingService>());
            hosts.RegisterHost(container.Resolve<ILockService>, "lockService", new ServiceMetadata<ILockService>());
            hosts.RegisterHost(container.Resolve<IProvisioningService>, "provisioningService", new ServiceMetadata<IProvisioningService>());
            hosts.RegisterHost(container.Resolve<INotificationService>, "notificationService", new ServiceMetadata<INotificationService>());
            hosts.RegisterHost(container.Resolve<IExternalMetadataRepository>, "externalMetadataRepository", new ServiceMetadata<IExternalMetadataRepository>());
            hosts.RegisterHost(container.Resolve<IMediaBaseDescriptorDataService>, "mediaBaseDescriptorDataService", new ServiceMetadata<IMediaBaseDescriptorDataService>());
            hosts.RegisterHost(container.Resolve<IMediaSessionDataService>, "mediaSessionDataService", new ServiceMetadata<IMediaSessionDataService>());
            hosts.RegisterHost(container.Resolve<IMediaQueryDataService>, "mediaQueryDataService", new ServiceMetadata<IMediaQueryDataService>());
            hosts.RegisterHost(container.Resolve<ILegacyPatientDataService>, "legacyPatientDataService", new ServiceMetadata<ILegacyPatientDataService>());
            hosts.RegisterHost(container.Resolve<IPatientDataService>, "patientDataService", new ServiceMetadata<IPatientDataService>());
            hosts.RegisterHost(container.Resolve<IOrderDataService>, "orderDataService", new ServiceMetadata<IOrderDataService>());
            hosts.RegisterHost(container.Resolve<IFindingDataService>, "findingDataService", new ServiceMetadata<IFindingDataService>());
            hosts.RegisterHost(container.Resolve<IViewsetDataService>, "viewsetDataService", new ServiceMetadata<IViewsetDataService>());
            hosts.RegisterHost(container.Resolve<VelnoLin.Common.PackageDeployment.IPackageService>, "packageService", new ServiceMetadata<VelnoLin.Common.PackageDeployment.IPackageService>());
            hosts.RegisterStreamingHost(container.Resolve<VelnoLin.Business.MediaManagement.Contracts.IMediaLoaderService>, "mediaLoaderService",
                new ServiceMetadata<VelnoLin.Business.MediaManagement.Contracts.IMediaLoaderService>());
        }

        public override void InitializeModules(IFenterixContainer container) =>
            new BootstrapperOtherContextsApiConfiguration(_contexts).InitializeModules(container);

        /// <summary>
        /// Stand-in for the discovery client of the maker's own discovery server (DiscoveryServiceManager, left out; that
        /// server is not rebuilt): the endpoints that the stubs announce are published nowhere.
        /// </summary>
        private sealed class EndpointInfoRegistrar : IDiscoveryServiceRegistrar
        {
            public void RegisterEndpointInfo(IEndpointInfoProvider endpointInfoProvider)
            {
            }
        }
    }
}
