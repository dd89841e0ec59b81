/*
 * Validates a request to write deployment share registry values, failing through the Assertion
 * helpers at the first check that does not hold, in the order written.
 */
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class WriteDeploymentShareRegistryValueValidation
    {
        public static void Assert(this IWriteDeploymentShareRegistryValues request)
        {
            Assertion.NotNull(request, () => request);

            Assertion.NotNullOrWhiteSpace(request.DeploymentShareRegistryValue, () => request.DeploymentShareRegistryValue);
            Assertion.NotNullOrWhiteSpace(request.DeploymentShare, () => request.DeploymentShare);
            Assertion.NotNullOrWhiteSpace(request.DeploymentSecureShareRegistryValue, () => request.DeploymentSecureShareRegistryValue);
            Assertion.NotNullOrWhiteSpace(request.DeploymentSecureShare, () => request.DeploymentSecureShare);
            // Runs after the blank checks, so Directory.Exists sees a real path; the secure share
            // gets only the text check.
            Assertion.IsTrue(Directory.Exists(request.DeploymentShare), "'{0}' does not exist.", new object[] { request.DeploymentShare });
        }
    }
}
