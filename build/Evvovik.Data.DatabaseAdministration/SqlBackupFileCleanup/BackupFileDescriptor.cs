/*
 * Describes one .bak file found in the backup folder. The full path is what gets deleted, the bare
 * file name is what the naming pattern is matched against, and the creation time decides
 * newest-first counting and set order.
 */
using System;

namespace Evvovik.Data.DatabaseAdministration.SqlBackupFileCleanup
{
    public class BackupFileDescriptor
    {
        private readonly string _backupFilePathAndName;
        private readonly string _fileName;
        private readonly DateTime _creationTime;

        public BackupFileDescriptor(string backupFilePathAndName, string fileName, DateTime creationTime)
        {
            _backupFilePathAndName = backupFilePathAndName;
            _fileName = fileName;
            _creationTime = creationTime;
        }

        public string BackupFilePathAndName
        {
            get { return _backupFilePathAndName; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public DateTime CreationTime
        {
            get { return _creationTime; }
        }
    }
}
