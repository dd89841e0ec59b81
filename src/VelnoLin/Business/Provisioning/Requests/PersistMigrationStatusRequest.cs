/*
 * Immutable request carrying a migration status for a package and version, along with the data
 * services root URL and a flag about reading that URL from configuration. It implements no
 * contract interface other than IActionRequest, so consumers read its properties from the class
 * itself.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using System;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.ProvisioningService.Contracts;

public class PersistMigrationStatusRequest : IActionRequest
{
    private readonly string dataServicesRootUrl;
    /// <summary>
    /// The class only stores this flag beside the explicit root URL; none of its members uses the
    /// flag to choose between the two.
    /// </summary>
    private readonly bool readUrlFromConfiguration;
    private readonly Guid packageId;
    private readonly Guid versionId;
    private readonly MigrationStatus migrationStatus;

    public PersistMigrationStatusRequest(
        string dataServicesRootUrl,
        bool readUrlFromConfiguration,
        Guid packageId,
        Guid versionId,
        MigrationStatus migrationStatus)
    {
        this.dataServicesRootUrl = dataServicesRootUrl;
        this.readUrlFromConfiguration = readUrlFromConfiguration;
        this.packageId = packageId;
        this.versionId = versionId;
        this.migrationStatus = migrationStatus;
    }

    public string DataServicesRootUrl => this.dataServicesRootUrl;

    public bool ReadUrlFromConfiguration => this.readUrlFromConfiguration;

    public Guid PackageId => this.packageId;

    public Guid VersionId => this.versionId;

    public MigrationStatus MigrationStatus => this.migrationStatus;

    public string ToLogMessageInternal()
    {
        // The argument is passed without a cast, so overload resolution works from the class's own
        // type; there is no contract interface to select.
        return LogMessageExtensions.ToLogMessageInternal(this);
    }
}
