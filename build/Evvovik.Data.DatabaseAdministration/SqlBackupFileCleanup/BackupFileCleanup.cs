/*
 * Decides which .bak files in a backup folder to delete, then deletes them. Files named
 * "<guid>_<name>.bak" are grouped into sets by GUID. Counting newest first, each mandatory name
 * keeps its most recent N files, and a set survives whole if any of its files survives. Files not
 * matching that pattern are never deleted. DeleteExpiredBackups chains listing, planning and
 * per-file deletion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Data.DatabaseAdministration.SqlBackupFileCleanup
{
    /// <summary>
    /// Cleans up expired backup files.
    /// </summary>
    public class BackupFileCleanup
    {
        /// <summary>
        /// Matches a hyphenated 8-4-4-4-12 hex GUID, an underscore and a word-character name.
        /// ExplicitCapture leaves only the GUID and FILENAME groups, and IgnoreCase also accepts
        /// ".BAK".
        /// </summary>
        private readonly Regex _backupFileNameFormatRegex = new Regex(@"^(?<GUID>[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12})_(?<FILENAME>\w+).bak$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled);

        public static IEnumerable<BackupFileDescriptor> GetBackupFilesInTarget(string backupFolder)
        {
            Assertion.NotNullOrWhiteSpace(backupFolder, () => backupFolder);
            
            // Lists only the folder's top level. The Select is lazy, so creation times are read
            // when the caller enumerates, which GatherCleanupInfo does once through ToList.
            var backupFiles = Directory.GetFiles(backupFolder, "*.bak")
                                       .Select(x => new BackupFileDescriptor(x, Path.GetFileName(x), File.GetCreationTime(x)));

            return backupFiles;
        }

        public BackupFileCleanupDescriptor GatherCleanupInfo(IEnumerable<BackupFileDescriptor> allBackupFiles, IList<string> mandatoryDbFileNames, int amountOfBackupSetsToKeep)
        {
            Assertion.IsTrue(amountOfBackupSetsToKeep > 0, "The specified amount of backups sets ought to be greater than zero.");
            Assertion.IsTrue(mandatoryDbFileNames.Any(), "Please specify at least one mandatory backup filename.");

            // Materialised once so that both the matched and the unmatched files come from a
            // single pass over the input.
            var classifiedBackupDbDescriptor = allBackupFiles.Select(x =>
                                                                     {
                                                                         var match = _backupFileNameFormatRegex.Match(x.FileName);
                                                                         return new
                                                                                {
                                                                                    BackupFileInfo = x,
                                                                                    IsMatch = match.Success,
                                                                                    Guid = (match.Success) ? match.Groups["GUID"].Value : string.Empty,
                                                                                    FileName = (match.Success) ? match.Groups["FILENAME"].Value.ToUpper() : string.Empty
                                                                                };
                                                                     }).ToList();

            // item1 := filename; item2 := amount of found database names
            var fileTable = mandatoryDbFileNames.ToDictionary(x => x, v => 0);

            // Order matters here. The Select increments fileTable counters as a side effect, so it
            // must see files newest first, and ToList forces that single ordered pass.
            var grps =
                classifiedBackupDbDescriptor.Where(x => x.IsMatch)
                                            .OrderByDescending(x => x.BackupFileInfo.CreationTime)
                                            .Select(x =>
                                                    {
                                                        string guid = x.Guid;
                                                        BackupFileDescriptor backupFileInfo = x.BackupFileInfo;
                                                        // Because of &&, non-mandatory names are never
                                                        // counted and never kept on their own. Example with
                                                        // N = 2: three sets A, B and C, newest first, each
                                                        // holding all three names, give counts 1, 2 and 3,
                                                        // so only C's files get false.
                                                        bool keepBackupFile = fileTable.ContainsKey(x.FileName) && ++fileTable[x.FileName] <= amountOfBackupSetsToKeep;
                                                        return new
                                                               {
                                                                   Guid = guid,
                                                                   BackupFileInfo = backupFileInfo,
                                                                   KeepBakFile = keepBackupFile
                                                               };
                                                    })
                                            .GroupBy(g => g.Guid, g => g, (k, r) => new
                                                                                    {
                                                                                        BackupFileInfo = r,
                                                                                        KeepBakFileSet = r.Max(x => x.KeepBakFile)
                                                                                    })
                                            .OrderByDescending(o => o.BackupFileInfo.Min(bi => bi.BackupFileInfo.CreationTime))
                                            .SelectMany(x => x.BackupFileInfo.Select(bfi => new
                                                                                            {
                                                                                                KeepBackupFile = x.KeepBakFileSet,
                                                                                                BackupFilePathAndName = bfi.BackupFileInfo.BackupFilePathAndName
                                                                                            }))
                                            .ToList();


            // A set's flag is the Max of its files' flags, which is true if any file is kept, so a
            // whole set is deleted only when none of its files is kept. Example with N = 2: if A
            // lacks SIDEXIS, the SIDEXIS files in B and C count 1 and 2, so all of set C is kept.
            // The outer ordering by each set's oldest file only orders this list.
            var filesToDelete = grps.Where(x => x.KeepBackupFile == false).Select(x => x.BackupFilePathAndName).ToList();

            // Files whose names do not fit the pattern are always kept, whatever their age.
            var misfittingFileDescriptors = classifiedBackupDbDescriptor.Where(x => !x.IsMatch).Select(x => x.BackupFileInfo.BackupFilePathAndName);

            // Union drops duplicate paths between the two sources.
            var keepableFiles =
                grps.Where(x => x.KeepBackupFile == true)
                    .Select(x => x.BackupFilePathAndName)
                    .Union(misfittingFileDescriptors).ToList();

            return new BackupFileCleanupDescriptor(filesToDelete, keepableFiles);
        }

        /// <summary>
        /// Tries every path even after a failure, recording each exception message instead of
        /// throwing. File.Delete does not throw for a file that is already gone, so that case
        /// counts as success.
        /// </summary>
        private static IList<BackupFileDeleteResult> SafeDeleteBackups(IEnumerable<string> filePathAndNames)
        {
            var deleteResults = new List<BackupFileDeleteResult>();

            foreach (var filePathAndName in filePathAndNames)
            {
                try
                {
                    File.Delete(filePathAndName);
                    deleteResults.Add(new BackupFileDeleteResult(filePathAndName, true));
                }
                catch (Exception ex)
                {
                    deleteResults.Add(new BackupFileDeleteResult(filePathAndName, false, ex.Message));
                }
            }

            return deleteResults;
        }

        public BackupFileCleanupResult DeleteExpiredBackups(string backupFolder, int amountOfBackupSetsToKeep, IList<string> mandatoryDbFileNames)
        {
            // These are the same checks as GatherCleanupInfo, done before the folder is read.
            Assertion.IsTrue(amountOfBackupSetsToKeep > 0, "The specified amount of backups ought to be greater than zero.");
            Assertion.IsTrue(mandatoryDbFileNames.Any(), "Please specify at least one mandatory backup filename.");

            var backupFiles = GetBackupFilesInTarget(backupFolder);
            var backupCleanupDescriptor = GatherCleanupInfo(backupFiles, mandatoryDbFileNames, amountOfBackupSetsToKeep);

            // Only FilesToDelete is touched on disk. KeepableFiles is passed through for logging.
            return new BackupFileCleanupResult(SafeDeleteBackups(backupCleanupDescriptor.FilesToDelete), backupCleanupDescriptor.KeepableFiles);
        }
    }
}
