using System;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V5.Internal.ClientModule.Events;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.WebView
{
    /// <summary>
    /// Provides extensions to the <see cref="ClientContext"/> which are not part of the sidexis COM API (V4), so should not be used outside this plugin.
    /// This extensions are used by the TAPIR-SD client application.
    /// For the TAPIR-SD client there is (better TryGet) no way of receiving events from the COM API, so all this extension methods can be used by the TAPIR-SD client to inform this add-in.
    /// </summary>
    /// <remarks>
    /// Take care when including this interface in another interface! ClientContextExtensions must only be registered in plugin, not in client application.
    /// </remarks>
    public class ClientContextExtensions
    {
        private readonly ILogger _logger;
        private readonly ILogger _logRemote;

        public ClientContextExtensions(ILoggerService loggerService)
        {
            // Taken from the entry assembly, so it reports the host application's version rather
            // than this plugin's; GetEntryAssembly can return null when no managed entry assembly
            // exists.
            sidexisVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            _logger = loggerService.GetLogger(GetType());
            // Client-supplied log text goes to a separate logger named "RemoteLogger" so it stays
            // apart from this class's own diagnostics.
            _logRemote = loggerService.GetLogger("RemoteLogger");
        }

        public string sidexisVersion { get; }

        /// <summary>
        /// Called when the browser window ist closed.
        /// </summary>
        /// <param name="whatToDo">"Close the session when the window is closed."</param>
        public void cleanUpSession(string whatToDo)
        {
            // Only logs the text received; no session state is changed here.
            _logRemote.Debug($"Received:{whatToDo}");
        }

        public void logMessage(string level, string logName, string message)
        {
            // A null message is still logged, using a placeholder text, so the call is never lost
            // silently.
            message = message ?? "<No message received>";

            // Level matching is exact and case-sensitive; "debug" or "Fatal" fall to the default
            // branch and are dropped without any log entry.
            switch (level)
            {
                case "Debug":
                    _logRemote.Debug(message);
                    break;
                case "Error":
                    _logRemote.Error(message);
                    break;
                case "Info":
                    _logRemote.Info(message);
                    break;
                case "Warn":
                    _logRemote.Warn(message);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Navigates to the sidexis media workspace on the indication shell, where the order with the given order id is active. The order must exist and be a non-offline order.
        /// </summary>
        /// <param name="orderIdString">Id of order to navigate to.</param>
        public void RequestNavigationToMediaWorkspace(string orderIdString)
        {
            // The handler runs on a thread-pool thread and the call returns at once, so the client
            // gets no result; subscribers must marshal to the UI thread themselves.
            Task.Run(() =>
            {
                var orderId = Guid.Empty;
                try
                {
                    // An unparsable id never reaches subscribers; it is logged with the raw string
                    // instead.
                    if (Guid.TryParse(orderIdString, out orderId))
                    {
                        // When no subscriber is registered, the request is ignored without a log
                        // entry.
                        NavigationEvents.RequestNavigationToMediaWorkspaceHandler?.Invoke(this, orderId);
                    }
                    else
                    {
                        _logger.Error($"Error while handling RequestNavigationToMediaWorkspace for invalid order id {orderIdString}");
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from subscribers are caught here, because an unobserved exception
                    // inside Task.Run would otherwise go unnoticed.
                    _logger.Error($"Error while handling RequestNavigationToMediaWorkspace for order {orderId} -> {e}");
                }
            });
        }

        /// <summary>
        /// Navigates to the sidexis device selection on the indication shell, where the order with the given order id is active. The order must exist and be a non-offline order.
        /// </summary>
        /// <param name="orderIdString">Id of order to navigate to.</param>
        public void RequestNavigationToDeviceSelection(string orderIdString)
        {
            // Same pattern as the media workspace request: fire-and-forget on the thread pool,
            // with parse failures and subscriber exceptions only logged.
            Task.Run(() =>
            {
                var orderId = Guid.Empty;
                try
                {   
                    if (Guid.TryParse(orderIdString, out orderId))
                    {
                        NavigationEvents.RequestNavigationToDeviceSelectionHandler?.Invoke(this, orderId);
                    }
                    else
                    {
                        _logger.Error($"Error while handling RequestNavigationToDeviceSelection for invalid order id {orderIdString}");
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Error while handling RequestNavigationToDeviceSelection for order {orderId} -> {e}");
                }
            });
        }
    }
}
