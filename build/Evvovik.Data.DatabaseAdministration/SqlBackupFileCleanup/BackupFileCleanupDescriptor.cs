/*
 * Holds the cleanup plan produced by BackupFileCleanup.GatherCleanupInfo: full paths to delete and
 * full paths to keep, both settable only inside this class.
 */
using System.Collections.Generic;

namespace Evvovik.Data.DatabaseAdministration.SqlBackupFileCleanup
{
    public class BackupFileCleanupDescriptor
    {
        public IList<string> FilesToDelete { get; private set; }
        public IList<string> KeepableFiles { get; private set; }

        public BackupFileCleanupDescriptor(IList<string> filesToDelete, IList<string> keepableFiles)
        {
            FilesToDelete = filesToDelete;
            KeepableFiles = keepableFiles;
        }
    }
}
