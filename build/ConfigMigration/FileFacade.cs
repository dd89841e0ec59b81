using ConfigMigration.Contracts;

using VelnoLin.Tools.Extensions.Logging.Contracts;

using System;
using System.Collections.Generic;
using System.IO;

namespace ConfigMigration
{
    /// <summary>
    /// File and folder operations used by the migration; every step is logged, and failures are
    /// logged rather than thrown back to the caller.
    /// </summary>
    public class FileFacade : IFileFacade
    {
        public FileFacade(ILoggerService loggerService)
        {
            Logger = loggerService.GetLogger(GetType());
        }

        #region Properties & Fields - Non-Public

        protected ILogger Logger { get; set; }

        #endregion

        #region Methods - Public

        /// <summary>
        /// Appends a trailing backslash only when missing, so "C:\\Data" and "C:\\Data\\" both
        /// become "C:\\Data\\"; a null path throws.
        /// </summary>
        public string EnsurePostfixBackSlash(string path)
        {
            return path.EndsWith("\\")
                ? path
                : path + "\\";
        }

        #region Copy directory and file

        /* Copies a directory recursively. Creates destDirName if it does not exist. */

        public void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs, IList<string> foldersCreated, IDictionary<string, string> filesCopied)
        {
            Logger.Debug("[CopyDirectory] Enter");
            Logger.Debug($"[CopyDirectory] Source directory      = '{sourceDirName}'");
            Logger.Debug($"[CopyDirectory] Destination directory = '{destDirName}'");
            
            // Any exception below is logged and swallowed, so the caller cannot tell a partial
            // copy from a complete one except by the lists it passed in.
            try
            {
                var dir = new DirectoryInfo(sourceDirName);

                
                // A missing source is logged as an error and nothing is copied or recorded.
                if (!dir.Exists)
                {
                    Logger.Error($"[CopyDirectory] Source directory '{sourceDirName}' does not exist!");
                    return;
                }

                // Subdirectories are read before the destination is created, which matters when
                // the destination lies inside the source.
                var dirs = dir.GetDirectories();

                // If the destination cirectory does not exist, create it.
                if (!Directory.Exists(destDirName))
                {
                    Logger.Info($"[CopyDirectory] Destination directory '{destDirName}' does not exist. Creating directory...");
                    Directory.CreateDirectory(destDirName);
                    // Creation is checked again so that a folder that still does not exist is
                    // neither reported as created nor filled.
                    if (! Directory.Exists(destDirName))
                    {
                        Logger.Error($"[CopyDirectory] Destination directory = '{destDirName}' does not exist. Creating directory... Error");
                        return;
                    }

                    // Only folders this call actually created are recorded; existing ones are left
                    // out.
                    foldersCreated.Add(destDirName);
                }


                // Get the file contents of the directory to copy.
                var files = dir.GetFiles();
                // A file is skipped unless the destination is missing or older by creation or
                // write time.
                foreach (var file in files)
                {
                    // Create the path to the new copy of the file.
                    var temppath = Path.Combine(destDirName, file.Name);

                    // Copy the file.
                    if (! CompareFileDate(file.FullName, temppath))
                        continue;
                    // CopyFile logs its own failures and does not throw, so the file is recorded
                    // as copied only if the destination now exists with the source's write time.
                    CopyFile(dir.FullName, destDirName, file.Name);
                    if (!File.Exists(temppath) || File.GetLastWriteTimeUtc(temppath) != file.LastWriteTimeUtc)
                        continue;

                    // Dictionary.Add throws on a duplicate source path, which the catch below
                    // turns into a logged error that ends this directory.
                    filesCopied.Add(file.FullName, temppath);
                }


                // If copySubDirs is true, copy the subdirectories.
                if (copySubDirs)
                {
                    // Recursion passes the same lists down, so they collect results for the whole
                    // tree.
                    foreach (var subdir in dirs)
                    {
                        // Create the subdirectory.
                        var temppath = Path.Combine(destDirName, subdir.Name);

                        // Copy the subdirectories.
                        CopyDirectory(subdir.FullName, temppath, copySubDirs, foldersCreated, filesCopied);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"[CopyDirectory] An error occurred while copying the directory '{sourceDirName}'.");
                Logger.Error($"[CopyDirectory] An exception was caught!", ex);
            }

            Logger.Debug("[CopyDirectory] Exit end");
        }

        /// <summary>
        /// Copies one file, overwriting any existing destination; errors are logged, not thrown.
        /// </summary>
        public void CopyFile(string sourcePath, string destinationPath, string filename)
        {
            var sourceFilepath = Path.Combine(sourcePath, filename);
            var destinationFilepath = Path.Combine(destinationPath, filename);
            Logger.Info($"[CopyFile] Copy '{sourceFilepath}' => '{destinationFilepath}'");

            try
            {
                // If the directory does not exist yet, create it
                if (!Directory.Exists(destinationPath))
                {
                    Logger.Info($"[CopyFile] Destination directory '{destinationPath}' does not exist. Creating directory...");
                    Directory.CreateDirectory(destinationPath);
                    // The copy is abandoned if the directory still cannot be found after creation.
                    if (!Directory.Exists(destinationPath))
                    {
                        Logger.Error($"[CopyFile] Destination directory = '{destinationPath}' does not exist. Creating directory... Error");
                        return;
                    }
                }

                // Copy the file
                File.Copy(sourceFilepath, destinationFilepath, true);

                // Check if the file exists
                if (File.Exists(destinationFilepath))
                {
                    Logger.Info("[CopyFile] Success");
                }
                else
                {
                    Logger.Error("[CopyFile] Error!");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"[CopyFile] Could not copy '{filename}'!");
                Logger.Error($"[CopyFile] An exception was caught!", ex);
            }
        }

        #endregion

        /* Returns true if the destination file does not exist */
        /* Returns true if the creation and/or last write dates of the source file are newer than those of the destination file. */

        public bool CompareFileDate(string sourceFilepath, string destFilepath)
        {
            // If destination file does not exist return true
            if (!File.Exists(destFilepath))
            {
                Logger.Info($"[CompareFileDate] Destination file '{destFilepath}' does not exist.");
                return true;
            }

            // Get file info for files
            var sourceInfo = new FileInfo(sourceFilepath);
            var destinfo = new FileInfo(destFilepath);
            // Either newer timestamp triggers a copy; equal times do not, so a rerun skips files
            // already copied.
            var isCreateTimeDiffers = sourceInfo.CreationTime > destinfo.CreationTime;
            var isLastWriteTimeDiffers = sourceInfo.LastWriteTime > destinfo.LastWriteTime;
            return isCreateTimeDiffers || isLastWriteTimeDiffers;
        }
        
        #endregion
    }
}
