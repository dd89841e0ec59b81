/*
 * Carries the inputs for a database backup action: a master-database connection, source and target
 * transfer locations, a source database descriptor and the backup's name. The request travels
 * through the job engine as an IActionRequest, renders itself for logging through
 * ToLogMessageInternal, and is checked by the Assert extension before use.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Encapsulates data required for database backup procedure
    /// </summary>
    public class DatabaseBackupRequest : IActionRequest, IRequest, IDatabaseBackup
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        /// <summary>
        /// Specifies the physical location of a database before transfer to its destination
        /// </summary>
        public TransferLocationDescriptor SourceLocation { get; set; }

        /// <summary>
        /// Specifies the final physical location of a database 
        /// </summary>
        public TransferLocationDescriptor TargetLocation { get; set; }

        public SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }

        public string BackupDatabaseName { get; set; }

        #region IRequest Members

        /// <summary>
        /// Calls ToLogMessage on MasterDatabaseDescriptor, SourceDatabaseDescriptor, SourceLocation
        /// and TargetLocation, so each must be set before this runs; BackupDatabaseName is quoted
        /// as given.
        /// </summary>
        public string ToLogMessageInternal()
        {
            return string.Format("{0}. Source database descriptor: {1}. Backup database name: '{2}'. Source locaton: '{3}'. Target location: '{4}'",
                MasterDatabaseDescriptor.ToLogMessage(),
                SourceDatabaseDescriptor.ToLogMessage(),
                BackupDatabaseName,
                SourceLocation.ToLogMessage(),
                TargetLocation.ToLogMessage());
        }

        #endregion
    }

    public static class DatabaseBackupRequestExtensions
    {
        /// <summary>
        /// Throws through Assertion on the first failed check; TargetLocation and
        /// SourceDatabaseDescriptor are validated by their own Assert extensions, called directly
        /// on the property values.
        /// </summary>
        public static void Assert(this DatabaseBackupRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.MasterDatabaseDescriptor, () => request.MasterDatabaseDescriptor);
            request.TargetLocation.Assert();
            request.SourceDatabaseDescriptor.Assert();
            Assertion.NotNullOrEmpty(request.BackupDatabaseName, () => request.BackupDatabaseName);
        }
    }
}
