/*
 * Validates a Windows service request before use. It requires the request itself and each of its
 * five core text values to be non-null and not whitespace, leaving the SQL Server fields
 * unchecked.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public static class WindowsServiceRequestExtensions
    {
        public static void Assert(this WindowsServiceRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.ServiceName, () => request.ServiceName);
            Assertion.NotNullOrWhiteSpace(request.Executable, () => request.Executable);
            Assertion.NotNullOrWhiteSpace(request.User, () => request.User);
            Assertion.NotNullOrWhiteSpace(request.Password, () => request.Password);
            Assertion.NotNullOrWhiteSpace(request.RootUrl, () => request.RootUrl);
        }
    }
}
