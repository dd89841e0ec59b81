/*
 * Checks a delete-client job request: three identifiers must not be Guid.Empty, and the data
 * services root URL must have text.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Linq.Expressions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class DeleteClientJobRequestValidation
    {
        public static void Assert(this IDeleteClientJob request)
        {
            // default(Guid) equals Guid.Empty, so these checks reject ids that were never set.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            Assertion.IsTrue(request.ProvisioningJobId != Guid.Empty, "Provisioning job id must not be empty guid.");
            Assertion.NotNullOrWhiteSpace(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
        }
    }
}
