/*
 * Two pairs of a registry value and a share, one public and one secure.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IWriteDeploymentShareRegistryValues
  {
    string DeploymentShareRegistryValue { get; }
    string DeploymentShare { get; }
    string DeploymentSecureShareRegistryValue { get; }
    string DeploymentSecureShare { get; }
  }
}
