/*
 * Supplies the shared discovery base class with the values that identify version 2 of this
 * service: a fixed service GUID, the "/v2" address suffix and version number 2. All three are
 * constants, so every instance reports the same identity.
 */
using System;

using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

using Evvovik.Api.AppServicesTools;

namespace Evvovik.Api.AppServices.V2.Discovery
{
    public class AppServiceV2ServiceInfo : DiscoveryServiceInfoBase
    {
        /// <summary>
        /// Returned unchanged by ServiceGuid, so the base class sees the same identifier for every
        /// instance.
        /// </summary>
        private readonly Guid _serviceGuid = new Guid("34cae3d8-a93b-4a10-ba74-2d3f9d94f2e1");

        public AppServiceV2ServiceInfo(IProvisioningService provisioningService, ILoggerService loggerService) : base(provisioningService, loggerService)
        {
        }

        protected override Guid ServiceGuid
        {
            get
            {
                return _serviceGuid;
            }
        }

        protected override string BaseAddressSuffix
        {
            get
            {
                return "/v2";
            }
        }

        protected override int Version
        {
            get
            {
                return 2;
            }
        }

    }
}
