using System;
using System.Reflection;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.ServiceDiscovery;

namespace Evvovik.Api.AppServicesTools
{
    /// <summary>
    /// Base of the discovery descriptions that each app service version publishes about itself. The
    /// address is this machine under the app services port of the service consumer configuration
    /// (the secured port and transport when HTTPS is enabled), followed by the version's suffix.
    /// </summary>
    public abstract class DiscoveryServiceInfoBase : IEndpointInfoProvider
    {
        private readonly ILogger _logger;
        private readonly IProvisioningService _provisioningService;

        protected DiscoveryServiceInfoBase(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(this.GetType());
        }

        protected DiscoveryServiceInfoBase(IProvisioningService provisioningService, ILoggerService loggerService)
            : this(loggerService)
        {
            _provisioningService = provisioningService;
        }

        protected abstract Guid ServiceGuid { get; }

        protected abstract string BaseAddressSuffix { get; }

        protected abstract int Version { get; }

        /// <summary>
        /// Whether the server's provisioning job serves the service URIs over HTTPS; false without a
        /// provisioning service or a server job.
        /// </summary>
        protected virtual bool IsHttpsEnabled
        {
            get
            {
                if (_provisioningService == null)
                    return false;
                var settings = new TargetVersionSettingsProvider().GetSettings();
                var serverJob = _provisioningService.GetServerInitialJob(new GetServerProvisioningJobRequest(settings.PackageId, settings.VersionId)).GetResult();
                return string.Equals(serverJob?.ServiceUriScheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Null when the configuration cannot be read; the discovery registrar then skips this service.
        /// </summary>
        public EndpointInfo TryBuildEndpointInfo()
        {
            try
            {
                var configuration = ServiceConsumerConfiguration.GetInstance();
                var transport = IsHttpsEnabled ? configuration.SecuredAppServicesHttpTransport : configuration.AppServicesHttpTransport;
                var port = IsHttpsEnabled ? configuration.SecuredAppServicesPort : configuration.AppServicesPort;
                var url = $"{transport}://{Environment.MachineName}:{port}{BaseAddressSuffix}";
                var productVersion = this.GetType().Assembly.GetName().Version.ToString();
                var serviceName = $"Evvovik AppServices V{Version}";

                return new EndpointInfo(IsHttpsEnabled, ServiceGuid, serviceName, productVersion, serviceName, url, Version.ToString());
            }
            catch (Exception exception)
            {
                _logger.Error($"Discovery information of app service V{Version} could not be built", exception);
                return null;
            }
        }
    }
}
