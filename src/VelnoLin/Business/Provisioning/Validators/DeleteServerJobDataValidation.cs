/*
 * Checks a delete-server-job request. Its package, version and provisioning job ids must each
 * differ from Guid.Empty, and its database descriptor must be present.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;


namespace VelnoLin.Business.Provisioning.Validators
{
    public static class DeleteServerJobDataValidation
    {
        public static void Assert(this IDeleteServerJob request)
        {
            // Guid.Empty is the default value of an unassigned Guid, so these checks catch ids
            // that were never set.
            Assertion.IsTrue(request.PackageId != System.Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != System.Guid.Empty, "Version id must not be empty guid.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(request.ProvisioningJobId != System.Guid.Empty, "Provisioning job id must not be empty guid.");
            // This checks only that the descriptor is there, not its contents.
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(request.DatabaseDescriptor, () => request.DatabaseDescriptor);
        }
    }
}
