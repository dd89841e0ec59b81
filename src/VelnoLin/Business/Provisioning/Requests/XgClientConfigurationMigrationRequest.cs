/*
 * Request describing a client configuration migration: the migration tool to run, a data path, the
 * old and new installation paths and the descriptor of the legacy database. Each value is exposed
 * read-only through the migration contract, and logging is delegated to the shared extensions.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

public class XgClientConfigurationMigrationRequest :
    IActionRequest,
    IXgClientConfigurationMigration
{
    private readonly string migrationTool;
    private readonly string pdataPath;
    private readonly string newSidexisPath;
    private readonly string oldSidexisPath;
    private readonly DatabaseDescriptor legacyDatabaseDescriptor;

    public string MigrationTool => this.migrationTool;

    public string PdataPath => this.pdataPath;

    public string NewSidexisPath => this.newSidexisPath;

    public string OldSidexisPath => this.oldSidexisPath;

    public DatabaseDescriptor LegacyDatabaseDescriptor => this.legacyDatabaseDescriptor;

    public string ToLogMessageInternal()
    {
        // The cast binds the log overload for the migration contract interface.
        return LogMessageExtensions.ToLogMessageInternal((IXgClientConfigurationMigration)this);
    }
}
