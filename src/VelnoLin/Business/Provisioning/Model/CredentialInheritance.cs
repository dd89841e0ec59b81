/*
 * Two inheritance modes, the second also removing explicit privileges.
 */
namespace VelnoLin.Business.Provisioning.Model
{
  public enum CredentialInheritance
  {
    EnableInheritance = 0,
    EnableInheritanceAndRemoveExplicitPrivileges = 1
  }
}
