using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.Impersonation;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Infrastructure.Advanced.ShareManagement
{
    /// <summary>
    ///     The class <see cref="LocationSpecificImpersonationInvoker" />.
    /// </summary>
    /// <remarks>
    ///     This finds what is needed to invoke for the share job that should run under certain permissions and
    ///     then can execute it directly or indirectly with <see cref="ImpersonationManager" />.
    /// </remarks>
    public class LocationSpecificImpersonationInvoker
    {
        /// <summary>
        ///     Contains the read-only <see cref="UserCredentials" /> of an account to impersonate.
        /// </summary>
        private readonly UserCredentials _impersonationUserCredentials;

        /// <summary>
        ///     Indicates whether impersonation is required, thus, the <see cref="ImpersonationManager" /> has to be used.
        /// </summary>
        private readonly bool _isImpersonationRequired;

        /// <summary>
        ///     The <see cref="ILogger" />.
        /// </summary>
        private readonly ILogger _logger;

        private readonly VerboseExecution _verboseExecution;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LocationSpecificImpersonationInvoker" /> class.
        /// </summary>
        /// <param name="logger">
        ///     The <see cref="ILogger" />.
        /// </param>
        /// <param name="impersonationUserCredentials">
        ///     The read-only <see cref="UserCredentials" /> of an account to impersonate.
        /// </param>
        /// <param name="isImpersonationRequired">
        ///     if set to <c>true</c> the <see cref="ImpersonationManager" /> usage is required.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     If <paramref name="logger" /> was <c>null</c>.
        ///     <para />
        ///     If <paramref name="impersonationUserCredentials" /> was <c>null</c>.
        /// </exception>
        public LocationSpecificImpersonationInvoker(ILogger logger,
            UserCredentials impersonationUserCredentials,
            bool isImpersonationRequired)
        {
            _logger = logger ?? throw new ArgumentNullException("logger");
            // The null check does not depend on the flag, so credentials must be supplied even
            // when impersonation is not required.
            _impersonationUserCredentials = impersonationUserCredentials ??
                                            throw new ArgumentNullException("impersonationUserCredentials");
            // Fixed at construction, so every call on this instance takes the same path, either
            // always impersonated or always direct.
            _isImpersonationRequired = isImpersonationRequired;
            // One wrapper is built from the same logger, so the call-path entries and the timing
            // entries end up in one log.
            _verboseExecution = new VerboseExecution(logger);
        }

        /// <summary>
        ///     Execute the provided <see cref="Action" />.
        /// </summary>
        /// <param name="action">
        ///     The <see cref="Action" /> to do.
        /// </param>
        /// <param name="actionDescription">
        ///     A human-readable description of what the <see cref="Action" /> parameter is doing.
        /// </param>
        public void Execute(Action action, string actionDescription)
        {
            if (_isImpersonationRequired)
            {
                // This entry is written before any logon attempt, so it appears even if switching
                // accounts fails and the action never starts.
                LogImpersonatedCallInfo("action", actionDescription);
                // The timing wrapper runs inside the impersonated call, so its start and end
                // entries and elapsed time cover only the action under the other account, not the
                // logon itself. NewCredentials logon applies the account to outbound network
                // access only; the local identity of the thread stays the same.
                ImpersonationManager.RunImpersonated(_impersonationUserCredentials, () =>
                        _verboseExecution.DoExecute(action, actionDescription), LogonType.NewCredentials,
                    LogonProvider.Negotiate);
                // Returning here keeps the action from also running on the direct path below,
                // which would perform the share operation twice.
                return;
            }

            LogDirectCallInfo("action", actionDescription);
            _verboseExecution.DoExecute(action, actionDescription);
        }

        /// <summary>
        ///     Execute the provided <see cref="Func{TResult}" />.
        /// </summary>
        /// <param name="func">
        ///     The <see cref="Func{TResult}" /> to do.
        /// </param>
        /// <typeparam name="T">
        ///     The return type of <paramref name="func" />.
        /// </typeparam>
        /// <param name="actionDescription">
        ///     A human-readable description of what the <see cref="Func{TResult}" /> parameter is doing.
        /// </param>
        /// <returns>
        ///     The result of <paramref name="func" />.
        /// </returns>
        public T Execute<T>(Func<T> func, string actionDescription)
        {
            if (_isImpersonationRequired)
            {
                LogImpersonatedCallInfo("func", actionDescription);
                return ImpersonationManager.RunImpersonated(_impersonationUserCredentials,
                    () => _verboseExecution.DoExecute(func, actionDescription),
                    LogonType.NewCredentials, LogonProvider.Negotiate);
            }

            LogDirectCallInfo("func", actionDescription);
            return _verboseExecution.DoExecute(func, actionDescription);
        }

        /// <summary>
        ///     Executes an action (the parameter <paramref name="func" />) asynchronously as background task.
        /// </summary>
        /// <param name="func">
        ///     The <see cref="Func{TResult}" /> to do. The return type is even synchronous.
        /// </param>
        /// <param name="funcDescription">
        ///     A human-readable description of what the <see cref="Func{TResult}" /> parameter is doing.
        /// </param>
        /// <param name="cancellationToken">
        ///     The cancellation token.
        /// </param>
        /// <typeparam name="T">
        ///     The type of the return value.
        /// </typeparam>
        /// <returns>
        ///     A Task that (on completion) returns the result of <paramref name="func" />.
        /// </returns>
        public Task<T> ExecuteAsync<T>(Func<T> func, string funcDescription,
            CancellationToken cancellationToken)
        {
            if (_isImpersonationRequired)
            {
                LogImpersonatedCallInfo("func", funcDescription);
                // As on the direct path, the timing wrapper sits inside the delegate, so its log
                // entries are produced wherever and under whichever account the impersonated run
                // executes func.
                return ImpersonationManager.RunImpersonatedAsync(_impersonationUserCredentials,
                    () => _verboseExecution.DoExecute(func, funcDescription),
                    LogonType.NewCredentials, LogonProvider.Negotiate,
                    cancellationToken);
            }

            // The direct-call entry is written on the caller's thread before the background task
            // is queued, so it precedes the task's start entry.
            LogDirectCallInfo("func", funcDescription);
            // The token is only checked before the delegate starts; func itself receives no token,
            // so once it is running it completes regardless of cancellation.
            return Task.Run(() => _verboseExecution.DoExecute(func, funcDescription), cancellationToken);
        }

        /// <summary>
        ///     Logs the impersonated invokation.
        /// </summary>
        /// <param name="callType">
        ///     The call type <c>func</c> or <c>action</c>.
        /// </param>
        /// <param name="description">
        ///     The description.
        /// </param>
        private void LogImpersonatedCallInfo(string callType, string description)
        {
            _logger.Info(string.Format("Calling {0} '{1}' under impersonated network credentials '{2}'.", callType,
                description,
                _impersonationUserCredentials));
        }

        /// <summary>
        ///     Logs the direct invokation.
        /// </summary>
        /// <param name="callType">
        ///     The call type <c>func</c> or <c>action</c>.
        /// </param>
        /// <param name="funcDescription">
        ///     The function description.
        /// </param>
        private void LogDirectCallInfo(string callType, string funcDescription)
        {
            _logger.Info("Calling " + callType + " '" + funcDescription + "' directly.");
        }
    }
}
