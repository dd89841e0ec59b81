using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests;

/// <summary>
/// Represents business model used within IDatabaseBackupJob
/// </summary>
public class DatabaseBackupRequest : IActionRequest, IDatabaseBackup
{
    /// <summary>
    /// Gets the descriptor of the database provisioning is interacting with.
    /// </summary>
    public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

    /// <summary>
    /// Gets the descriptor of the source location, where bacpac files are stored.
    /// </summary>
    public TransferLocationDescriptor SourceLocation { get; set; }

    /// <summary>
    /// Gets the descriptor of the target location, where bacpac files are stored.
    /// </summary>
    public TransferLocationDescriptor TargetLocation { get; set; }

    /// <summary>
    /// Gets the configured source database details related information.
    /// </summary>
    public SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }

    /// <summary>
    /// Gets the name of the database, which is going to be backed up.
    /// </summary>
    public string BackupDatabaseName { get; set; }

    /// <summary>
    /// Returns a string which can be used to log messages containing information about this request.
    /// </summary>
    public string ToLogMessageInternal()
    {
        // Casting to IDatabaseBackup selects the backup log overload, which is separate from the
        // restore overload even though both requests share the same descriptor properties. Keep
        // the casts distinct: reusing the restore contract here would log BackupDatabaseName under
        // the wrong shape or not at all.
        return LogMessageExtensions.ToLogMessageInternal((IDatabaseBackup)this);
    }
}
