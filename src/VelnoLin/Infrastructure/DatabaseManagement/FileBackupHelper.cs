using System;
using System.IO;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// File backup, delete and override helpers.
    /// </summary>
    public abstract class FileBackupHelper
    {
        /// <summary>
        /// Creates a backup copy from the specified file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        public static void BackupFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", "filePath");
            }
            
            // GetDirectoryName returns null for a root path, so this falls back to an empty string
            // and Combine yields a relative name.
            var directoryName = Path.GetDirectoryName(filePath) ?? String.Empty;
            
            // The backup drops the original extension, e.g. "app.config" becomes "app.bak", so
            // files that differ only by extension share one backup.
            var backupFilePath = Path.Combine(directoryName, Path.GetFileNameWithoutExtension(filePath) + ".bak");

            // Copies as text, so the backup holds the file's decoded text rather than a byte-exact
            // copy.
            var content = File.ReadAllText(filePath);

            // Overwrites any existing backup of the same name.
            File.WriteAllText(backupFilePath, content);
        }

        /// <summary>
        /// Deletes the backup file for the specified file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        public static void DeleteBackupFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", "filePath");
            }

            var directoryName = Path.GetDirectoryName(filePath) ?? String.Empty;

            var backupFilePath = Path.Combine(directoryName, Path.GetFileNameWithoutExtension(filePath) + ".bak");

            // A missing backup is not an error; the call returns quietly.
            if (File.Exists(backupFilePath))
            {
                File.Delete(backupFilePath);
            }
        }

        /// <summary>
        /// Reverts the given file back to the existing version in backup.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        public static void RollbackFile(string filePath)
        {
            // Only null is rejected here, unlike the other helpers; a missing backup makes
            // ReadAllText throw.
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            var directoryName = Path.GetDirectoryName(filePath) ?? String.Empty;

            var backupFilePath = Path.Combine(directoryName, Path.GetFileNameWithoutExtension(filePath) + ".bak");

            // The backup path must be derived exactly as BackupFile derives it, or the rollback
            // reads the wrong file.
            var content = File.ReadAllText(backupFilePath);

            File.WriteAllText(filePath, content);
        }
    }
}
