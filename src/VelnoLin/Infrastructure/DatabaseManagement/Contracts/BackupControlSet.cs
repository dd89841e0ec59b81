/*
 * Groups what a backup or restore needs: the file locations on both ends, the logical file names
 * of the source database, and whether an existing target file may be overwritten. The values are
 * fixed at construction. The extension methods then validate them for the chosen operation and
 * render them for logs. Backup validation leaves SourceDatabaseDescriptor out; restore validation
 * requires it.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class BackupControlSetExtensions
    {
        /// <summary>
        /// Requires both locations to have a folder and a file name; SourceDatabaseDescriptor may
        /// be null for a backup.
        /// </summary>
        public static void AssertBackup(this BackupControlSet backupControlSet)
        {
            Assertion.NotNull(backupControlSet, () => backupControlSet);
            backupControlSet.SourceLocation.Assert();
            backupControlSet.TargetLocation.Assert();
        }

        /// <summary>
        /// Same as AssertBackup, plus non-blank logical data and log file names for the source
        /// database.
        /// </summary>
        public static void AssertRestore(this BackupControlSet backupControlSet)
        {
            Assertion.NotNull(backupControlSet, () => backupControlSet);
            backupControlSet.SourceDatabaseDescriptor.Assert();
            backupControlSet.SourceLocation.Assert();
            backupControlSet.TargetLocation.Assert();
        }

        /// <summary>
        /// Each nested ToLogMessage prints its own null text, so a set with missing parts still
        /// logs instead of throwing.
        /// </summary>
        public static string ToLogMessage(this BackupControlSet backupControlSet)
        {
            return backupControlSet != null
                ? $"Backup control set: Overwrite target file: '{backupControlSet.OverwriteTargetFile}'. " +
                $"Source location descriptor: '{backupControlSet.SourceLocation.ToLogMessage()}'. " +
                $"Target location descriptor: '{backupControlSet.TargetLocation.ToLogMessage()}'. " +
                $"Source database descriptor: {backupControlSet.SourceDatabaseDescriptor.ToLogMessage()}"
                : "Backup control set: null.";
        }
    }

    public class BackupControlSet
    {
        /// <summary>
        /// Uses one location for both ends: TargetLocation references the same descriptor object as
        /// SourceLocation, so a change made through either property is seen by both.
        /// </summary>
        public BackupControlSet(SourceDatabaseDescriptor sourceDatabaseDescriptor, TransferLocationDescriptor sourceLocation, bool overwriteTargetFile = false)
        {
            SourceDatabaseDescriptor = sourceDatabaseDescriptor;
            SourceLocation = sourceLocation;
            TargetLocation = sourceLocation;
            OverwriteTargetFile = overwriteTargetFile;
        }
        public BackupControlSet(SourceDatabaseDescriptor sourceDatabaseDescriptor, TransferLocationDescriptor sourceLocation, TransferLocationDescriptor targetLocation, bool overwriteTargetFile = false)
        {
            SourceDatabaseDescriptor = sourceDatabaseDescriptor;
            SourceLocation = sourceLocation;
            TargetLocation = targetLocation;
            OverwriteTargetFile = overwriteTargetFile;
        }
        /// <summary>
        /// Setters are private, so the values chosen in a constructor stay for the life of the
        /// object.
        /// </summary>
        public bool OverwriteTargetFile { get; private set; }
        public TransferLocationDescriptor SourceLocation { get; private set; }
        public TransferLocationDescriptor TargetLocation { get; private set; }
        public SourceDatabaseDescriptor SourceDatabaseDescriptor { get; private set; }
    }
}
