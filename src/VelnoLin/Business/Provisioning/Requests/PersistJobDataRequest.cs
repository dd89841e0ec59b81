/*
 * Immutable request asking an action step to persist a provisioning job descriptor for a given
 * package and version, together with the root URL of the data services to use. The constructor
 * fixes all four values, and the persist contract reads them back; logging goes through the shared
 * extensions.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.ProvisioningService.Contracts;

public class PersistJobDataRequest : IActionRequest, IPersistJobData
{
    private readonly string dataServicesRootUrl;
    private readonly Guid packageId;
    private readonly ProvisioningJobDescriptor provisioningJobDescriptor;
    private readonly Guid versionId;

    /// <summary>
    /// Package id and version id are adjacent Guid parameters, so swapping them still compiles;
    /// package comes first, then version.
    /// </summary>
    public PersistJobDataRequest(
        string dataServicesRootUrl,
        Guid packageId,
        Guid versionId,
        ProvisioningJobDescriptor provisioningJobDescriptor)
    {
        this.dataServicesRootUrl = dataServicesRootUrl;
        this.packageId = packageId;
        this.versionId = versionId;
        this.provisioningJobDescriptor = provisioningJobDescriptor;
    }

    public string DataServicesRootUrl => this.dataServicesRootUrl;

    public Guid PackageId => this.packageId;

    public Guid VersionId => this.versionId;

    public ProvisioningJobDescriptor ProvisioningJobDescriptor => this.provisioningJobDescriptor;

    public string ToLogMessageInternal()
    {
        // The cast selects the log overload for the persist contract interface.
        return LogMessageExtensions.ToLogMessageInternal((IPersistJobData)this);
    }
}
