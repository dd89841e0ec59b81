/*
 * Validates a backup request and builds a backup control set from its source and target locations.
 * It then runs the backup through the SQL Server management layer, connecting with the master
 * descriptor. Cancellation is checked before any work starts and again just before the backup
 * call. A non-empty error message from that call becomes a ProvisioningException. Otherwise the
 * transfer location descriptor the call returned is handed back.
 */
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class DatabaseBackupOperations
    {
        public static TransferLocationDescriptor Backup(IDatabaseBackup databaseBackup, CancellationToken cancellationToken)
        {
            DatabaseBackupValidation.Assert(databaseBackup);
            cancellationToken.ThrowIfCancellationRequested();

            var sourceDatabaseDescriptor = databaseBackup.MasterDatabaseDescriptor;
            // The backup source is named by BackupDatabaseName, while the connection uses the
            // master descriptor.
            var backupControlSet = new BackupControlSet(new SourceDatabaseDescriptor(databaseBackup.BackupDatabaseName), databaseBackup.SourceLocation, databaseBackup.TargetLocation, false);
            cancellationToken.ThrowIfCancellationRequested();
            var transferLocationDescriptor = new SqlServerDatabaseManagement().Backup(sourceDatabaseDescriptor, backupControlSet, databaseBackup.BackupDatabaseName, out var errorMessage);

            // Failure arrives through the out message rather than as a thrown error, so a null or
            // empty message is treated as success.
            if (!string.IsNullOrEmpty(errorMessage))
                throw new ProvisioningException("Cannot backup database '" + databaseBackup.BackupDatabaseName + "'. " + errorMessage);

            return transferLocationDescriptor;
        }
    }
}
