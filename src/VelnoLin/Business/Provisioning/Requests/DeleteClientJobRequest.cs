using System;

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests;

/// <summary>
/// Represents a business model used by job actions, which are feeding the request to an
/// implementation of <see cref="T:VelnoLin.Services.ProvisioningService.Contracts.IC4dUpdateService" />.
/// </summary>
/// <remarks>Changes to the request may affect the execution of server provisioning activities.</remarks>
public class DeleteClientJobRequest : IActionRequest, IDeleteClientJob
{
    /// <summary>Initializes a new instance of this class.</summary>
    /// <param name="dataServicesRootUrl">Gets the data services root URL.</param>
    /// <param name="packageId">Gets the package id.</param>
    /// <param name="versionId">Gets the version id.</param>
    /// <param name="provisioningJobId">Gets the provisioning job id.</param>
    public DeleteClientJobRequest(
      string dataServicesRootUrl,
      Guid packageId,
      Guid versionId,
      Guid provisioningJobId)
    {
        // The URL is stored as a plain string, with no format or trailing-slash normalisation.
        // Whatever the caller passes is what the consumer later combines with paths.
        this.DataServicesRootUrl = dataServicesRootUrl;
        // The three Guid identifiers are not checked, so Guid.Empty is accepted for any of them.
        // PackageId, VersionId and ProvisioningJobId share one type, which means a swapped
        // argument compiles and targets the wrong job or package.
        this.PackageId = packageId;
        this.VersionId = versionId;
        this.ProvisioningJobId = provisioningJobId;
    }

    /// <summary>Gets the data services root URL.</summary>
    public string DataServicesRootUrl { get; }

    /// <summary>Gets the package id.</summary>
    public Guid PackageId { get; }

    /// <summary>Gets the provisioning job id.</summary>
    public Guid ProvisioningJobId { get; }

    /// <summary>Gets the version id.</summary>
    public Guid VersionId { get; }

    /// <summary>
    /// Returns a string which can be used to log messages containing information about this request.
    /// </summary>
    public string ToLogMessageInternal()
    {
        // The cast binds the call to the IDeleteClientJob log overload, so the package, version
        // and job ids appear together in the message. That lets a deletion be traced back to the
        // job that requested it.
        return LogMessageExtensions.ToLogMessageInternal((IDeleteClientJob)this);
    }
}
