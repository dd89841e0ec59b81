/*
 * Replaces a viewer installation by deleting the destination folder, copying tool and viewer
 * folders into place and then removing files the request lists as obsolete. DeployViewerSetup
 * drives the steps in order: validation, folder removal, copying, obsolete-file cleanup. The copy
 * and delete helpers put their failures into error lists, and the caller decides whether to throw.
 * Errors from removing the folder or copying end the deployment with a ProvisioningException.
 * Obsolete-file failures are only returned through the out collection. The cancellation token is
 * checked between steps, so a cancel stops the work part way.
 */
namespace VelnoLin.Business.Provisioning.Operations
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Validators;
    using VelnoLin.Infrastructure.Core;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Infrastructure.Core.IO;

    /// <summary>
    /// Contains operations for deploying the viewer setup.
    /// </summary>
    public static class DeployViewerSetupOperations
    {
        /// <summary>
        /// Passed to FolderHandler.DeleteFolder as the retry count when the destination directory
        /// is removed.
        /// </summary>
        private const int RetryCount = 3;

        /// <summary>
        /// Does the actual deployment using the provided request.
        /// </summary>
        /// <param name="request">The values used during deployment.</param>
        /// <param name="obsoleteFileDeleteErrors">Errors on deleting the obsolete files specified in <paramref name="request"/>.</param>
        /// <param name="cancellationToken">A token which can be used to cancel running this operation.</param>
        /// <exception cref="OperationCanceledException">The operation was cancelled via <paramref name="cancellationToken"/>.</exception>
        public static void DeployViewerSetup(IDeployViewerSetup request, out IReadOnlyCollection<string> obsoleteFileDeleteErrors, CancellationToken cancellationToken)
        {
            DeployViewerSetupValidation.Assert(request);

            cancellationToken.ThrowIfCancellationRequested();

            // One variable first holds the folder-removal errors and is then reused for the copy
            // errors; empty or null means success at each stage.
            string folderRemoveErrors = null;
            FolderHandler.DeleteFolder(request.DestinationDirectory, RetryCount, ref folderRemoveErrors);

            if (string.IsNullOrEmpty(folderRemoveErrors))
            {
                // Runs only when the old destination folder was removed without errors, so the
                // copy never lands on top of leftover files.
                CopyViewerSetup(request, out folderRemoveErrors, cancellationToken);

                if (!string.IsNullOrEmpty(folderRemoveErrors))
                {
                    throw new ProvisioningException("Cannot deploy viewer setup. " + folderRemoveErrors);
                }

                // Reached only after a clean copy, so obsolete files are removed only from a
                // working deployment. This is the only path that assigns the out parameter, as
                // both other paths throw.
                DeleteObsoleteFiles(request?.ObsoleteFiles, out obsoleteFileDeleteErrors, cancellationToken);
            }
            #region Error-handling
            else
            {
                throw new ProvisioningException("Cannot remove existing files from '" + request.DestinationDirectory
                                              + "'. The directory may be in use by another program. " + folderRemoveErrors);
            }
            #endregion
        }

        /// <summary>
        /// A null list gives an empty error collection. A file that does not exist is skipped
        /// without an error. Each failing delete adds one message and the loop continues.
        /// Cancellation is checked outside the try, so it stops the loop instead of being recorded.
        /// </summary>
        private static void DeleteObsoleteFiles(List<string> obsoleteFiles, out IReadOnlyCollection<string> obsoleteFileDeleteErrors, CancellationToken cancellationToken)
        {
            List<string> errors = new List<string>();
            obsoleteFiles?.ForEach(file =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception ex)
                {
                    errors.Add($"Could not delete obsolete {file}: {ex}");
                }
            });

            obsoleteFileDeleteErrors = errors;
        }

        private static void CopyViewerSetup(IDeployViewerSetup request, out string allErrorMessages, CancellationToken cancellationToken)
        {
            List<string> errors = new List<string>();
            // The parent of the destination directory. For example, "C:\App\Viewer" becomes
            // "C:\App\Viewer\..". The viewer launcher files and the Media folder are removed from
            // there, and the "Vi" folder is copied there.
            string sidexisGPath = Path.Combine(request.DestinationDirectory, "..");

            // If any of these deletions throws, the remaining ones are skipped and the exception
            // is stored as an error message. The copy steps below still run.
            try
            {
                DeleteFile(sidexisGPath, "StartSidexisViewer.exe", cancellationToken);
                DeleteFile(sidexisGPath, "Autorun.exe", cancellationToken);
                DeleteFile(sidexisGPath, "Autorun.ini", cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                DeleteFolder(sidexisGPath, "Media", cancellationToken);
            }
            catch (Exception ex)
            {
                errors.Add(ex.ToLogMessage("Error on deleting files or folder while deploying viewer setup."));
            }

            // Each copy adds its errors to the shared list and does not throw, so a failed folder
            // does not stop the others. Cancellation is checked before each copy.
            CopyFolder(request.SourceTools, request.DestTools, "DotNet4", true, errors, cancellationToken);
            CopyFolder(request.SourceTools, request.DestTools, "VC2010redist", true, errors, cancellationToken);
            CopyFolder(request.SourceTools, request.DestTools, "VC2013redist", true, errors, cancellationToken);
            CopyFolder(request.SourceTools, request.DestTools, "VC2019redist", true, errors, cancellationToken);
            string sidexisWinPath = Path.Combine(request.SourceDirectory, "Vi");
            CopyFolder(sidexisWinPath, sidexisGPath, string.Empty, true, errors, cancellationToken);

            var sidexis3gRootPath = Path.Combine(request.SourceDirectory, "SIDEXIS3G");
            CopyFolder(sidexis3gRootPath, request.DestinationDirectory, @"PDATA\Configuration", true, errors, cancellationToken);
            CopyFolder(sidexis3gRootPath, request.DestinationDirectory, @"PDATA\MediaDescriptors", true, errors, cancellationToken);

            // When no errors were collected this is an empty string, which the caller treats as
            // success.
            allErrorMessages = string.Join(", ", errors);
        }

        private static void DeleteFile(string rootPath, string fileName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            string iniPath = Path.Combine(rootPath, fileName);
            if (File.Exists(iniPath))
            {
                File.Delete(iniPath);
            }
        }

        private static void DeleteFolder(string rootPath, string folderName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            string folderPath = Path.Combine(rootPath, folderName);
            if (Directory.Exists(folderPath))
            {
                // Deletes recursively, so the Media folder is removed together with everything
                // inside it.
                Directory.Delete(folderPath, recursive: true);
            }
        }

        private static void CopyFolder(string sourceFolder, string destinationFolder, string folderName, bool copySubFolders, List<string> allErrors, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            string errors;
            FolderHandler.CopyFolder(sourceFolder, destinationFolder, folderName, copySubFolders, out errors);
            // Only non-blank error text is added, so an empty result from FolderHandler does not
            // add an empty entry to the joined message.
            if (!string.IsNullOrWhiteSpace(errors))
            {
                allErrors.Add(errors);
            }
        }
    }
}
