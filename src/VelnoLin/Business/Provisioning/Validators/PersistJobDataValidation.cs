using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// Validation logic for instance of <see cref="IPersistJobData"/> on the client side
    /// </summary>
    public static class PersistJobDataValidation
    {
        /// <summary>
        /// Checks for the validity of the <see cref="IPersistJobData"/>
        /// </summary>
        /// <param name="request">
        /// The implementation of <see cref="IPersistJobData"/> to verify
        /// </param>
        public static void Assert(this IPersistJobData request)
        {
            // Checks run in order and stop at the first failure, so only one problem is reported
            // per call.
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
            // Guid.Empty is the value an unset Guid field holds, so this catches ids that were
            // never assigned.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            Assertion.NotNull(request.ProvisioningJobDescriptor, () => request.ProvisioningJobDescriptor);
        }
    }
}
