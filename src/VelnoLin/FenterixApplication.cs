/*
 * WPF application base that can refuse to start while another process with the same name is
 * running. It runs an optional bootstrapper at startup and shuts it down on exit. It turns fatal
 * exceptions into a log entry, an error box and process exit. Only the constructor that takes a
 * bootstrapper hooks AppDomain.UnhandledException; the parameterless one leaves Bootstrapper null,
 * so startup and exit skip it. ProcessException logs the exception, picks a message from the
 * exception chain, runs an optional callback and then ends the process with Environment.Exit(0),
 * so no caller code after it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Windows;

namespace VelnoLin
{
    public abstract class FenterixApplication : Application
    {
        private static ILogger _logger;
        private const uint MB_SYSTEMMODAL = 0x00001000;
        private const uint MB_TOPMOST = 0x00040000;

        protected FenterixApplication()
        {
            _logger = LoggerService.GetInstance().GetLogger(typeof(FenterixApplication));

            _logger.Debug("-> FenterixApplication()");
        }

        protected FenterixApplication(IFenterixBootstrapper bootstrapper)
        {
            _logger = LoggerService.GetInstance().GetLogger(typeof(FenterixApplication));

            _logger.Debug("-> FenterixApplication(" + (bootstrapper?.GetType()?.Name ?? "N/A") + ")");

            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
            Bootstrapper = bootstrapper;
        }

        protected IFenterixBootstrapper Bootstrapper { get; private set; }

        /// <summary>
        /// Runs the action and logs any exception it throws. A failure while logging is swallowed
        /// as well, so nothing escapes from the unhandled-exception path.
        /// </summary>
        protected static void ExecuteSafe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exc)
            {
                try
                {
                    LoggerService.GetInstance().GetLogger(typeof(FenterixApplication)).Error(exc.Message, exc);
                }
                catch (Exception)
                {
                }
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            _logger.Debug("-> OnStartup()");
            OnStartup(e, true);
        }

        public void OnStartup(StartupEventArgs e, bool performShutdownIfProcessWithSameNameIsAlreadyRunning)
        {
            _logger.Debug("-> OnStartup(withArgs)");

            // All three conditions must hold. For example, with no FenterixCommon section
            // AllowMultipleInstances is false, so a second launch while the first is running shuts
            // itself down.
            if (performShutdownIfProcessWithSameNameIsAlreadyRunning &&
                FenterixCommonConfiguration.Section.AllowMultipleInstances == false &&
                ProcessHandler.IsAnotherProcessWithSameNameAlreadyRunning())
            {
                Current.Shutdown();
                // Returning here skips base.OnStartup and the bootstrapper, so nothing is set up
                // in the process that is closing.
                return;
            }

            _logger.Debug("-> OnStartup(withArgs).base.OnStartup");

            base.OnStartup(e);

            _logger.Debug("-> OnStartup(withArgs).Bootstrapper.Run");

            Bootstrapper?.Run();

            _logger.Debug("-> OnStartup(withArgs).fenterixModuleInitializer");
        }

        protected virtual void OnBeforeProcessUnhandledException(Exception exception, bool isTerminating)
        {
        }

        protected virtual void OnAfterProcessUnhandledException()
        {
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _logger.Debug("-> OnExit(withArgs)");
            LoggerService.GetInstance().GetLogger(typeof(FenterixApplication)).Info("Shutdown completed.");

            // Application shutdown is requested first, then the bootstrapper is shut down, and
            // only then does base.OnExit raise the Exit event.
            Shutdown();

            Bootstrapper?.Shutdown();

            base.OnExit(e);
        }

        /// <summary>
        /// ToString carries the type, message, stack trace and inner exceptions. Logging failures
        /// are swallowed so that reporting still goes on to the message box and exit.
        /// </summary>
        private static void ProcessUnhandledException(Exception exception)
        {
            try
            {
                LoggerService.GetInstance().GetLogger(typeof(FenterixApplication)).Error(exception.ToString());
            }
            catch
            {
            }
        }

        private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            _logger?.Debug("-> OnAppDomainUnhandledException(withArgs)");

            ExecuteSafe(() => OnBeforeProcessUnhandledException(
                (Exception)args.ExceptionObject,
                true));

            // The after-hook is passed in as onBeforeExit, so it runs after the error box has been
            // shown and just before the process ends.
            ProcessException(
                args.ExceptionObject as Exception,
                () => ExecuteSafe(OnAfterProcessUnhandledException));
        }

        public static void ProcessException(Exception exc, Action onBeforeExit = null)
        {
            ProcessUnhandledException(exc);

            ShowUnhandledExceptionMessage(exc);

            onBeforeExit?.Invoke();

            Environment.Exit(0);
        }

        public static void ProcessExceptions(IEnumerable<Exception> errors)
        {
            foreach (var e in errors)
            {
                ProcessUnhandledException(e);
            }

            // Only the first error is shown. An empty sequence makes First throw
            // InvalidOperationException with nothing logged, so Exit is never reached.
            ShowUnhandledExceptionMessage(errors.First());

            Environment.Exit(0);
        }

        public static void ShowUnhandledExceptionMessage(Exception exception)
        {
            var message = string.Empty;

            // The fault check comes first because a FaultException also counts as a
            // CommunicationException. For example, an EndpointNotFoundException wrapped in another
            // exception gets the network message, while a fault or a null exception gets the
            // generic one.
            if (exception.IsFaultException())
            {
                message = BasicResources.UnhandledExceptionOccured;
            }
            else if (exception.IsRemoteServerException())
            {
                message = BasicResources.NetworkExceptionOccured;
            }
            else
            {
                message = BasicResources.UnhandledExceptionOccured;
            }

            Tools.Windows.MessageBox.ShowErrorMessage(message, ApplicationInfo.Product);
        }
    }
}
