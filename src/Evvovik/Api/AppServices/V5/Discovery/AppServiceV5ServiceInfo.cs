/*
 * Describes the version 5 app service to the discovery base class: a fixed service GUID, version
 * number 5, an address suffix built from that number, and HTTPS switched on.
 */
using System;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServicesTools;

namespace Evvovik.Api.AppServices.V5.Discovery
{
    public class AppServiceV5ServiceInfo : DiscoveryServiceInfoBase
    {
        private readonly Guid _serviceGuid = Guid.Parse("13AA9CA2-6591-4E8D-ADCF-F2508F9D43EF");

        public AppServiceV5ServiceInfo(IProvisioningService provisioningService, ILoggerService loggerService) : base(loggerService)
        {
        }

        protected override Guid ServiceGuid => _serviceGuid;
        /// <summary>
        /// Built from Version, so it yields "/v5".
        /// </summary>
        protected override string BaseAddressSuffix => $"/v{Version}";
        protected override int Version => 5;
        protected override bool IsHttpsEnabled => true;
    }
}
