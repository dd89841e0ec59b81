/*
 * Inputs for filling the public and secure media shares from a server setup source directory under
 * impersonation, with a move blacklist and station-specific deployment descriptors.
 */
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IPopulateMediaShare
  {
    UserCredentials ImpersonationUserCredentials { get; }

    string ServerSetupSourceDirectory { get; }

    MediaShare PublicMediaShare { get; }

    MediaShare SecureMediaShare { get; }

    string[] SecureMediaShareMoveBlackList { get; }

    StationSpecificConfigurationDeploymentDescriptor[] StationSpecificConfigFileDeploymentDescriptors { get; }
    /// <summary>
    /// Unlike the other members, this one is settable.
    /// </summary>
    string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }
  }
}
