/*
 * Runs one unattended SQL Server backup pass. It checks that the configured database is SQL
 * Server, fetches the provisioning job from the provisioning service, backs up three databases
 * into PdataPath\Backup, then prunes older backup sets there and logs each deletion and each kept
 * file. The same list of database names drives both the backups and the retention count. Any
 * exception from these steps is logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.WcfProxy;
using Evvovik.Data.DatabaseAdministration.Extensions;
using Evvovik.Data.DatabaseAdministration.SqlBackupFileCleanup;
using Evvovik.Data.DatabaseAdministration.SqlDbBackup;

namespace Evvovik.Data.DatabaseAdministration
{
    public class Program
    {
        private const int DEFAULT_BACKUP_SETS_TO_KEEP = 7;

        public static void Main()
        {
            ExternalAssemblyResolver.Access("..\\SOUP");
            var logger = LoggerService.GetInstance().GetLogger(typeof(Program));

            try
            {
                logger.Info("Start backing up databases.");

                var verifier = new BackupDatabaseVerifier(GetHibernateConfigFullFileName());
                verifier.VerifyBackupability();

                var targetVersionInfoProvider = new TargetProvisioningJobProvider();
                var provisioningJobDescriptor = targetVersionInfoProvider.GetTargetProvisioningJob();

                // A missing retention value falls back to 7. The cleanup uses this number as how
                // many backup sets per database name to keep.
                var amountOfBackupSetsToKeep = provisioningJobDescriptor.DbBackupRetentionDays ?? DEFAULT_BACKUP_SETS_TO_KEEP;
                // The server counts as local only when DbServer equals this machine's name
                // ignoring case, e.g. "PC1" and "pc1". Then the common application data folder is
                // used, otherwise DbBackupShare.
                var sourceBackupFolder = SqlServerIsRemote(provisioningJobDescriptor.DbServer) ? provisioningJobDescriptor.DbBackupShare : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var targetBackupFolder = Path.Combine(provisioningJobDescriptor.PdataPath, "Backup");
                // These names also serve as the cleanup's mandatory names. The cleanup compares
                // them against upper-cased file name parts using case-sensitive dictionary keys,
                // so they must stay upper-case and distinct.
                var databasesNamesToBackup = new List<string>()
                    {
                        "PDATA_SQLEXPRESS",
                        "SIDEXIS",
                        "MASTER"
                    };

                // https://stackoverflow.com/questions/7219685/how-to-backup-up-a-sql-database-using-sqlserver-connection-string#7219715
                var sqlServerDbBackupProvider = new SqlServerDbBackupProvider(provisioningJobDescriptor.ToSqlServerDbBackupDescriptor());
                sqlServerDbBackupProvider.EnsureFolderExistenceAndBackupDatabases(sourceBackupFolder, targetBackupFolder, databasesNamesToBackup);

                // Runs even when some database backups failed, since the provider only logs
                // per-database failures.
                var cleanupResult = new BackupFileCleanup().DeleteExpiredBackups(targetBackupFolder, amountOfBackupSetsToKeep, databasesNamesToBackup);
                cleanupResult.DeleteResults.ForEach(x => logger.Info(x.DeletedSuccessfully
                                                                         ? $"Successfully cleaned up old sql backup file {x.File}"
                                                                         : $"Error during cleanup of old sql backup file {x.File}. Reason: {x.ErrorMessage}"));
                cleanupResult.BackupsKeeped.ForEach(x => logger.Info($"Sql backup file {x} was kept."));

                logger.Info("Database backup done.");
            }
            catch (Exception ex)
            {
                logger.Error("Error on database backup.", ex);
            }

        }

        private static string GetHibernateConfigFullFileName()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\hibernate.cfg");
        }

        private static bool SqlServerIsRemote(string sqlServer)
        {
            return !string.Equals(Environment.MachineName, sqlServer, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
