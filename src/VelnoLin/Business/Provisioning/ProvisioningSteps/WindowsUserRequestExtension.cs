/*
 * Rejects a Windows user request that is null, or whose user name or password is null, empty or
 * whitespace.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public static class WindowsUserRequestExtension
    {
        public static void Assert(this WindowsUserRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.Username, () => request.Username);
            Assertion.NotNullOrWhiteSpace(request.Password, () => request.Password);
        }
    }
}
