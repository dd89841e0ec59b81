/*
 * Zero means not yet provisioned; 1 and 2 give the finished outcome.
 */
namespace VelnoLin.Business.Provisioning
{
  public enum ProvisioningWizardState
  {
    ProvisioningNotDoneYet = 0,
    ProvisioningDoneWithErrors = 1,
    ProvisioningWasDoneSuccessfully = 2
  }
}
