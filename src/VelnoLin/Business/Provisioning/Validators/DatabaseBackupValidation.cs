/*
 * Validates a database backup request in order: the request, its master descriptor, the target
 * location and source descriptor through their own Assert extensions, then a non-empty backup
 * name.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class DatabaseBackupValidation
    {
        public static void Assert(this IDatabaseBackup request)
        {
            // An extension method still runs when called on a null receiver, so this check can be
            // reached.
            Assertion.NotNull(request, () => request);

            Assertion.NotNull(request.MasterDatabaseDescriptor, () => request.MasterDatabaseDescriptor);
            request.TargetLocation.Assert();
            request.SourceDatabaseDescriptor.Assert();
            Assertion.NotNullOrEmpty(request.BackupDatabaseName, () => request.BackupDatabaseName);
        }
    }
}
