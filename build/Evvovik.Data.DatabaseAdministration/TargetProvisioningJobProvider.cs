/*
 * Fetches the server's initial provisioning job from the provisioning service over a WCF proxy. It
 * uses the package and version IDs from target version settings read once at construction.
 * GetTargetProvisioningJob either returns a non-null job or throws.
 */
using System;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.WcfProxy;

namespace Evvovik.Data.DatabaseAdministration
{
    internal class TargetProvisioningJobProvider
    {
        private readonly TargetVersionSettings _settings;

        public TargetProvisioningJobProvider()
        {
            var logger = LoggerService.GetInstance().GetLogger(typeof(TargetProvisioningJobProvider));
            var tvsProvider = new TargetVersionSettingsProvider();

            // Logs the settings provider's own description before reading the settings.
            logger.Info(tvsProvider.ToLogMessage());

            _settings = tvsProvider.GetSettings();
        }

        public ProvisioningJobDescriptor GetTargetProvisioningJob()
        {
            // A new endpoint and proxy are built on each call, from the endpoint named
            // "provisioningService".
            var provisioningClient = ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>("provisioningService");
            var proxyGenerator = new WcfClientProxyGenerator(LoggerService.GetInstance());
            var server = proxyGenerator.Create<IProvisioningService>(new ServiceMetadata<IProvisioningService>(null), provisioningClient);

            var request = new GetServerProvisioningJobRequest(_settings.PackageId, _settings.VersionId);
            var serverProvisioningJobResp = server.GetServerInitialJob(request);

            // An unsuccessful response and a successful one without a record throw different
            // messages, so Main's log can tell them apart.
            if (!serverProvisioningJobResp.Succeeded)
                throw new Exception("Could not get server provisioning job from database.");
            if (serverProvisioningJobResp.Result == null)
                throw new Exception("Unable to find server provisioning record in database.");

            return serverProvisioningJobResp.Result;
        }
    }
}
