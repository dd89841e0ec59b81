using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// Provides validation methods for <see cref="IWriteServiceDiscoveryFile"/> requests.
    /// </summary>
    public static class WriteServiceDiscoveryFileValidation
    {
        /// <summary>
        /// Validates the specified <see cref="IWriteServiceDiscoveryFile"/> request, including
        /// the presence of a non-whitespace DiscoveryFile and Server.
        /// </summary>
        /// <param name="request">The write service discovery file request to validate.</param>
        public static void Assert(this IWriteServiceDiscoveryFile request)
        {
            // Null is rejected before its members are read, so a missing request fails here rather
            // than on a member access.
            Assertion.NotNull(request, () => request);

            // Both values must hold a non-whitespace character; an empty or blank file name or
            // server stops the request here.
            Assertion.NotNullOrWhiteSpace(request.DiscoveryFile, () => request.DiscoveryFile);
            Assertion.NotNullOrWhiteSpace(request.Server, () => request.Server);
        }
    }
}
