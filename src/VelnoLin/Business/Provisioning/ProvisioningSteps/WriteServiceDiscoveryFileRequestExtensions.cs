/*
 * Rejects a service discovery file request that is null, or that has no file path or server name.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public static class WriteServiceDiscoveryFileRequestExtensions
    {
        /// <summary>
        /// The checks run in order, so the null request is reported before either property is read.
        /// </summary>
        public static void Assert(this WriteServiceDiscoveryFileRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.DiscoveryFile, () => request.DiscoveryFile);
            Assertion.NotNullOrWhiteSpace(request.Server, () => request.Server);
        }
    }
}
