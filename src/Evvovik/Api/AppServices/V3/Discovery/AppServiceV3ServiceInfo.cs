using System;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServicesTools;

namespace Evvovik.Api.AppServices.V3.Discovery
{
    // This class registers the AppService with the Sidexis Service Discovery & Registration service
    // to make it discoverable by the OC.
    public class AppServiceV3ServiceInfo : DiscoveryServiceInfoBase
    {
        /// <summary>
        /// This guid identifies the entry in service discovery. Changing it creates a separate
        /// registration.
        /// </summary>
        private readonly Guid _serviceGuid = new Guid("8129EDF8-5D2B-4EB2-AB4B-3A6990E37A87");

        public AppServiceV3ServiceInfo(IProvisioningService provisioningService, ILoggerService loggerService) : base(provisioningService, loggerService)
        {
        }

        /// <summary>
        /// Must be unique across all service discovery entries!
        /// </summary>
        protected override Guid ServiceGuid
        {
            get { return _serviceGuid; }
        }

        protected override string BaseAddressSuffix
        {
            // Appended to the host base address, so clients reach this service under /v3, which
            // matches the v3 route prefixes.
            get { return "/v3"; }
        }

        protected override int Version
        {
            get { return 3; }
        }
    }
}
