using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests;

/// <summary>
/// Represents a business model used by job actions, which are feeding requests to an
/// implementation of <see cref="T:VelnoLin.Services.ProvisioningService.Contracts.Database.ISqlServerDatabaseRestoreService" />.
/// </summary>
/// <remarks>Changes to the request may affect the execution of server provisioning activities.</remarks>
public class DatabaseRestoreRequest : IActionRequest, IDatabaseRestore
{
    /// <summary>
    /// Gets the descriptor of the database provisioning is interacting with.
    /// </summary>
    public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

    /// <summary>
    /// Gets the configured transfer location details of the database to restore.
    /// </summary>
    public TransferLocationDescriptor SourceLocation { get; set; }

    /// <summary>
    /// Gets the configured transfer location details where restored database will be placed.
    /// </summary>
    public TransferLocationDescriptor TargetLocation { get; set; }

    /// <summary>
    /// Gets the configured source database details related information.
    /// </summary>
    public SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }

    /// <summary>
    /// Gets the name of the database, which is going to be restored.
    /// </summary>
    public string RestoreDatabaseName { get; set; }

    /// <summary>
    /// Returns a string which can be used to log messages containing information about this request.
    /// </summary>
    public string ToLogMessageInternal()
    {
        // Casting to IDatabaseRestore binds the call to the restore-specific log overload. The
        // message then carries the source, target and RestoreDatabaseName values rather than a
        // generic action description. The properties are settable, so the text reflects whatever
        // values are set when logging happens, not the values at creation.
        return LogMessageExtensions.ToLogMessageInternal((IDatabaseRestore)this);
    }
}
