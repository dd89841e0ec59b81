/*
 * Carries the inputs for restoring a database from a file: the master-database connection, where
 * the file is read from and where the restored files go, a source database descriptor and the name
 * to restore under. DatabaseRestoreStep receives it as its extended subtype, runs Assert first and
 * then hands these fields to the restore call.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class DatabaseRestoreRequest : IActionRequest, IRequest
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        /// <summary>
        /// Specifies the physical location of a database file to restore from
        /// </summary>
        public TransferLocationDescriptor SourceLocation { get; set; }

        /// <summary>
        /// Specifies the physical location of a database file after restore
        /// </summary>
        public TransferLocationDescriptor TargetLocation { get; set; }

        public SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }

        public string RestoreDatabaseName { get; set; }

        #region IRequest Members

        /// <summary>
        /// ToLogMessage is called on each of the four descriptor properties, so all of them must be
        /// non-null when this builds the log line.
        /// </summary>
        public string ToLogMessageInternal()
        {
            return string.Format("{0}. Source database descriptor: {1}. Restore database name: '{2}'. Source locaton: '{3}'. Target location: '{4}'",
                MasterDatabaseDescriptor.ToLogMessage(),
                SourceDatabaseDescriptor.ToLogMessage(),
                RestoreDatabaseName,
                SourceLocation.ToLogMessage(),
                TargetLocation.ToLogMessage());
        }

        #endregion
    }

    public static class DatabaseRestoreRequestExtensions
    {
        /// <summary>
        /// Same checks as the backup request, with RestoreDatabaseName required to be non-empty;
        /// the first failing check throws.
        /// </summary>
        public static void Assert(this DatabaseRestoreRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.MasterDatabaseDescriptor, () => request.MasterDatabaseDescriptor);
            request.TargetLocation.Assert();
            request.SourceDatabaseDescriptor.Assert();
            Assertion.NotNullOrEmpty(request.RestoreDatabaseName, () => request.RestoreDatabaseName);
        }
    }
}
