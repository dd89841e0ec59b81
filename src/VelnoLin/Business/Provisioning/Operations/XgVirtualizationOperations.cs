/*
 * Swaps an executable for a proxy executable and adds a proxy ini file in each destination folder
 * of a request, keeping backups of the originals. Execute checks the request once, then for each
 * folder checks for cancellation and calls ExecuteInternal. ExecuteInternal backs up or clears the
 * existing files, copies in the two proxy sources and confirms that both exist. Folders already
 * done stay changed if a later folder fails or is cancelled.
 */
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Implementation of <see cref="IXgVirtualization"/>.
    /// </summary>
	public abstract class XgVirtualizationOperations
	{
        /// <summary>
        /// Executes a <see cref="IXgVirtualization"/> request.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        public static void Execute(IXgVirtualization request, CancellationToken cancellationToken)
        {
            // Runs once, before any folder is touched.
            XgVirtualizationValidation.Assert(request);

            foreach (var destinationFolder in request.DestinationFolders)
            {
                // Cancellation is checked only between folders, so a folder that has started is
                // finished first.
                cancellationToken.ThrowIfCancellationRequested();

                ExecuteInternal(destinationFolder, request);
            }
        }

        /// <summary>
        /// Internal executon.
        /// </summary>
        /// <param name="destinationFolder"></param>
        /// <param name="request"></param>
        private static void ExecuteInternal(string destinationFolder, IXgVirtualization request)
        {
            // The current and old executable paths name the same file, and the two .bak paths are
            // the backup targets.
            string sidexisExeFilePath = Path.Combine(destinationFolder, "Sidexis.exe"),
                sidexisProxyIniFilePath = Path.Combine(destinationFolder, "SidexisProxy.ini"),
                oldSidexisExeFilePath = Path.Combine(destinationFolder, "Sidexis.exe"),
                newSidexisExeFilePath = Path.Combine(destinationFolder, "Sidexis.exe.bak"),
                oldSidexisIniFilePath = Path.Combine(destinationFolder, "Sidexis.ini"),
                newSidexisIniFilePath = Path.Combine(destinationFolder, "Sidexis.ini.bak");

            // keeps an existing backup of the executable, otherwise creates it
            if (File.Exists(newSidexisExeFilePath))
            {
                // With a backup already present, the executable is deleted rather than moved,
                // because File.Move throws if the backup file already exists and the first backup
                // would otherwise be lost.
                if (File.Exists(sidexisExeFilePath))
                {
                    System.IO.File.Delete(sidexisExeFilePath);
                }
            }
            else if (File.Exists(oldSidexisExeFilePath))
            {
                System.IO.File.Move(oldSidexisExeFilePath, newSidexisExeFilePath);
            }

            // keeps an existing backup of the ini file, otherwise creates it
            if (File.Exists(newSidexisIniFilePath))
            {
                // When the ini backup exists, only the proxy ini is deleted here, and the original
                // ini stays in place.
                if (File.Exists(sidexisProxyIniFilePath))
                {
                    System.IO.File.Delete(sidexisProxyIniFilePath);
                }
            }
            else if (File.Exists(oldSidexisIniFilePath))
            {
                System.IO.File.Move(oldSidexisIniFilePath, newSidexisIniFilePath);
            }

            // Overwrite is true, so the copy replaces an executable that was not moved away or was
            // left by an earlier run.
            System.IO.File.Copy(request.SidexisProxyExeSource, sidexisExeFilePath, true);
            System.IO.File.Copy(request.SidexisProxyIniSource, sidexisProxyIniFilePath, true);

            // Each folder must end with both proxy files present, otherwise the whole request
            // stops with a ProvisioningException.
            if (!File.Exists(sidexisExeFilePath) || !File.Exists(sidexisProxyIniFilePath))
            {
                throw new ProvisioningException("Error while copying the proxy files to the destination folder.");
            }
        }
    }
}
