/*
 * Creates or replaces a network share for SQL Server backups, and deletes such shares on request.
 * Creation validates the request and builds a MediaShare from the local path and share name. If
 * both the local folder and the UNC share already exist, it removes the old share first. It then
 * makes sure the local folder exists, grants any missing NTFS rights, and creates the share with
 * the network credential descriptors. Handlers report failures as error text in out parameters,
 * and that text is raised as ProvisioningException or ShareValidationException.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.SqlServer.Management.HadrModel;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class SqlServerBackupShareOperations
    {
        public static void CreateOrReplaceSqlBackupShare(ICreateOrReplaceSqlServerBackupShare sqlServerBackupShare, CancellationToken cancellationToken)
        {
            SqlServerBackupShareValidation.Assert(sqlServerBackupShare);

            cancellationToken.ThrowIfCancellationRequested();

            var shareLocalPath = sqlServerBackupShare.ShareLocalPath;
            var shareName = sqlServerBackupShare.ShareName;
            var shareDescription = sqlServerBackupShare.ShareDescription;

            var mediaShare = CreateValidSqlBackupShare(shareLocalPath, shareName, shareDescription);

            var mediaShareUncPath = mediaShare.UncPath;
            var mediaShareLocalPath = mediaShare.LocalPath;

            // This check uses Directory.Exists on the raw request path, not the FolderHandler used
            // later.
            var localFolderExists = Directory.Exists(shareLocalPath);

            string errMsg;
            var remoteShareExists = mediaShareUncPath.Exists(out errMsg);
            // Any non-blank error text from the UNC existence check stops the operation before
            // anything is changed, whatever result was returned.
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new ProvisioningException($"Cannot check whether share exists '{mediaShareUncPath}'. Reason: '{errMsg}'.");
            }

            // The old share is deleted here only when both checks are true. If the share exists
            // but its folder does not, the share is left in place; CreateLocalShare deletes and
            // recreates it if the handler reports it as already existing.
            var shareExists = localFolderExists && remoteShareExists;
            if (shareExists)
            {
                // The host and share names come from the parsed UNC path, not from the request.
                InternalDeleteSqlBackupShare(mediaShareUncPath.HostName, mediaShareUncPath.ShareName);
            }

            // The order matters: the folder must exist before permissions can be set on it and
            // before it is shared.
            CreateLocalFolder(mediaShareLocalPath, shareDescription);

            SetPermissionsOnLocalFolder(mediaShareLocalPath, shareDescription, sqlServerBackupShare.ShareNtfsCredentialDescriptors);

            // ToArray turns the descriptor sequence into an array, which satisfies the ICollection
            // parameter.
            CreateLocalShare(mediaShareUncPath.HostName, shareLocalPath, shareName, shareDescription, sqlServerBackupShare.ShareNetCredentialDescriptors.ToArray());
        }

        public static void DeleteSqlBackupShare(IDeleteSqlServerBackupShare request)
        {
            SqlServerBackupShareValidation.Assert(request);

            // Only the share is removed; the local folder and its contents are not touched.
            InternalDeleteSqlBackupShare(request.HostName, request.ShareName);
        }

        /// <summary>
        /// The shareExists output is checked before the error text. So when the handler still
        /// reports the share as existing, the exception says so even if an error message was also
        /// returned.
        /// </summary>
        private static void InternalDeleteSqlBackupShare(string hostName, string shareName)
        {
            bool shareExists;
            string errorMsg;

            ShareHandler.DeleteShare(hostName, shareName, out shareExists, out errorMsg);
            if (shareExists)
            {
                throw new ProvisioningException("Cannot delete existing share '" + shareName + "' with target host '" + hostName + "'.");
            }
            if (!string.IsNullOrWhiteSpace(errorMsg))
            {
                throw new ProvisioningException("Cannot delete share '" + shareName + "' with target host '" + hostName + "'. Reason: '" + errorMsg + "'.");
            }
        }

        /// <summary>
        /// The checks run in order: validity, then equality with MediaShare.Empty, then an empty
        /// LocalPath. The first two raise ShareValidationException and the last raises
        /// ProvisioningException.
        /// </summary>
        private static MediaShare CreateValidSqlBackupShare(string shareLocalPath, string shareName, string shareDescription)
        {
            var result = MediaShare.FromAny(shareLocalPath, shareName);
            if (!result.IsValid)
            {
                throw new ShareValidationException("'" + shareDescription + "' is invalid.");
            }

            if (result == MediaShare.Empty)
            {
                throw new ShareValidationException("'" + shareDescription + "' name is empty.");
            }

            if (result.LocalPath == LocalPathName.Empty)
            {
                throw new ProvisioningException("Cannot create remote sql backup share.");
            }

            return result;
        }

        /// <summary>
        /// For each NTFS descriptor, the account is converted to a SecurityIdentifier. The
        /// descriptor is skipped if the folder already has the requested rights; otherwise the
        /// rights are added recursively. The first error ends the loop, and rights granted for
        /// earlier descriptors stay in place.
        /// </summary>
        private static void SetPermissionsOnLocalFolder(LocalPathName shareLocalPathName, string shareDescription, System.Collections.Generic.IEnumerable<ShareCredentialDescriptor> mediaShareNtfsCredentialDescriptors)
        {
            foreach (var mediaShareNtfsCredentialDescriptor in mediaShareNtfsCredentialDescriptors)
            {
                System.Security.Principal.SecurityIdentifier securityIdentifier;
                string errMsg;

                mediaShareNtfsCredentialDescriptor.WindowsAccountDescriptor.TryConvertToSecurityIdentifier(out securityIdentifier, out errMsg);
                ExceptionHelper.ThrowExceptionIfNotNullOrWhitespace<ProvisioningException>(errMsg, () => new ProvisioningException($"Cannot convert windows account descriptor to security identifier '{mediaShareNtfsCredentialDescriptor.WindowsAccountDescriptor}'. {errMsg}"));

                // errMsg is reused here, so any text left from the conversion step is replaced by
                // this call's output.
                var valid = FolderPermissionHandler.HasPermission(shareLocalPathName.ToString(), securityIdentifier, mediaShareNtfsCredentialDescriptor.FileSystemRights, out errMsg);
                if (!string.IsNullOrWhiteSpace(errMsg))
                {
                    throw new ProvisioningException(string.Format("Cannot check permissions on local '{0}' folder '{1}'. {2}", shareDescription, shareLocalPathName, errMsg));
                }
                if (valid)
                {
                    continue;
                }

                FolderPermissionHandler.AddPermissionRecursively(shareLocalPathName.ToString(), securityIdentifier, mediaShareNtfsCredentialDescriptor.FileSystemRights, out errMsg);
                if (!string.IsNullOrWhiteSpace(errMsg))
                {
                    throw new ProvisioningException(string.Format("Cannot set permissions on local '{0}' folder '{1}'. {2}", shareDescription, shareLocalPathName, errMsg));
                }
            }
        }

        /// <summary>
        /// An existing folder is reused as it is. An error while checking raises
        /// ProvisioningException, and an error while creating raises ShareValidationException.
        /// </summary>
        private static void CreateLocalFolder(LocalPathName shareLocalPathName, string shareDescription)
        {
            string errMsg;
            var localFolderExists = FolderHandler.ReliableExists(shareLocalPathName, out errMsg);

            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new ProvisioningException("Cannot reliably check whether local '" + shareDescription + "' folder exists. " + errMsg);
            }
            if (localFolderExists)
            {
                return;
            }

            FolderHandler.ReliableCreate(shareLocalPathName, out errMsg);
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new ShareValidationException("Cannot create local '" + shareDescription + "' folder. " + errMsg);
            }
        }

        /// <summary>
        /// If the first CreateShare reports that the share already exists, the share is deleted
        /// once and created again. For the second create, only its error text is checked, not its
        /// shareExists output.
        /// </summary>
        private static void CreateLocalShare(string hostName, string shareLocalPath, string shareName, string shareDescription, System.Collections.Generic.ICollection<ShareCredentialDescriptor> netShareCredentialDescriptors)
        {
            bool shareExists;
            string errMsg;
            ShareHandler.CreateShare(hostName, shareLocalPath, shareName, shareDescription, netShareCredentialDescriptors, out shareExists, out errMsg);
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new ProvisioningException("Cannot create share. " + errMsg);
            }

            if (!shareExists)
            {
                return;
            }

            // shareExists is overwritten here, and the value from the delete is not examined; only
            // the error text decides whether to go on.
            ShareHandler.DeleteShare(hostName, shareName, out shareExists, out errMsg);
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new ProvisioningException("Cannot delete existing share. " + errMsg);
            }

            ShareHandler.CreateShare(hostName, shareLocalPath, shareName, shareDescription, netShareCredentialDescriptors, out shareExists, out errMsg);
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new ProvisioningException("Cannot recreate existing share. " + errMsg);
            }
        }
    }
}
