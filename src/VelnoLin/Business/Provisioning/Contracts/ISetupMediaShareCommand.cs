/*
 * Inputs for setting up the public and secure media shares under impersonation, with mandatory
 * secure folders and millisecond timeouts for checking, creating and deleting shares.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ISetupMediaShareCommand
  {
    UserCredentials ImpersonationUserCredentials { get; }

    SetupMediaShareItem SetupMediaShareInfo { get; }
    SetupMediaShareItem SetupSecureMediaShareInfo { get; }

    /// <summary>
    /// Settable, unlike the other members.
    /// </summary>
    string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }

    ICollection<string> SecureShareMandatoryFolderList { get; }

    int ShareCheckTimeOutInMs { get; }
    int ShareCreateTimeOutInMs { get; }
    int ShareDeleteTimeOutInMs { get; }
  }
}
