using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Sets up the public and the secure media share: their folders with the file system rights, the network shares
    /// (deleted and created again through the setup service) and the secure share's mandatory folders.
    /// </summary>
    public class SetupMediaShareOperations
    {
        private readonly IMediaShareSetupService _mediaShareSetupService;

        public SetupMediaShareOperations(IMediaShareSetupService mediaShareSetupService)
        {
            _mediaShareSetupService = mediaShareSetupService;
        }

        /// <summary>
        /// Returns the hints for the user, e.g. that the public media share is located on the root of a drive.
        /// </summary>
        public Task<ICollection<Hint>> SetupMediaShareAsync(ISetupMediaShareCommand request, CancellationToken cancellationToken)
        {
            return Task.Run(() => SetupMediaShare(request, cancellationToken), cancellationToken);
        }

        private ICollection<Hint> SetupMediaShare(ISetupMediaShareCommand request, CancellationToken cancellationToken)
        {
            request.Assert();
            ICollection<Hint> hints = new List<Hint>();

            var publicLocalPath = request.SetupMediaShareInfo.MediaShare.LocalPath.ToString();
            if (FolderHandler.PathIsDrive(publicLocalPath))
            {
                var drive = Directory.GetDirectoryRoot(publicLocalPath);
                MediaShareValidation.AssertMediaShareIsNotLocatedDirectlyOnSystemRoot(drive);
                request.PublicMediaShareWasLocatedOnRootOfDrive = drive;
                hints.Add(new Hint($"The media share is located on the root of drive {drive}."));
            }

            SetupShare(request.SetupMediaShareInfo, request, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            SetupShare(request.SetupSecureMediaShareInfo, request, cancellationToken);

            var secureLocalPath = request.SetupSecureMediaShareInfo.MediaShare.LocalPath.ToString();
            foreach (var folder in request.SecureShareMandatoryFolderList)
            {
                FolderHandler.CreateFolder(Path.Combine(secureLocalPath, folder), out var errorMessage);
                ThrowOnError(errorMessage, $"Cannot create the folder '{folder}' of the secure media share.");
            }

            return hints;
        }

        private void SetupShare(SetupMediaShareItem share, ISetupMediaShareCommand request, CancellationToken cancellationToken)
        {
            var localPath = share.MediaShare.LocalPath.ToString();
            FolderHandler.CreateFolder(localPath, out var errorMessage);
            ThrowOnError(errorMessage, $"Cannot create the media share folder '{localPath}'.");

            foreach (var credential in share.MediaShareNtfsCredentialDescriptors)
            {
                FilePermissionHandler.AddPermissionRecursively(localPath, credential.WindowsAccountDescriptor.ToSecurityIdentifier(), credential.FileSystemRights, out errorMessage);
                ThrowOnError(errorMessage, $"Cannot grant '{credential}' on the media share folder '{localPath}'.");
            }

            cancellationToken.ThrowIfCancellationRequested();
            _mediaShareSetupService.ReCreateMediaShare(share.MediaShare.UncPath.HostName, share.MediaShare.UncPath.ShareName, share.ShareDescription, localPath,
                share.MediaShareNetShareCredentialDescriptors, request.ShareCreateTimeOutInMs, request.ShareDeleteTimeOutInMs, cancellationToken);
        }

        private static void ThrowOnError(string errorMessage, string context)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException(context + " " + errorMessage);
            }
        }
    }
}
