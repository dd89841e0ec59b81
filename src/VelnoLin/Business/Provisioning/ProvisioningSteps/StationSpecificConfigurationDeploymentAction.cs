/*
 * Defines a single action, CopyOrReplace, with value 0.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
  public enum StationSpecificConfigurationDeploymentAction
  {
    CopyOrReplace = 0,
  }
}
