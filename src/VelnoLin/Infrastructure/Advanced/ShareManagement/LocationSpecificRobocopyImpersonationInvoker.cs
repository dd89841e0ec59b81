/*
 * Runs Windows Robocopy as a child process to move, mirror-copy or selectively copy folder trees,
 * optionally under stored impersonation credentials. Each public method trims the folder paths and
 * exclude entries, then hands a lambda for its private worker to VerboseExecution.DoExecute along
 * with that worker's name. Each worker builds a Robocopy argument string and fetches credentials
 * from ProvideImpersonationUserCredentials. It then starts Robocopy.exe in the system folder and
 * waits for it. Any text on the error stream, or an exit code above 7, becomes a
 * ProvisioningException that points to the appended log file.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.Processes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VelnoLin.Infrastructure.Advanced.ShareManagement
{
    internal class LocationSpecificRobocopyImpersonationInvoker
    {
        /// <summary>
        /// Both separator kinds are trimmed so that a trailing '/' or '\' is removed the same way.
        /// </summary>
        private static readonly char[] _pathSeparatorsToTrim = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        /// <summary>
        /// Set once in the constructor to the Windows system folder and used as the working
        /// directory for every Robocopy launch.
        /// </summary>
        private readonly string ROBOCOPY_WORKING_DIRECTORY;
        private readonly ILogger _logger;
        private readonly UserCredentials _impersonationUserCredentials;
        private readonly bool _isImpersonationRequired;
        private readonly VerboseExecution _verboseExecution;

        public LocationSpecificRobocopyImpersonationInvoker(
            ILogger logger,
            UserCredentials impersonationUserCredentials,
            bool isImpersonationRequired)
        {
            // On Windows this resolves to the system directory, where Robocopy.exe normally
            // resides.
            ROBOCOPY_WORKING_DIRECTORY = System.Environment.GetFolderPath(Environment.SpecialFolder.System);

            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // Shares the same logger, so the wrapped Robocopy calls log to the same place as this
            // class.
            _verboseExecution = new VerboseExecution(logger);
            // Credentials are required even when isImpersonationRequired is false; they are only
            // passed on when the flag is true.
            _impersonationUserCredentials = impersonationUserCredentials ?? throw new ArgumentNullException(nameof(impersonationUserCredentials));
            _isImpersonationRequired = isImpersonationRequired;
        }

        public void MoveAllDirectoriesAndFilesExcept(
            string sourceDirectory,
            string targetDirectory,
            IEnumerable<string> excludeDirectoryPatterns,
            IEnumerable<string> exceptFiles,
            string logFileFullName)
        {
            var findMatchesInAllRootLevelDirectoryNames = excludeDirectoryPatterns == null
                ? null
                : BuildRobocopyCompatibleRootLevelExcludeDirectories(sourceDirectory, excludeDirectoryPatterns);



            string sourceDir = NormalizeFolderName(sourceDirectory);
            string destDir = NormalizeFolderName(targetDirectory);
            // A null pattern list yields an empty list, which makes the worker omit /XD entirely.
            var directoryExcludes = findMatchesInAllRootLevelDirectoryNames != null
                ? new List<string>().Concat(findMatchesInAllRootLevelDirectoryNames.Select(NormalizeFolderNameForExclude)).ToList()
                : new List<string>();
            // File excludes get the same trimming as folder excludes and are passed to Robocopy
            // after /XF.
            var fileExcludes = exceptFiles != null
                ? new List<string>().Concat(exceptFiles.Select(NormalizeFolderNameForExclude)).ToList()
                : new List<string>();

            _verboseExecution.DoExecute(
                () => RobocopyMoveAllDirectoriesAndFilesExceptImpersonated(sourceDir, destDir, directoryExcludes, fileExcludes, logFileFullName),
                nameof(RobocopyMoveAllDirectoriesAndFilesExceptImpersonated));
        }

        public void CopyDirectory(
            string sourceDirParam,
            string destDirParam,
            IEnumerable<string> excludesParam,
            bool keepExtraOrAlteredFiles,
            string logFileFullName)
        {
            string sourceDir = NormalizeFolderName(sourceDirParam);
            string destDir = NormalizeFolderName(destDirParam);
            // A null exclude list becomes empty, so CopyDirectoryImpersonated can enumerate it
            // without a null check.
            var excludes = excludesParam == null
                ? new List<string>()
                : excludesParam.Select(NormalizeFolderNameForExclude).ToList();

            _verboseExecution.DoExecute(
                () => CopyDirectoryImpersonated(keepExtraOrAlteredFiles, logFileFullName, sourceDir, destDir, excludes),
                nameof(CopyDirectoryImpersonated));
        }

        public void CopyOrReplaceFiles(
            string srcFilesRootFolder,
            string targetRootFolderFullName,
            ICollection<string> filesToCopy,
             string logFileFullName)
        {
            string sourceDir = NormalizeFolderName(srcFilesRootFolder);
            string destDir = NormalizeFolderName(targetRootFolderFullName);

            _verboseExecution.DoExecute(
                () => CopyOrReplaceFilesImpersonated(sourceDir, destDir, filesToCopy, logFileFullName),
                nameof(CopyOrReplaceFilesImpersonated));
        }


        private void CopyDirectoryImpersonated(
            bool keepExtraOrAlteredFiles,
            string logFileFullName, 
            string sourceDir, 
            string destDir, 
            ICollection<string> excludes)
        {
            // /XO /XN /XC skip files that are older, newer or changed relative to the destination,
            // so existing altered files are kept. Without them, Robocopy overwrites those files.
            // /A-:r clears the read-only attribute on copied files, and /r:4 /w:5 retry four times
            // with five seconds between tries.
            var parameters = keepExtraOrAlteredFiles
                ? $"/E /A-:r /r:4 /w:5 /V /NP /XO /XN /XC /TEE \"{sourceDir}\" \"{destDir}\" /LOG+:\"{logFileFullName}\""
                : $"/E /A-:r /r:4 /w:5 /V /NP /TEE \"{sourceDir}\" \"{destDir}\" /LOG+:\"{logFileFullName}\"";

            // The /XD switch is appended only when there are entries, because a bare /XD followed
            // by nothing would be an empty exclusion.
            if (excludes.IsNotNullOrEmpty())
            {
                parameters += " /XD";
                foreach (string exclude in excludes)
                {
                    // Each entry is quoted so that paths containing spaces stay one argument.
                    parameters += $" \"{exclude}\"";
                }
            }

            var impersonationUserCredentials = ProvideImpersonationUserCredentials();

            var robocopyExitCode = ProcessHandler.StartProcessAndWait("Robocopy.exe", parameters, ROBOCOPY_WORKING_DIRECTORY, ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, impersonationUserCredentials, out string _, out string errorOutput);

            if (!string.IsNullOrEmpty(errorOutput))
            {
                throw new ProvisioningException($"Robocopy exit code ({robocopyExitCode}) indicates an error." + $" " + $"See further details in the according logfile: '{logFileFullName}'");
            }

            // Exit codes 0 to 7 are Robocopy's success or partial-success range and pass through
            // without an exception.
            EvaluateRobocopyExitCode(logFileFullName, robocopyExitCode);
        }

        private void CopyOrReplaceFilesImpersonated(string sourceDir, string destDir, ICollection<string> filesToCopy, string logFileFullName)
        {
            // filesToCopy is enumerated once. An empty collection leaves no file names after the
            // two folders.
            var filesArray = filesToCopy.Select(file => $"\"{file}\"").ToArray();
            var filesParameter = filesArray.Length == 1
                ? filesArray.First()
                : string.Join(" ", filesArray);

            // No /E here, so only the named files in the root of sourceDir are copied, replacing
            // any same-named files in destDir.
            var parameters = $"/A-:r /r:4 /w:5 /V /NP /TEE \"{sourceDir}\" \"{destDir}\" {filesParameter} /LOG+:\"{logFileFullName}\"";

            var impersonationUserCredentials = ProvideImpersonationUserCredentials();

            int? robocopyExitCode = ProcessHandler.StartProcessAndWait("Robocopy.exe", parameters, ROBOCOPY_WORKING_DIRECTORY, ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, impersonationUserCredentials, out _, out string errorOutput);

            if (!string.IsNullOrEmpty(errorOutput))
            {
                throw new ProvisioningException($"Robocopy exit code ({robocopyExitCode}) indicates an error." + $" " + $"See further details in the according logfile: '{logFileFullName}'");
            }

            EvaluateRobocopyExitCode(logFileFullName, robocopyExitCode);
        }

        private void RobocopyMoveAllDirectoriesAndFilesExceptImpersonated(string sourceDir, string destDir, List<string> directoryExcludes, List<string> fileExcludes, string logFileFullName)
        {
            // /MOVE deletes each file and folder from the source after copying it, so the excludes
            // added below are what stays behind in sourceDir.
            var parameters = $"/MOVE /E /A-:r /r:4 /w:5 /V /NP /TEE \"{sourceDir}\" \"{destDir}\" /LOG+:\"{logFileFullName}\"";
            if (directoryExcludes.IsNotNullOrEmpty())
            {
                parameters += " /XD";
                foreach(var directoryExlude in directoryExcludes)
                {
                    parameters += $" \"{directoryExlude}\"";
                }
            }
            if (fileExcludes.IsNotNullOrEmpty())
            {
                parameters += " /XF";
                foreach (var fileExlude in fileExcludes)
                {
                    parameters += $" \"{fileExlude}\"";
                }
            }

            var impersonationUserCredentials = ProvideImpersonationUserCredentials();

            var robocopyExitCode = ProcessHandler.StartProcessAndWait("Robocopy.exe", parameters, ROBOCOPY_WORKING_DIRECTORY, ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, impersonationUserCredentials, out string _, out string errorOutput);

            if (!string.IsNullOrEmpty(errorOutput))
            {
                throw new ProvisioningException($"Robocopy exit code ({robocopyExitCode}) indicates an error." + $" " + $"See further details in the according logfile: '{logFileFullName}'");
            }

            EvaluateRobocopyExitCode(logFileFullName, robocopyExitCode);
        }

        /// <summary>
        /// A null exit code compares as false against 7, so it never throws here. Only codes of 8
        /// and above, such as 8 or 16, raise the exception.
        /// </summary>
        private static void EvaluateRobocopyExitCode(object logFileFullName, int? robocopyExitCode)
        {
            if (robocopyExitCode > 7)
            {
                throw new ProvisioningException($"Robocopy exit code ({robocopyExitCode}) indicates an error." +
                    $" See further details in the according logfile: '{logFileFullName}'");
            }
        }

        private UserCredentials ProvideImpersonationUserCredentials()
        {
            // Returning null tells ProcessHandler to start Robocopy without alternate credentials.
            if (!_isImpersonationRequired)
            {
                _logger.Info("Calling robocopy without impersonation.");
                return null;
            }

            var impersonationUserCredentials = _impersonationUserCredentials;
            // The credentials object is written to the log through its string form.
            _logger.Info($"Calling robocopy with impersonation credentials '{impersonationUserCredentials}'.");
            return impersonationUserCredentials;
        }

        /// <summary>
        /// During <see cref="MoveAllDirectoriesAndFilesExcept"/>: 
        /// If a reparse class folder is still referenced by a handle in the current process it causes:
        /// [13:33:15] G:\sources\cs\Microsoft\VisualStudio\TestWe
        ///	UnknownReparseTag: 0x9000002B: GetLastError: 0x00000091
        ///	Return code 0x00000039 indicates an error: -1073740755 = c0000035 = STATUS_OBJECT_NAME_COLLISION.
        /// For example an AppData subfolder class folder contains a Desktop.ini file that has a self pointing symbolic link or
        /// some other folders contain such a file with references to % PROFILE % variables.
        /// </summary>
        private static IEnumerable<string> BuildRobocopyCompatibleRootLevelExcludeDirectories(string secureMediaShareUncPath, IEnumerable<string> excludeDirectoryPatterns)
        {
            // Patterns are yielded one by one in input order. Duplicates are kept, and a null
            // entry would fail on Contains.
            foreach (var pattern in excludeDirectoryPatterns)
            {
                if (pattern.Contains("*"))
                {
                    yield return Path.Combine(secureMediaShareUncPath, pattern);
                }
                else
                {
                    yield return pattern;
                }
            }
        }

        private static string NormalizeFolderName(string sourceDirectory)
        {
            // Removes every trailing separator, so "D:\data\\" becomes "D:\data". This keeps a
            // closing quote from following a backslash on the Robocopy command line.
            return sourceDirectory.TrimEnd(_pathSeparatorsToTrim);
        }

        private static string NormalizeFolderNameForExclude(string sourceDirectory)
        {
            // Drive paths go to FolderHandler instead of being trimmed, because trimming "C:\"
            // would leave the drive-relative "C:".
            return FolderHandler.PathIsDrive(sourceDirectory)
                ? FolderHandler.NormalizeFolderName(sourceDirectory)
                : sourceDirectory.TrimEnd(_pathSeparatorsToTrim);
        }
    }
}
