/*
 * Reads the deployment share location from the 64-bit view of the local machine registry and turns
 * each failure the registry reader reports into a ProvisioningException. The reader reports
 * problems through out parameters rather than exceptions, so every flag has to be checked before
 * the value is used. Error details are checked first, so a read error is reported even when a
 * not-found flag is also set.
 */
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.WindowsRegistry;
using Microsoft.Win32;

namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    public abstract class RegistryDeploymentShareLocationProvider
    {
        public static string GetDeploymentShare()
        {
            // RegistryView.Registry64 reads the 64-bit registry view even when the process runs as
            // 32-bit, which is why the messages name the X64 key.
            var deploymentShare = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, RegistryView.Registry64,
                                                                  @"Software\Evvovik\SIDEXIS4\Provisioning\DeploymentShare",
                                                                  out bool registryNotFound, out bool valueNotFound, out string errorDetails);

            if (!string.IsNullOrEmpty(errorDetails))
            {
                throw new ProvisioningException("Retrieving deployment share from registry failed. Detail: '" + errorDetails + "'");
            }

            if (registryNotFound)
            {
                throw new ProvisioningException("Cannot find deployment share key in registry. X64 Key: 'HKEY_LOCAL_MACHINE\\Software\\Evvovik\\SIDEXIS4\\Provisioning\\DeploymentShare'");
            }

            if (valueNotFound)
            {
                throw new ProvisioningException("Cannot find deployment share value in registry. X64 Key: 'HKEY_LOCAL_MACHINE\\Software\\Evvovik\\SIDEXIS4\\Provisioning\\DeploymentShare'");
            }

            // Returned as read only when there is no error text and both flags are false; its
            // content is not checked here.
            return deploymentShare;
        }
    }
}
