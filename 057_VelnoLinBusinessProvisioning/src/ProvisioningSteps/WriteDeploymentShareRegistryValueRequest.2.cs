using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Pairs a registry value name with the deployment share written to it.
    /// </summary>
    public class WriteDeploymentShareRegistryValueRequest : IActionRequest
    {
        public WriteDeploymentShareRegistryValueRequest(string registryValue, string deploymentShare)
        {
            RegistryValue = registryValue;
            DeploymentShare = deploymentShare;
        }

        public string RegistryValue { get; private set; }

        public string DeploymentShare { get; private set; }

        public string ToLogMessageInternal()
        {
            return string.Format("Registry value: '{0}'. Deployment share: '{1}'.",
                RegistryValue, DeploymentShare);
        }
    }
}
