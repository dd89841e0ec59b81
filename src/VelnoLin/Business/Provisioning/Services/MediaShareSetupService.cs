using System.Collections.Generic;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Services
{
    /// <summary>
    /// Provides media share setup.
    /// </summary>
    public class MediaShareSetupService : IMediaShareSetupService
    {
        /// <summary>
        /// Re-creates the media share.
        /// Deletes an existing share and creates a new one with the specified data.
        /// </summary>
        /// <param name="server">The server where to create the shares.</param>
        /// <param name="shareName">The share name.</param>
        /// <param name="shareDescription">The share description.</param>
        /// <param name="localPath">The local path where the share should point to.</param>
        /// <param name="shareCredentialDescriptors">The share credential descriptors.</param>
        /// <param name="shareCreationTimeOutInMs">The share creation time out in milliseconds.</param>
        /// <param name="shareDeleteTimeOut">The share delete time out.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public void ReCreateMediaShare(string server, string shareName, string shareDescription, string localPath, 
            IEnumerable<ShareCredentialDescriptor> shareCredentialDescriptors, int shareCreationTimeOutInMs, int shareDeleteTimeOut, 
            CancellationToken cancellationToken)
        {
            // Deleting comes first so the new share can take the same name; the two steps use
            // separate timeouts, the delete one taken as passed and the creation one in
            // milliseconds.
            ShareHandler.DeleteShare(server, shareName, shareDeleteTimeOut, cancellationToken);
            // If the delete throws or is cancelled, creation never runs; if creation fails after a
            // successful delete, the server is left without the share.
            ShareHandler.CreateShare(server, localPath, shareName, shareDescription, shareCredentialDescriptors, shareCreationTimeOutInMs, cancellationToken);
        }
    }
}
