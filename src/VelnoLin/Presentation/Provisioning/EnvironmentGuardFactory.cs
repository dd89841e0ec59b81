using VelnoLin.Data.Services;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts.FenterixRestRole;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.WcfProxy;

namespace VelnoLin.Presentation.Provisioning
{
    /// <summary>
    /// Create EnvironmentGuard instance.
    /// </summary>
    public abstract class EnvironmentGuardFactory
    {
        private static readonly ILogger logger = LoggerService.GetInstance().GetLogger(typeof(EnvironmentGuardFactory));

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="environmentGuardSettings">Settings applied to the creation of the instance.</param>
        /// <returns>Environment Guard instance.</returns>
        public static EnvironmentGuard Create(EnvironmentGuardSettings environmentGuardSettings)
        {
            // The null start value is never returned, because the catch below always rethrows.
            EnvironmentGuard environmentGuard = null;

            try
            {
                environmentGuard = new EnvironmentGuard(CreateProvisioningService(), environmentGuardSettings);
            }
            catch (System.Exception exception)
            {
                // The failure is logged here and then rethrown unchanged, so callers still see the
                // original exception and must handle it themselves.
                logger.Error("Exception on creating the Environment Guard.", exception);
                throw;
            }

            return environmentGuard;
        }

        /// <summary>
        /// Create provisioning service client.
        /// </summary>
        private static IProvisioningService CreateProvisioningService()
        {
            // The configured role decides where provisioning runs: in process for the service
            // (server) role, or through a WCF proxy to the master server for the client role.
            switch (RestRoleProvider.Role)
            {
                case FenterixRestRoles.Server:
                    return new ProvisioningService();

                case FenterixRestRoles.Client:
                    // The endpoint is looked up by the configuration name "provisioningService",
                    // so renaming that endpoint entry breaks this path.
                    return new WcfClientProxyGenerator(LoggerService.GetInstance()).Create<IProvisioningService>(new ServiceMetadata<IProvisioningService>(null), ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>("provisioningService"));
            }
            // Any role other than the two handled ends here, so adding a role means adding a case
            // above or construction fails.
            throw new System.Exception(string.Format("Environment Guard is called with unexpected FENTERIX role: '{0}'", RestRoleProvider.Role));
        }
    }
}
