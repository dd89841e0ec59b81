/*
 * Carries the identifiers needed to delete a client-side job: a data services root URL and the
 * package, version and provisioning job GUIDs, all set once in the constructor. The Assert
 * extension rejects Guid.Empty for any id and a blank URL before the request is used.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class DeleteClientJobRequest : IActionRequest, IRequest, IDeleteClientJob
    {
        /// <summary>
        /// Parameters arrive in the order URL, package, version, job; the assignments run in a
        /// different order but map each parameter to its namesake.
        /// </summary>
        public DeleteClientJobRequest(string dataServicesRootUrl, Guid packageId, Guid versionId, Guid provisioningJobId)
        {
            DataServicesRootUrl = dataServicesRootUrl;
            ProvisioningJobId = provisioningJobId;
            VersionId = versionId;
            PackageId = packageId;
        }

        public string DataServicesRootUrl { get; private set; }
        public Guid PackageId { get; private set; }
        public Guid VersionId { get; private set; }
        public Guid ProvisioningJobId { get; private set; }

        public string ToLogMessageInternal()
        {
            return string.Format("DataServicesRootUrl: {0}, PackageId: {1}, VersionId: {2}, ProvisioningJobId: {3},",
                DataServicesRootUrl, PackageId, VersionId, ProvisioningJobId);
        }
    }

    public static class DeleteClientJobRequestExtension
    {
        /// <summary>
        /// A null request fails with a NullReferenceException at the first property read, not
        /// through Assertion.
        /// </summary>
        public static void Assert(this DeleteClientJobRequest request)
        {
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            Assertion.IsTrue(request.ProvisioningJobId != Guid.Empty, "Provisioning job id must not be empty guid.");
            Assertion.NotNullOrWhiteSpace(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
        }
    }

}
