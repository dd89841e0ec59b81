using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration.Extensions;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Services.MaintenanceService.Contracts.Service;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// The client's side of a server reached over the network: the data services through their REST clients and
    /// the server's WCF services through client proxies, where the standalone server registers them in-process.
    /// </summary>
    public class BootstrapperRestClientConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<IMediaFactory, ClientServerMediaFactory>();
            // The media share is a network share that the client reaches itself, as MediaShare.config beside it names it.
            container.RegisterSingletonInstance<VelnoLin.Tools.IMediaShare, VelnoLin.Tools.MediaShare>();
            container.RegisterSingletonInstance<VelnoLin.Tools.ISecureMediaShare, VelnoLin.Tools.SecureMediaShare>();

            // The serializer of the types must be registered before the clients, which resolve it.
            container.RegisterDataServicesTypes();
            container.RegisterDataServicesClients();

            // The proxies are created by the generator when they are first resolved.
            container.RegisterSingletonInstance<WcfClientProxyGenerator>();
            container.RegisterClientProxy<IProvisioningService>("provisioningService");
            container.RegisterClientProxy<IMaintenanceService>("maintenanceService");
            container.RegisterClientProxy<IExternalMetadataRepository>("externalMetadataRepository");
            container.RegisterClientProxy<IMediaBaseDescriptorDataService>("mediaBaseDescriptorDataService");
            container.RegisterClientProxy<ILockService>("lockService");
            container.RegisterClientProxy<ILockingService>("lockingService");
            container.RegisterClientProxy<IMediaSessionDataService>("mediaSessionDataService");
            container.RegisterClientProxy<IMediaQueryDataService>("mediaQueryDataService");
            container.RegisterClientProxy<ILegacyPatientDataService>("legacyPatientDataService");
            container.RegisterClientProxy<IOrderDataService>("orderDataService");
            container.RegisterClientProxy<IFindingDataService>("findingDataService");
            container.RegisterClientProxy<IViewsetDataService>("viewsetDataService");
            container.RegisterClientProxy<Evvovik.RawDataEraser.ServiceContracts.IRawDataEraserService>("rawDataEraser");
            // The volume loaders' media loader service: its streamed calls at the endpoint of that name with "Streaming".
            container.RegisterStreamingClientProxy<IMediaLoaderService>("mediaLoaderService");
        }
    }
}
