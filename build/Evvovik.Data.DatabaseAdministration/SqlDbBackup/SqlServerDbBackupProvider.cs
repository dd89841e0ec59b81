/*
 * Backs up a list of SQL Server databases one at a time through SqlServerDatabaseManagement, after
 * making sure the target folder exists. Each database gets a plain "<name>.bak" location in the
 * source folder and a generated file name in the target folder. Failures reported for one database
 * are logged rather than thrown, and the loop moves on to the next.
 */
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Data.DatabaseAdministration.Extensions;

namespace Evvovik.Data.DatabaseAdministration.SqlDbBackup
{
    internal class SqlServerDbBackupProvider
    {
        private readonly SqlServerDbBackupDescriptor _sqlServerDbBackupDescriptor;
        private readonly DatabaseBackupFileNameGenerator _backupFileNameGenerator;
        private readonly SqlServerDatabaseManagement _databaseManagement;
        private readonly ILogger _logger;

        public SqlServerDbBackupProvider(SqlServerDbBackupDescriptor sqlServerDbBackupDescriptor)
        {
            _sqlServerDbBackupDescriptor = sqlServerDbBackupDescriptor;
            // One GUID string is drawn per provider instance and given to the name generator used
            // for every database in the run.
            _backupFileNameGenerator = new DatabaseBackupFileNameGenerator(System.Guid.NewGuid().ToString());
            _databaseManagement = new SqlServerDatabaseManagement();
            _logger = LoggerService.GetInstance().GetLogger(typeof(SqlServerDbBackupProvider));
        }

        public void EnsureFolderExistenceAndBackupDatabases(string sourceBackupFolder, string targetBackupFolder, List<string> databaseNamesToBackup)
        {
            string errorMessage;

            // The target folder must exist before any backup. A non-blank error text from
            // CreateFolder is handed to ExceptionHelper together with an exception naming the
            // folder.
            FolderHandler.CreateFolder(targetBackupFolder, out errorMessage);
            ExceptionHelper.ThrowExceptionIfNotNullOrWhitespace<System.Exception>(errorMessage, () => new System.Exception($"Could not create backup folder '{targetBackupFolder}'. {errorMessage}"));

            foreach (var databaseNameToBackup in databaseNamesToBackup)
            {
                var backupName = $"{databaseNameToBackup}.bak";
                var sourceDatabaseDescriptor = new SourceDatabaseDescriptor(databaseNameToBackup);
                // The descriptor named backupTargetDescriptor holds the source folder with the
                // plain name, and backupSourceDescriptor holds the target folder with the
                // generated name. BackupControlSet receives them in that order.
                var backupTargetDescriptor = new TransferLocationDescriptor
                                             {
                                                 Folder = sourceBackupFolder,
                                                 FileName = backupName
                                             };
                var backupSourceDescriptor = new TransferLocationDescriptor
                                             {
                                                 Folder = targetBackupFolder,                                                 
                                                 FileName = _backupFileNameGenerator.GenerateDatabaseFileName(backupName)
                                             };
                var backupControlSet = new BackupControlSet(sourceDatabaseDescriptor, backupTargetDescriptor, backupSourceDescriptor, false);

                // The connection descriptor is rebuilt from the stored values on every iteration,
                // and each call overwrites the out errorMessage.
                var backupTargetLocationDescriptor = _databaseManagement.Backup(_sqlServerDbBackupDescriptor.ToDatabaseDescriptor(), backupControlSet, databaseNameToBackup, out errorMessage);
                // Either error text or a null result counts as a failure.
                if (!string.IsNullOrEmpty(errorMessage) || backupTargetLocationDescriptor == null)
                    _logger.ErrorFormat("Could not backup database {0}. {1}", databaseNameToBackup ,errorMessage);
                else
                    _logger.Info($"Database backup done to location: {backupTargetLocationDescriptor.FullPathAndFileName}.");
            }

        }
    }
}
