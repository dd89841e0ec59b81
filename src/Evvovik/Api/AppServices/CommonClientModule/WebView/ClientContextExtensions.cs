/*
 * Object exposed to page script as "sidexis4" by BrowserHostControl. It forwards page log messages
 * to a logger named "RemoteLogger" and reports the entry assembly's version. It also turns
 * navigation requests that carry an order id string into static NavigationEvents raised with the
 * parsed Guid.
 */
namespace Evvovik.Api.AppServices.CommonClientModule.WebView
{
  using System;
  using System.Reflection;
  using VelnoLin.Tools.Extensions.Logging.Contracts;
  using Evvovik.Api.AppServices.CommonClientModule.Events;

  public class ClientContextExtensions
  {
    private readonly ILogger _logger;
    private readonly ILogger _logRemote;

    public ClientContextExtensions(ILoggerService loggerService)
    {
      // The entry assembly's version string, read once at construction.
      sidexisVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
      _logger = loggerService.GetLogger(GetType());
      // Page messages go to this separately named logger, apart from the class's own logger.
      _logRemote = loggerService.GetLogger("RemoteLogger");
    }

    /// <summary>
    /// Only logs the received text at debug level.
    /// </summary>
    public void cleanUpSession(string whatToDo)
    {
      _logRemote.Debug($"Received:{whatToDo}");
    }

    public void logMessage(string level, string logName, string message)
    {
      // A null message from script becomes a placeholder text.
      message = message ?? "<No message received>";

      // Levels match case-sensitively; any other value, such as "info" or "Trace", is dropped
      // without logging.
      switch (level)
      {
        case "Debug":
          _logRemote.Debug(message);
          break;
        case "Info":
          _logRemote.Info(message);
          break;
        case "Warn":
          _logRemote.Warn(message);
          break;
        case "Error":
          _logRemote.Error(message);
          break;
      }
    }

    public void RequestNavigationToMediaWorkspace(string orderIdString)
    {
      var orderId = Guid.Empty;

      try
      {
        // Example: "not-a-guid" fails to parse and is logged as an invalid id; a valid Guid string
        // raises the event if a handler is attached.
        if (Guid.TryParse(orderIdString, out orderId) == true)
        {
          NavigationEvents.RequestNavigationToMediaWorkspaceHandler?.Invoke(this, orderId);
        }
        else
        {
          _logger.Error($"Error while handling RequestNavigationToMediaWorkspace for invalid order id {orderIdString}");
        }
      }
      catch (Exception e)
      {
        // Catches exceptions thrown by event handlers, so none propagate out of this method.
        _logger.Error($"Error while handling RequestNavigationToMediaWorkspace for order {orderId} -> {e}");
      }
    }

    public void RequestNavigationToDeviceSelection(string orderIdString)
    {
      var orderId = Guid.Empty;

      try
      {
        if (Guid.TryParse(orderIdString, out orderId) == true)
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
    }

    #region Properties

    /// <summary>
    /// Read-only, set in the constructor and visible to page script through the bound object.
    /// </summary>
    public string sidexisVersion { get; }

    #endregion Properties
  }
}
