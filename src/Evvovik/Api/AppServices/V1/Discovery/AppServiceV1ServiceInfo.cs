/*
 * Supplies the fixed identity a discovery base class needs for version 1 of the app services: a
 * constant service GUID, the address suffix "/evvovik/appservices" and version number 1.
 */
using System;
using VelnoLin.Data.Dto;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServicesTools;

namespace Evvovik.Api.AppServices.V1.Discovery
{
    public class AppServiceV1ServiceInfo : DiscoveryServiceInfoBase
    {
        /// <summary>
        /// A readonly field, so the ServiceGuid override returns the same GUID on every call.
        /// </summary>
        private readonly Guid _serviceGuid = new Guid("4036897b-0ff0-4717-a4ea-94397c0da095");

        public AppServiceV1ServiceInfo(IProvisioningService provisioningService, ILoggerService loggerService) : base(provisioningService, loggerService)
        {
        }

        protected override Guid ServiceGuid
        {
            get { return _serviceGuid; }
        }

        protected override string BaseAddressSuffix
        {
            get { return "/evvovik/appservices"; }
        }

        protected override int Version
        {
            get { return 1; }
        }
    }
}
