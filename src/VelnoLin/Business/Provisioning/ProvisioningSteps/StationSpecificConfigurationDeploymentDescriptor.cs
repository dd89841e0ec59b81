/*
 * Describes a station-specific configuration deployment as a configuration file name and the
 * deployment action to apply, both exposed read-only.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class StationSpecificConfigurationDeploymentDescriptor
    {
        private readonly string _configurationFileName;
        private readonly StationSpecificConfigurationDeploymentAction _configurationDeploymentAction;

        public string ConfigurationFileName { get { return _configurationFileName; } }

        public StationSpecificConfigurationDeploymentAction ConfigurationDeploymentAction
        {
            get { return _configurationDeploymentAction; }
        }
    }
}
