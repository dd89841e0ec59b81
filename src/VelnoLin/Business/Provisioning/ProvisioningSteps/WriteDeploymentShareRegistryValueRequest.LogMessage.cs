/*
 * Adds the log message part of the deployment-share registry request, listing its registry value
 * and share.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public partial class WriteDeploymentShareRegistryValueRequest : IActionRequest
    {
        public string ToLogMessageInternal()
        {
            return string.Format("Registry value: '{0}'. Deployment share: '{1}'.",
                RegistryValue, DeploymentShare);
        }
    }
}
