/*
 * Whether a credential entry is added or removed, with values fixed at 0 and 1.
 */
namespace VelnoLin.Business.Provisioning.Model
{
  public enum CredentialAction
  {
    Add = 0,
    Remove = 1
  }
}
