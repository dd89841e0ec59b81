/*
 * Single operation that re-creates a network share from its host, name, description, local path
 * and credentials.
 */
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IMediaShareSetupService
  {
    /// <summary>
    /// Separate timeouts bound share creation and deletion, and the token allows cancelling the
    /// operation.
    /// </summary>
    void ReCreateMediaShare(string server, string shareName, string shareDescription, string localPath,
      IEnumerable<ShareCredentialDescriptor> shareCredentialDescriptors, int shareCreationTimeOutInMs, int shareDeleteTimeOut, CancellationToken cancellationToken);
  }
}
