using System;
using System.IO;
using System.Threading;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Creates, checks, copies and deletes folders. The methods with an error message report
    /// failures there (empty on success) instead of throwing.
    /// </summary>
    public static class FolderHandler
    {
        /// <summary>
        /// Tries of <see cref="ReliableCreate"/> and <see cref="ReliableExists"/>, and the wait between them.
        /// </summary>
        private const int ReliableTries = 3;
        private const int ReliableRetryWaitInMs = 200;

        /// <summary>
        /// The full folder name ending in a separator ("C:" gives "C:\", "D:\Share" gives "D:\Share\").
        /// </summary>
        public static string NormalizeFolderName(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName))
                return string.Empty;

            var normalized = folderName.Trim();
            return normalized.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) ||
                   normalized.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                ? normalized
                : normalized + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Whether the path names only a drive ("C:" or "C:\").
        /// </summary>
        public static bool PathIsDrive(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            var trimmed = path.Trim().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return trimmed.Length == 2 && char.IsLetter(trimmed[0]) && trimmed[1] == Path.VolumeSeparatorChar;
        }

        /// <summary>
        /// Whether both names lead to the same folder, whatever their case and trailing separators.
        /// </summary>
        public static bool AreFoldersEqual(string firstFolder, string secondFolder)
        {
            return string.Equals(NormalizeFolderName(firstFolder), NormalizeFolderName(secondFolder), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the path lies on this computer: a local path, or a UNC name whose host is this one.
        /// </summary>
        public static bool IsPathOnLocalHost(string path)
        {
            var uncName = new UncName(path, true);
            return !uncName.IsValid || uncName.IsOnLocalHost;
        }

        public static bool IsRootFolder(DirectoryInfo directoryInfo)
        {
            return directoryInfo.Parent == null;
        }

        public static bool IsProgramFilesFolder(DirectoryInfo directoryInfo)
        {
            return IsSpecialFolder(directoryInfo, Environment.SpecialFolder.ProgramFiles) || IsSpecialFolder(directoryInfo, Environment.SpecialFolder.ProgramFilesX86);
        }

        public static bool IsProgramDataFolder(DirectoryInfo directoryInfo)
        {
            return IsSpecialFolder(directoryInfo, Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// Creates the folder and its parents; an existing folder is kept.
        /// </summary>
        public static void CreateFolder(string folder, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on creating folder '{0}'.", folder);
            }
        }

        /// <summary>
        /// Creates the folder and checks that it exists afterwards, trying again a few times (a
        /// folder on a share may show up late).
        /// </summary>
        public static void ReliableCreate(LocalPathName folder, out string errorMessage)
        {
            if (folder == null || !folder.IsValid)
            {
                errorMessage = "Cannot create folder. " + (folder == null ? "No folder given." : folder.ToLogMessageInternal());
                return;
            }

            for (var tries = 1; ; tries++)
            {
                CreateFolder(folder.ToString(), out errorMessage);
                if (string.IsNullOrEmpty(errorMessage) && ReliableExists(folder, out errorMessage))
                    return;

                if (tries >= ReliableTries)
                {
                    if (string.IsNullOrEmpty(errorMessage))
                        errorMessage = "Folder '" + folder + "' does not exist after creating it.";
                    return;
                }

                Thread.Sleep(ReliableRetryWaitInMs);
            }
        }

        /// <summary>
        /// Whether the folder exists. Unlike Directory.Exists, a folder that cannot be checked (no
        /// access, invalid name) gives an error message instead of false.
        /// </summary>
        public static bool ReliableExists(LocalPathName folder, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (folder == null || !folder.IsValid)
            {
                errorMessage = "Cannot check folder. " + (folder == null ? "No folder given." : folder.ToLogMessageInternal());
                return false;
            }

            for (var tries = 1; ; tries++)
            {
                try
                {
                    var attributes = File.GetAttributes(folder.ToString());
                    if (attributes.HasFlag(FileAttributes.Directory))
                        return true;

                    errorMessage = "'" + folder + "' is a file, not a folder.";
                    return false;
                }
                catch (FileNotFoundException)
                {
                    return false;
                }
                catch (DirectoryNotFoundException)
                {
                    return false;
                }
                catch (Exception ex)
                {
                    if (tries >= ReliableTries)
                    {
                        errorMessage = ex.ToLogMessage("Error on checking whether folder '{0}' exists.", folder);
                        return false;
                    }
                }

                Thread.Sleep(ReliableRetryWaitInMs);
            }
        }

        /// <summary>
        /// Makes the folder of a configured location usable: environment variables expanded, the
        /// full path taken and the folder created. Returns that folder.
        /// </summary>
        public static string PrepareDesignatedFolder(string designatedFolder, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var folder = Path.GetFullPath(Environment.ExpandEnvironmentVariables(designatedFolder));
                CreateFolder(folder, out errorMessage);
                return string.IsNullOrEmpty(errorMessage) ? folder : null;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on preparing folder '{0}'.", designatedFolder);
                return null;
            }
        }

        /// <summary>
        /// Deletes the folder with everything in it, trying up to retryCount times (files may still
        /// be held briefly); a missing folder is no error. The errors of the last try are added to
        /// errorMessage.
        /// </summary>
        public static void DeleteFolder(string folder, int retryCount, ref string errorMessage)
        {
            for (var tries = 1; ; tries++)
            {
                try
                {
                    if (Directory.Exists(folder))
                        Directory.Delete(folder, true);
                    return;
                }
                catch (Exception ex)
                {
                    if (tries >= Math.Max(1, retryCount))
                    {
                        var message = ex.ToLogMessage("Error on deleting folder '{0}'.", folder);
                        errorMessage = string.IsNullOrEmpty(errorMessage) ? message : errorMessage + " " + message;
                        return;
                    }
                }

                Thread.Sleep(ReliableRetryWaitInMs);
            }
        }

        /// <summary>
        /// Copies the folder folderName of sourceFolder into destinationFolder (with its subfolders
        /// if asked to), overwriting files; an empty folderName copies the content of sourceFolder
        /// itself. The errors of all files are joined in errorMessage.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destinationFolder, string folderName, bool copySubFolders, out string errorMessage)
        {
            var source = string.IsNullOrEmpty(folderName) ? sourceFolder : Path.Combine(sourceFolder, folderName);
            var destination = string.IsNullOrEmpty(folderName) ? destinationFolder : Path.Combine(destinationFolder, folderName);
            var errors = new System.Collections.Generic.List<string>();
            try
            {
                if (!Directory.Exists(source))
                {
                    errorMessage = "Folder '" + source + "' does not exist.";
                    return;
                }

                var searchOption = copySubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                Directory.CreateDirectory(destination);
                foreach (var directory in Directory.EnumerateDirectories(source, "*", searchOption))
                    Directory.CreateDirectory(Path.Combine(destination, directory.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));

                foreach (var file in Directory.EnumerateFiles(source, "*", searchOption))
                {
                    var target = Path.Combine(destination, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    try
                    {
                        File.Copy(file, target, true);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex.ToLogMessage("Error on copying file '{0}' to '{1}'.", file, target));
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(ex.ToLogMessage("Error on copying folder '{0}' to '{1}'.", source, destination));
            }

            errorMessage = string.Join(", ", errors);
        }

        private static bool IsSpecialFolder(DirectoryInfo directoryInfo, Environment.SpecialFolder specialFolder)
        {
            var path = Environment.GetFolderPath(specialFolder);
            return !string.IsNullOrEmpty(path) && AreFoldersEqual(directoryInfo.FullName, path);
        }
    }
}
