/*
 * Checks an IRestartWindowsService request for a non-blank service name and a usable wait period.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class RestartWindowsServiceValidation
    {
        public static void Assert(this IRestartWindowsService request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.ServiceName, () => request.ServiceName);
            // A wait period of zero passes; only negative values are rejected.
            Assertion.IsTrue(request.WaitPeriod >= 0);
        }
    }
}
