/*
 * Keeps a client connection to the SignalR hub "NotificationServiceHub" at a given base address
 * and restores it after it closes. The constructor builds the connection and hub proxy, attaches
 * logging handlers, then connects synchronously, retrying on timeout or a faulted start and
 * throwing if the first connection cannot be made. Once connected, a Closed handler stops the
 * connection and starts a timer that retries Start about every five seconds, up to 100 times. A
 * successful restart attaches that handler again, so each later close begins a new cycle.
 */
using System;
using System.Threading;
using Microsoft.AspNet.SignalR.Client;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.NotificationService.Client
{
    public class SignalrProxy
    {
        /// <summary>
        /// Milliseconds, used as the wait for a start, the pause between initial retries, and the
        /// reconnect timer's due time and period.
        /// </summary>
        private const int TIMEOUT = 5000;
        /// <summary>
        /// Set by Reconnecting and cleared by Reconnected; the Closed handler only uses it to
        /// choose its log wording.
        /// </summary>
        private bool _tryingToReconnect = false;

        protected readonly ILogger _logger;
        
        protected IHubProxy Hub;
        protected HubConnection HubConnection;
        private string _notificationClientBaseAddress;

        public SignalrProxy(string notificationClientBaseAddress, ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            _notificationClientBaseAddress = notificationClientBaseAddress;
            HubConnection = new HubConnection(_notificationClientBaseAddress);
            Hub = HubConnection.CreateHubProxy("NotificationServiceHub");

            // Handlers are attached before the first start, so state changes and errors during the
            // initial connect are logged.
            SetupConnectionHandling(HubConnection);
            Connect(HubConnection, false);
            _reconnectRetries = 0;
        }

        public bool IsConnected => HubConnection.State == ConnectionState.Connected;

        /// <summary>
        /// Blocks the caller until connected or retries are exhausted. With isReconnect false, up
        /// to 24 attempts are made: after a failed attempt the counter goes 1, 2, ... and a retry
        /// happens while it is below 24, so the 24th failure rethrows. Each attempt waits up to
        /// 5000 ms and then pauses 5000 ms.
        /// </summary>
        private void Connect(HubConnection hubConnection, bool isReconnect, int retryCounter = 0)
        {
            // Serializes connects; the recursive retry re-enters the same lock on the same thread,
            // which Monitor allows.
            lock (_lock)
            {
                if (hubConnection.State == ConnectionState.Connected)
                {
                    _logger.Info("SignalR hub is already connected");
                    return;
                }

                try
                {
                    // Wait returning false means the start did not finish within TIMEOUT, turned
                    // into a TimeoutException so the retry branch handles it.
                    if (!hubConnection.Start().Wait(TIMEOUT))
                    {
                        throw new TimeoutException("Could not setup SignalR connection in time.");
                    }
                }
                catch (TimeoutException tex)
                {
                    _logger.Error(tex.ToString());
                    retryCounter++;

                    if (retryCounter < 24 && !isReconnect)
                    {
                        _logger.Warn($"{retryCounter} attempt to connect to Sidexis Server failed. Retrying reconnect in 3 sec");
                        Thread.Sleep(TIMEOUT);
                        Connect(hubConnection, isReconnect, retryCounter);
                        return;
                    }
                    else
                    {
                        if (!isReconnect)
                        {
                            _logger.Error("Retry counter exceeded...");
                        }
                        throw tex;
                    }
                }
                catch (AggregateException ag)
                {
                    retryCounter++;

                    if (retryCounter < 24 && !isReconnect)
                    {
                        _logger.Warn($"{retryCounter} attempt to connect to Sidexis Server failed. Retrying reconnect in 3 sec");
                        Thread.Sleep(TIMEOUT);
                        Connect(hubConnection, isReconnect, retryCounter);
                        return;
                    }
                    else
                    {
                        if (!isReconnect)
                        {
                            _logger.Error("Retry counter exceeded...");
                        }
                        throw ag;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Failed to {(isReconnect ? "re" : string.Empty)}connect to SignalR Hub", e);
                    if (!isReconnect)
                    {
                        throw; // Setting up the SignalR connection for the first time failed -> rethrow the exception!
                    }
                }

                // Reached only when the start succeeded or a reconnect error was swallowed; arms
                // the restart-on-close handling.
                SetupReconnect();
            }
        }

        private void SetupConnectionHandling(HubConnection hubConnection)
        {
            // http://stackoverflow.com/questions/15243665/how-to-handle-connection-drops-with-signalr
            hubConnection.ConnectionSlow += OnHubConnectionOnConnectionSlow;
            hubConnection.Reconnecting += OnHubConnectionOnReconnecting;
            hubConnection.Reconnected += OnHubConnectionOnReconnected;
            hubConnection.Closed += OnHubConnectionOnClosed;
            hubConnection.Error += OnHubConnectionOnError;
            hubConnection.StateChanged += OnHubConnectionStateChanged;
        }

        private void OnHubConnectionOnConnectionSlow()
        {
            _logger.Warn("SignalR reports connection slow");
        }

        private void OnHubConnectionOnReconnecting()
        {
            _logger.Info("SignalR reports reconnecting");
            _tryingToReconnect = true;
        }

        private void OnHubConnectionOnReconnected()
        {
            _logger.Info("SignalR reports reconnected");
            _tryingToReconnect = false;
        }

        private void OnHubConnectionOnClosed()
        {

            _logger.Warn(_tryingToReconnect ? "SignalR reports connection timed out" : "SignalR reports connection closed");
        }

        private void OnHubConnectionStateChanged(StateChange stateChange)
        {
            _logger.Warn($"Hub connection state changed from {stateChange.OldState} to {stateChange.NewState}.");
        }

        private void OnHubConnectionOnError(Exception e)
        {
            // HubExceptions are swallowed in SignalR due to dynamic invocation! We have to hook this here otherwise all exceptions are lost silently!
        _logger.Error(e);
        }

        private void SetupReconnect()
        {
            HubConnection.Closed += hubConnection_Closed;
        }

        private void hubConnection_Closed()
        {
            _logger.Warn("Trying to reconnect to SignalR Hub");
            StartReconnect();
        }

        /// <summary>
        /// Detaches the Closed handler before stopping so that Closed events during the retry
        /// period do not start a second timer cycle; SetupReconnect attaches it again after
        /// success. Any earlier timer is disposed so only one cycle runs.
        /// </summary>
        private void StartReconnect()
        {
            if (HubConnection != null)
            {
                HubConnection.Closed -= hubConnection_Closed;
                HubConnection.Stop(TimeSpan.FromSeconds(5));
            }

            if (_reconnectTimer != null)
            {
                _reconnectTimer.Dispose();
                _reconnectTimer = null;
            }
            _reconnectRetries = 0;
            _reconnectTimer = new Timer(Reconnect, null, TIMEOUT, TIMEOUT);
        }

        /// <summary>
        /// A single blocking attempt that waits up to TIMEOUT and logs failures; it does not use
        /// the retry counter or the timer.
        /// </summary>
        protected void Reconnect()
        {
            try
            {
                HubConnection.Start().Wait(TIMEOUT);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Lock object used only by Connect.
        /// </summary>
        private object _lock = new object();
        private Timer _reconnectTimer;
        private int _reconnectRetries;

        /// <summary>
        /// Timer callback. It disposes its timer first so the periodic timer does not tick again
        /// while this attempt is awaited. On failure it arms a new timer. For example, a start that
        /// keeps failing gives attempts 1 to 100, and the 101st tick logs, resets the counter and
        /// stops without a new timer.
        /// </summary>
        private async void Reconnect(object state)
        {
            try
            {
                if (_reconnectTimer != null)
                {
                    _reconnectTimer.Dispose();
                    _reconnectTimer = null;
                }

                _reconnectRetries++;
                if (_reconnectRetries > 100)
                {
                    _logger.Error("Maximum number of SignalR reconnect retries is reached.");
                    _reconnectRetries = 0;
                    return;
                }
                await HubConnection.Start();
                _reconnectRetries = 0;
                // Re-attaching the Closed handler here means a later drop restarts the whole cycle
                // from zero.
                SetupReconnect();
            }
            catch (Exception e)
            {
                _logger.Error(e);
                _reconnectTimer = new Timer(Reconnect, null, TIMEOUT, TIMEOUT);
            }
        }
    }
}
