/*
 * Declares an internal class with no members in the provisioning steps namespace.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    internal class RestartWindowsServiceExtensions
    {
    }
}
