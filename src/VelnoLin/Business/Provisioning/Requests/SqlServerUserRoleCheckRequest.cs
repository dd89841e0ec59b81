using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests;

/// <summary>
/// Represents a business model used by job actions, which are feeding requests to an
/// implementation of <see cref="T:VelnoLin.Services.ProvisioningService.Contracts.Database.ISqlServerUserRoleCheckService" />.
/// </summary>
/// <remarks>Changes to the request may affect the execution of server provisioning activities.</remarks>
public class SqlServerUserRoleCheckRequest : IActionRequest, ISqlServerUserRoleCheck
{
    /// <summary>
    /// Gets the descriptor of the database provisioning is interacting with.
    /// </summary>
    public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

    /// <summary>
    /// Gets the user name, which is currently checked for its database role.
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// Gets the expected descriptor of the user role.
    /// </summary>
    public SqlServerRoleDescriptor ExpectedSqlServerRole { get; set; }

    /// <summary>
    /// Returns a string which can be used to log messages containing information about this request.
    /// </summary>
    public string ToLogMessageInternal()
    {
        // The cast picks the log overload written for ISqlServerUserRoleCheck, so the message
        // shows the role-check members. The request also implements IActionRequest, and without
        // the cast the call could bind to a different overload or become ambiguous. If a contract
        // member is added here, it appears in the log only if that overload is extended.
        return LogMessageExtensions.ToLogMessageInternal((ISqlServerUserRoleCheck)this);
    }
}
