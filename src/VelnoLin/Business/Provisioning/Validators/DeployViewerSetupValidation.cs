/*
 * Checks that a viewer deployment request exists and names non-blank source and destination
 * directories.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class DeployViewerSetupValidation
    {
        public static void Assert(this IDeployViewerSetup request)
        {
            // An extension method can be called on a null instance, so this check must come before
            // any member reads.
            Assertion.NotNull(request, () => request);

            Assertion.NotNullOrWhiteSpace(request.DestinationDirectory, () => request.DestinationDirectory);
            Assertion.NotNullOrWhiteSpace(request.SourceDirectory, () => request.SourceDirectory);
        }
    }
}
