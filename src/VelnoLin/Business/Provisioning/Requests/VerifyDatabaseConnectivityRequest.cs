/*
 * Request carrying what an action step needs to check that a database can be reached: the
 * instance's full name, the database name and description, and an administrator login and
 * password, all exposed read-only through the connectivity contract.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

public class VerifyDatabaseConnectivityRequest :
    IActionRequest,
    IVerifyDatabaseConnectivity
{
    private readonly string adminLogin;
    private readonly string adminPassword;
    private readonly string databaseDescription;
    private readonly string databaseName;
    private readonly string instanceFullName;

    public string InstanceFullName => this.instanceFullName;

    public string DatabaseName => this.databaseName;

    public string DatabaseDescription => this.databaseDescription;

    public string AdminLogin => this.adminLogin;

    public string AdminPassword => this.adminPassword;

    public string ToLogMessageInternal()
    {
        // The cast fixes the compile-time type, so the overload for the connectivity contract is
        // the one bound.
        return LogMessageExtensions.ToLogMessageInternal((IVerifyDatabaseConnectivity)this);
    }
}
