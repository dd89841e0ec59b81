using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// Provides validation methods for <see cref="IReInstallWindowsService"/> and <see cref="IUninstallWindowsService"/> requests.
    /// </summary>
    public static class WindowsServiceValidation
    {
        /// <summary>
        /// Validates the specified <see cref="IReInstallWindowsService"/> request, including
        /// the service name, executable, service account credentials, root URL, SQL server settings and timeout settings.
        /// </summary>
        /// <param name="request">The windows service re-install request to validate.</param>
        public static void Assert(this IReInstallWindowsService request)
        {
            // The request is checked first because every later check reads a member of it and
            // would otherwise fail on null instead of reporting the missing request.
            Assertion.NotNull(request, () => request);

            Assertion.NotNullOrWhiteSpace(request.ServiceName, () => request.ServiceName);
            Assertion.NotNullOrWhiteSpace(request.Executable, () => request.Executable);
            // Account name and password must both be present; whitespace alone counts as missing,
            // so a blank password is rejected.
            Assertion.NotNullOrWhiteSpace(request.User, () => request.User);
            Assertion.NotNullOrWhiteSpace(request.Password, () => request.Password);
            Assertion.NotNullOrWhiteSpace(request.RootUrl, () => request.RootUrl);
            Assertion.NotNullOrWhiteSpace(request.SqlServer, () => request.SqlServer);
            Assertion.NotNullOrWhiteSpace(request.SqlServerInstanceName, () => request.SqlServerInstanceName);
            // Zero or a negative timeout fails here, so the stop-and-remove wait before
            // reinstalling always has a positive bound.
            Assertion.IsTrue(request.ServiceUninstallTimeOutInSec > 0, "ServiceUninstallTimeOutInSec must be positive.");
        }

        /// <summary>
        /// Validates the specified <see cref="IUninstallWindowsService"/> request, including
        /// the service name and timeout settings.
        /// </summary>
        /// <param name="request">The windows service uninstall request to validate.</param>
        public static void Assert(this IUninstallWindowsService request)
        {
            Assertion.NotNull(request, () => request);

            Assertion.NotNullOrWhiteSpace(request.ServiceName, () => request.ServiceName);
            // The same positive-timeout rule as for reinstall applies; an uninstall with no wait
            // time is rejected.
            Assertion.IsTrue(request.ServiceUninstallTimeOutInSec > 0, "ServiceUninstallTimeOutInSec must be positive.");
        }
    }
}
