/*
 * Restores settings from a previous installation. It reads that installation's product id from the
 * 64-bit HKLM registry view and, when found, copies the .ini and .xml files from the matching
 * history folder under common application data into the request's destination directory using
 * Robocopy. RestoreLegacyFolder handles validation, cancellation checks, the registry lookup and
 * the folder check, and turns every failure into a ProvisioningException. CopyDir builds the
 * Robocopy command line and writes the log, and reports problems only through its errorMessage out
 * parameter.
 */
namespace VelnoLin.Business.Provisioning.Operations
{
    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Validators;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Infrastructure.Core.IO;
    using VelnoLin.Infrastructure.Core.Processes;
    using VelnoLin.Infrastructure.Core.WindowsRegistry;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Restores legacy folder.
    /// </summary>
    public abstract class RestoreLegacyFolderOperations
    {
        /// <summary>
        /// <para>RestoreLegacyFolder method.</para>
        /// <para>Restores legacy folder.</para>
        /// </summary>
        /// <param name="request">Required: Contains all necessary parameters to execute this method.</param>
        /// <param name="infoToAppend">Required: Variable to append information about the restore legacy folder.</param>
        /// <param name="cancellationToken">The cancellation token can be used to cancel the deployment process by the user.</param>
        /// <exception cref = "ProvisioningException">Occurs when a restore legacy folder error occured.Additional Info: " + errorMessage + "."</exception >
        /// <exception cref = "OperationCanceledException" >Occurs when operation was manually canceled.</exception>
        public static void RestoreLegacyFolder(IRestoreLegacyFolder request, out List<string> infoToAppend, CancellationToken cancellationToken)
        {
            RestoreLegacyFolderValidation.Assert(request);

            cancellationToken.ThrowIfCancellationRequested();
            infoToAppend = new List<string>();

            // A non-empty errorMessage means the read itself failed; a missing key or value is
            // reported through the two flags instead and is treated below as a first installation.
            string previousProductId = RegistryHandler.ReadStringValue(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\Evvovik\SIDEXIS4\Provisioning\PreviousProductId", out bool regKeyNonExistent, out bool regValueNonExistent, out string errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException($"Unable to read previous product id from registry. {errorMessage}");
            }

            cancellationToken.ThrowIfCancellationRequested();
            // The key and value must both exist and hold a non-null string; otherwise the method
            // ends normally with an informational message rather than an error.
            if (!(regKeyNonExistent || regValueNonExistent) && previousProductId != null)
            {
                string previousLocalMachineFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Evvovik", @"Sidexis4", @"History", previousProductId);
                if (Directory.Exists(previousLocalMachineFolder))
                {
                    CopyDir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Evvovik", @"Sidexis4", @"History", previousProductId), request.DestinationDirectory
                        , new string[] { "*.ini", "*.xml" }, "RestoreLegacyFiles.log", out errorMessage);

                    // CopyDir signals every failure only through errorMessage: log creation,
                    // process start, and Robocopy exit codes above 7. An empty message is
                    // therefore the only success signal here.
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        infoToAppend.Add($"Legacy folder restored from previous version folder '{previousLocalMachineFolder}'.");
                    }
                    else
                    {
                        throw new ProvisioningException($"Cannot restore legacy folder from previous version folder '{previousLocalMachineFolder}'. {errorMessage}");
                    }
                }
                else
                {
                    throw new ProvisioningException($"Cannot restore legacy folder. Previous version folder '{previousLocalMachineFolder}' does not exist. {errorMessage}");
                }
            }
            else
            {
                infoToAppend.Add($"No previous SIDEXIS 4 version found. No need to restore legacy folder.");
                return;
            }
        }

        /// <summary>
        /// <para>CopyDir method.</para>
        /// <para>Copies the original dir to the destination dir.</para>
        /// </summary>
        /// <param name="sourceDirParam">Required: The source directory.</param>
        /// <param name="destDirParam">Required: The destination directory.</param>
        /// <param name="includesParam">Required: Parameters that are included.</param>
        /// <param name="logfileName">Required: The log file name.</param>
        /// <param name="errorMessage">Required: Variable to append error message.</param>
        private static void CopyDir(object sourceDirParam, object destDirParam, IEnumerable<string> includesParam, object logfileName, out string errorMessage)
        {
            char[] toTrim = new char[] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Trailing separators are removed so a path such as C:\a\ does not end in a backslash
            // right before the closing quote added below, where the command-line parser would read
            // \" as an escaped quote.
            string sourceDir = ((string)sourceDirParam).TrimEnd(toTrim);
            string destDir = ((string)destDirParam).TrimEnd(toTrim);
            // A null filter list becomes empty, in which case Robocopy receives no file patterns
            // and falls back to copying all files.
            List<string> includes = includesParam != null ? includesParam.Select(str => str.TrimEnd(toTrim)).ToList() : new List<string>();
            LocalPathName logFile = new LocalPathName(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Evvovik", @"Log", "VelnoLin.Business.Provisioning.ProvisioningSteps", (string)logfileName), false);
            FileHandler.CreateFile(logFile, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            // /E copies subfolders including empty ones, /A-:r clears read-only on copied files,
            // /r:4 /w:5 give four retries five seconds apart, /TEE writes to console and log, and
            // /LOG overwrites the log.
            string args = $"/E /A-:r /r:4 /w:5 /V /NP /TEE \"{sourceDir}\" \"{destDir}\" /LOG:\"{logFile}\"";
            if (includes.IsNotNullOrEmpty())
            {
                foreach (string include in includes)
                {
                    // Patterns go after the destination, where Robocopy expects file filters, for
                    // example "*.ini" "*.xml".
                    args += $" \"{include}\"";
                }
            }

            int? exitCode = ProcessHandler.StartProcessAndWait("Robocopy.exe", args, null, ProcessHandler.Options.CreateNoWindow, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            // Robocopy codes 0 to 7 combine success flags (1 = files copied, 3 = copied plus extra
            // destination files), while 8 and above mean failed copies; a null exit code compares
            // false here and counts as success.
            if (exitCode > 7)
            {
                errorMessage = "Robocopy exit code indicates an error.";
            }
        }
    }
}
