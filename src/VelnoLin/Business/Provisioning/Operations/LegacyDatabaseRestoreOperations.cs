/*
 * Restores a SQL Server database from the backup described by the request, then runs a cleanup
 * script against it when the restored name matches one fixed value. The request is validated and
 * cancellation is checked before any work starts. Both steps share one database-management
 * instance. Each step reports failure through an out error string, which is turned into a
 * ProvisioningException.
 */
using System;
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public static class LegacyDatabaseRestoreOperations
    {
        #region Public methods

        /// <summary>
        /// Cancellation is checked before the restore and between the restore and the script, but
        /// not during either call. A token cancelled then throws OperationCanceledException.
        /// </summary>
        public static void RestoreDatabase(ILegacyDatabaseRestore request, CancellationToken cancellationToken)
        {
            DatabaseRestoreValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();

            while (true)
            {
                var databaseManagement = new SqlServerDatabaseManagement();

                DoRestoreDatabase(databaseManagement, request);
                cancellationToken.ThrowIfCancellationRequested();

                // The script step is reached only if the restore succeeded, because
                // DoRestoreDatabase throws on any reported error.
                ExecuteSqlScriptIfPData(databaseManagement, request);

                break;
            }
        }

        #endregion

        #region Private methods

        private static void DoRestoreDatabase(object databaseManagement, object request)
        {
            // The backup control set takes the source descriptor and the source and target
            // locations from the request. The restore itself connects through the master database
            // descriptor.
            var backupControlSet = new BackupControlSet(((IDatabaseRestore) request).SourceDatabaseDescriptor, ((IDatabaseRestore) request).SourceLocation, ((IDatabaseRestore) request).TargetLocation, false);
            string error;

            ((SqlServerDatabaseManagement) databaseManagement).Restore
            (
                ((IDatabaseRestore) request).MasterDatabaseDescriptor,
                backupControlSet,
                ((IDatabaseRestore) request).RestoreDatabaseName,
                out error
            );

            // A null or whitespace-only error counts as success. Any other text aborts with a
            // message naming the restored database.
            if (!string.IsNullOrWhiteSpace(error))
                throw new ProvisioningException(string.Concat("Cannot restore database '", ((IDatabaseRestore) request).RestoreDatabaseName, "'. ", error));
        }

        private static void ExecuteSqlScriptIfPData(object databaseManagement, object request)
        {
            // This is an exact, case-sensitive match, so any other name or casing skips the
            // script.
            if (((IDatabaseRestore) request).RestoreDatabaseName != "PDATA_SQLEXPRESS")
                return;

            // The script is found relative to the request's PdataPath. Path.Combine throws
            // ArgumentNullException if that path is null.
            var sqlScript = Path.Combine(((ILegacyDatabaseRestore) request).PdataPath, "Provisioning\\Database\\RemoveLegacyTrigger.sql");
            var logFile = Path.Combine(new[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Log", "VelnoLin.Business.Provisioning.ProvisioningSteps", "RemoveLegacyTrigger.log"});
            string error;

            ((SqlServerDatabaseManagement) databaseManagement).ExecuteSqlScript
            (
                ((IDatabaseRestore) request).MasterDatabaseDescriptor,
                sqlScript,
                logFile,
                ((IDatabaseRestore) request).MasterDatabaseDescriptor.Server,
                ((IDatabaseRestore) request).RestoreDatabaseName,
                out error
            );

            // The same error rule as the restore applies here, but the message names the script
            // rather than the database.
            if (!string.IsNullOrWhiteSpace(error))
                throw new ProvisioningException(string.Concat("Cannot execute an sql script 'Provisioning\\Database\\RemoveLegacyTrigger.sql'. ", error));
        }

        #endregion
    }
}
