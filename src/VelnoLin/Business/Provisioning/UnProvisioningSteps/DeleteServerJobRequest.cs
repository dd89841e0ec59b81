/*
 * Carries what a server-side job deletion needs: a database descriptor and the package, version
 * and provisioning job GUIDs, fixed at construction. Its Assert extension requires non-empty GUIDs
 * and a non-null descriptor.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class DeleteServerJobRequest : IActionRequest, IRequest, IDeleteServerJob
    {
        public DeleteServerJobRequest(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Guid provisioningJobId)
        {
            DatabaseDescriptor = databaseDescriptor;
            ProvisioningJobId = provisioningJobId;
            VersionId = versionId;
            PackageId = packageId;
        }

        /// <summary>
        /// The descriptor is left out of the log line; only the three ids are written.
        /// </summary>
        public string ToLogMessageInternal()
        {
            return string.Format("PackageId: {0}, VersionId: {1}, ProvisioningJobId: {2}", PackageId, VersionId, ProvisioningJobId);
        }

        public DatabaseDescriptor DatabaseDescriptor { get; private set; }
        public Guid PackageId { get; private set; }
        public Guid VersionId { get; private set; }
        public Guid ProvisioningJobId { get; private set; }
    }

    public static class DeleteServerJobDataRequestExtension
    {
        /// <summary>
        /// Checks run ids first and descriptor last, so the first empty GUID is the failure
        /// reported; a null request fails with a NullReferenceException at the PackageId read.
        /// </summary>
        public static void Assert(this DeleteServerJobRequest request)
        {
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            Assertion.IsTrue(request.ProvisioningJobId != Guid.Empty, "Provisioning job id must not be empty guid.");
            Assertion.NotNull(request.DatabaseDescriptor, () => request.DatabaseDescriptor);
        }
    }

}
