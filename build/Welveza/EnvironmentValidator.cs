using System;
using System.Configuration;
using System.Collections.Specialized;
using System.Threading;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using WELVEZA.Business;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Configuration;
using WELVEZA.Helper;

namespace WELVEZA;

/// <summary>
/// Provides functionality to enforce a timeout for the WELVEZA application or specific processes within it.
/// </summary>
class EnvironmentValidator
{
    // =================================================
    // Configuration
    private readonly ILogger _logger;
    private int _timeoutInSeconds;
    private bool _isEnabled;

    // =================================================
    // Output 
    private WelvezaOutput _welvezaOutput;

    /// <summary>
    /// Creates an instance of the <see cref="WelvezaOutput"/> class without a dependency injection container.
    /// </summary>
    /// <param name="loggerService">The logger service used for logging.</param>
    /// <returns>A new instance of the <see cref="WelvezaOutput"/> class.</returns>
    static WelvezaOutput CreateWelvezaOutputWithoutContainer(object loggerService)
    {
        // All collaborators share the one logger passed in, which must be an ILoggerService or the
        // casts throw.
        var welvezaInfo = new WelvezaInfo((ILoggerService)loggerService, new CmdLineParser((ILoggerService)loggerService));
        var welvezaConfig = new WelvezaConfig(new IniToXmlConverter((ILoggerService)loggerService), (ILoggerService)loggerService, welvezaInfo);
        return new WelvezaOutput(welvezaInfo, welvezaConfig, (ILoggerService)loggerService);
    }

    /// <summary>
    /// Executes an action within a specified timeout. If the action does not complete within the timeout, the process is terminated.
    /// </summary>
    /// <param name="action">The action to execute.</param>
    public void ExecuteWithTimeout(Action action)
    {
        try
        {
            _logger.Debug("[EnvironmentValidator] Enter feature 'ExecuteWithTimeout'.");

            var actionIsRunning = true;
            if (_isEnabled)
            {
                _logger.Info($"[EnvironmentValidator] Feature 'ExecuteWithTimeout' is enabled. Timeout: '{_timeoutInSeconds}' seconds.");

                new Thread(() =>
                {
                    try
                    {
                        // The watchdog only checks the flag after the full sleep, so an action
                        // that finishes early leaves this thread sleeping until the timeout ends;
                        // it never interrupts the action itself.
                        Thread.Sleep(TimeSpan.FromSeconds(_timeoutInSeconds));
                        // Finishing the action clears the flag, so a late wake-up returns without
                        // shutting down; the flag is the only link between the two threads.
                        if (!actionIsRunning)
                        {
                            return;
                        }
                        _logger.Warn("[ExecuteWithTimeout] Timeout was reached. Shutting down WELVEZA application.");
                        _welvezaOutput.WriteTimeoutErrorToWelvezaOut();
                        // Exit code 1 marks the timeout; the timeout error is written to the
                        // output before shutdown, so that order must stay.
                        ShutdownHandler.ShutdownWelvezaAndProxy(1);
                    }
                    catch
                    {
                        // try-catch is needed if EnvironmentValidator keeps running after WELVEZA was closed but WelvezaOut must not get effected.
                    }
                }).Start();
            }
            action();
            // If the action throws, the flag stays true and the watchdog will still shut the
            // application down once the timeout elapses.
            actionIsRunning = false;
        }
        finally
        {
            _logger.Debug("[ExecuteWithTimeout] Exit feature 'InitializeWithTimeout'");
        }
    }

    /// <summary>
    /// Loads the configuration for the timeout and feature enablement from the application's configuration file.
    /// </summary>
    private void LoadConfiguration()
    {
        try
        {
            // Defaults are set first so a missing section, an unparsable value or an exception
            // leaves the feature off with a 30 second timeout.
            _isEnabled = false;
            _timeoutInSeconds = 30;

            var config = ConfigurationManager.GetSection("EnvironmentValidationConfiguration") as NameValueCollection;
            if (config == null)
            {
                return;
            }
            // A failed TryParse sets the out field to false, so the reset only restates that.
            if (!bool.TryParse(config["Enabled"], out _isEnabled))
            {
                _isEnabled = false;
            }
            // A failed TryParse writes 0 into the field, so the default must be restored here or
            // the timeout would fire at once.
            if (!int.TryParse(config["InitializationTimeoutInSeconds"], out _timeoutInSeconds))
            {
                _timeoutInSeconds = 30;
            }
            // Negative values fall back to 30; zero passes and makes the timeout fire immediately
            // after start.
            if (_timeoutInSeconds < 0)
            {
                _timeoutInSeconds = 30;
            }
        }
        catch
        {
            // Do nothing
        }
    }

    /// <summary>
    /// Logs the current timeout configuration details such as whether the feature is enabled and the duration of the timeout.
    /// </summary>
    private void LogConfiguration()
    {
        _logger.Info($"[EnvironmentValidator] IsEnabled: '{_isEnabled}'");
        _logger.Info($"[EnvironmentValidator] Timeout:   '{_timeoutInSeconds}'");
    }
}
