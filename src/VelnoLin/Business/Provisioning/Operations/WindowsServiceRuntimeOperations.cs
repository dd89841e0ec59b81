namespace VelnoLin.Business.Provisioning.Operations
{
    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Validators;
    using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using System.Threading;

    /// <summary>
    /// The WindowsServiceRuntimeOperations class.
    /// </summary>
    public abstract class WindowsServiceRuntimeOperations
    {
        /// <summary>Checks if a windows service exists on the current machine.</summary>
        /// <param name="serviceName">Name of the windows service (case-sensitive).</param>
        /// <returns>Returns true, if the service exists. Otherwise false.</returns>
        /// <exception cref="ProvisioningException">Verifying the existence of the windows service failed.</exception>
        public static bool DoesWindowsServiceExist(string serviceName)
        {
            // A blank or null name is rejected before any lookup, so the service handler never
            // receives one.
            Assertion.NotNullOrWhiteSpace(serviceName, nameof(serviceName));

            // Unlike the restart and stop paths, a missing service returns false here instead of
            // throwing.
            return InternalDoesWindowsServiceExist(serviceName);
        }

        /// <summary>
        /// Restarts the windows service.
        /// Assert for not null on the request parameter.
        /// </summary>
        /// <param name="request">Required: Request object containing all necessary properties to restart the windows service.</param>
        /// <param name="cancellationToken">The cancellation token can be used to cancel the deployment process by the user.</param>
        /// <exception cref="ProvisioningException">The windows service is not installed, or restarting it failed.</exception>
        public static void RestartWindowsService(IRestartWindowsService request, CancellationToken cancellationToken)
        {
            // Validation runs before the token is checked, so an invalid request fails even when
            // cancellation is already requested.
            RestartWindowsServiceValidation.Assert(request);

            // Cancellation is checked before each step that calls into the service manager, so a
            // cancelled deployment never queries or touches the service.
            cancellationToken.ThrowIfCancellationRequested();
            string serviceName = request.ServiceName;
            // Existence is checked first, so a missing service gives a clear "not installed" error
            // instead of a failure reason from the restart call.
            AssertServiceExists(serviceName);

            cancellationToken.ThrowIfCancellationRequested();
            // The request's WaitPeriod is passed as the stop timeout used during the restart.
            RestartService(serviceName, request.WaitPeriod, cancellationToken);
        }

        /// <summary>
        /// Stops the windows service.
        /// </summary>
        /// <param name="serviceName">Required: Name of the windows service (case-sensitive).</param>
        /// <param name="stopTimeoutInSeconds">Required: Windows service stop timeout in seconds.</param>
        /// <param name="cancellationToken">The cancellation token can be used to cancel the deployment process by the user.</param>
        /// <exception cref="ProvisioningException">The windows service is not installed, or stopping it failed.</exception>
        public static void StopWindowsService(string serviceName, int stopTimeoutInSeconds, CancellationToken cancellationToken)
        {
            Assertion.NotNullOrWhiteSpace(serviceName, nameof(serviceName));
            // A timeout of zero or below is rejected, so the stop always has a positive wait.
            Assertion.IsTrue(stopTimeoutInSeconds > 0, nameof(stopTimeoutInSeconds));

            cancellationToken.ThrowIfCancellationRequested();
            // Same order as the restart path: validate, check cancellation, confirm the service
            // exists, check cancellation again, then act.
            AssertServiceExists(serviceName);

            cancellationToken.ThrowIfCancellationRequested();
            StopService(serviceName, stopTimeoutInSeconds, cancellationToken);
        }

        /// <summary>Asserts whether the specified service exists.</summary>
        /// <param name="serviceName">Required: Name of the windows service (case-sensitive).</param>
        /// <exception cref="ProvisioningException">The windows service '" + serviceName + "' is not installed on this machine.</exception>
        private static void AssertServiceExists(string serviceName)
        {
            // A lookup failure throws from InternalDoesWindowsServiceExist, so this only raises
            // for a service that was checked and found absent.
            if (!InternalDoesWindowsServiceExist(serviceName))
            {
                throw new ProvisioningException("The windows service '" + serviceName + "' is not installed on this machine.");
            }
        }

        /// <summary>Checks if a windows service exists on the current machine.</summary>
        /// <param name="serviceName">Name of the windows service (case-sensitive).</param>
        /// <returns>Returns true, if the service exists. Otherwise false.</returns>
        /// <exception cref="ProvisioningException">Verifying the existence of the windows service failed.</exception>
        private static bool InternalDoesWindowsServiceExist(string serviceName)
        {
            // The handler reports failure through reason rather than by throwing; any non-empty
            // reason means the returned flag cannot be relied on.
            bool exists = ServiceHandler.DoesWindowsServiceExist(serviceName, out string reason);
            // A non-empty reason wins over the returned flag, so a failed lookup is never treated
            // as "does not exist".
            if (string.IsNullOrEmpty(reason) == false)
            {
                throw new ProvisioningException("Verifying the existence of the windows service '" + serviceName + "' failed. " + reason);
            }

            return exists;
        }

        /// <summary>Restarts the specified windows service.</summary>
        /// <param name="serviceName">Name of the windows service (case-sensitive).</param>
        /// <param name="stopTimeoutInSeconds">Windows service stop timeout in seconds.</param>
        /// <param name="cancellationToken">The cancellation token can be used to cancel the deployment process by the user.</param>
        /// <exception cref="ProvisioningException">Unable to start the windows service: " + reason.</exception>
        /// <exception cref="OperationCanceledException">The operation was cancelled by the user.</exception>
        private static void RestartService(string serviceName, int stopTimeoutInSeconds, CancellationToken cancellationToken)
        {
            // Failure comes back only through reason; cancellation is left to the handler, which
            // receives the token.
            ServiceHandler.RestartService(serviceName, stopTimeoutInSeconds, cancellationToken, out string reason);
            if (string.IsNullOrEmpty(reason) == false)
            {
                throw new ProvisioningException("Unable to start the windows service :" + reason + "'.");
            }
        }

        /// <summary>Stops the specified windows service.</summary>
        /// <param name="serviceName">Name of the windows service (case-sensitive).</param>
        /// <param name="stopTimeoutInSeconds">Windows service stop timeout in seconds.</param>
        /// <param name="cancellationToken">The cancellation token can be used to cancel the deployment process by the user.</param>
        /// <exception cref="ProvisioningException">Unable to stop the windows service:  + reason.</exception>
        /// <exception cref="OperationCanceledException">The operation was cancelled by the user.</exception>
        private static void StopService(string serviceName, int stopTimeoutInSeconds, CancellationToken cancellationToken)
        {
            // Failure comes back only through reason, checked below; an empty reason means the
            // stop succeeded.
            ServiceHandler.StopService(serviceName, stopTimeoutInSeconds, cancellationToken, out string reason);
            if (string.IsNullOrEmpty(reason) == false)
            {
                throw new ProvisioningException("Unable to stop the windows service :" + reason + "'.");
            }
        }
    }
}
