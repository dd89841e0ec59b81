/*
 * Immutable request that identifies a server job to delete: the database it lives in, plus the
 * package, version and provisioning job identifiers. The constructor captures the values once, the
 * delete contract exposes them read-only, and the shared extensions render them for logging.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

public class DeleteServerJobRequest :
    IActionRequest,
    IDeleteServerJob
{
    private readonly DatabaseDescriptor databaseDescriptor;
    private readonly Guid packageId;
    private readonly Guid provisioningJobId;
    private readonly Guid versionId;

    /// <summary>
    /// Three Guid parameters sit side by side, so a swapped positional call still compiles; the
    /// order is package, then version, then provisioning job, which is not the order the fields are
    /// declared in.
    /// </summary>
    public DeleteServerJobRequest(
        DatabaseDescriptor databaseDescriptor,
        Guid packageId,
        Guid versionId,
        Guid provisioningJobId)
    {
        this.databaseDescriptor = databaseDescriptor;
        this.packageId = packageId;
        this.versionId = versionId;
        this.provisioningJobId = provisioningJobId;
    }

    public DatabaseDescriptor DatabaseDescriptor => this.databaseDescriptor;

    public Guid PackageId => this.packageId;

    public Guid ProvisioningJobId => this.provisioningJobId;

    public Guid VersionId => this.versionId;

    public string ToLogMessageInternal()
    {
        // The cast binds the log overload for the delete contract interface.
        return LogMessageExtensions.ToLogMessageInternal((IDeleteServerJob)this);
    }
}
