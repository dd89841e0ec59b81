/*
 * Stands in for DSHub registration by logging each endpoint it is asked to register or deregister,
 * without contacting anything remote. Both operations return true for a null or empty collection,
 * and false once any endpoint has been logged. A null logger service leaves the logger null, so
 * every log call is skipped.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoLin.Tools.ServiceDiscovery
{
  public class MockedDSHubServiceRegistration : IDSHubServiceRegistration
  {
    private readonly ILogger _logger;

    public MockedDSHubServiceRegistration(ILoggerService loggerService)
    {
      // GetType() is the runtime type, so a subclass logs under its own type rather than this one.
      _logger = loggerService?.GetLogger(GetType());
      _logger?.Info($"Initialized {GetType().Name}...");
    }

    /// <summary>
    /// Logs the registration attempts of the given services
    /// </summary>
    public Task<bool> RegisterEndpointsAtDSHubAsync(ICollection<EndpointInfo> servicesToRegister, Guid instanceId, string instanceName)
    {
      // The loop runs on a thread-pool thread, and the task completes with its result.
      return Task.Run(() =>
      {
        if (servicesToRegister == null || !servicesToRegister.Any())
        {
          return true;
        }

        foreach (var webService in servicesToRegister)
        {
          try
          {
            _logger?.Info($"Attempting to register {webService.ServiceName} with URL {webService.Url}...");
          }
          catch (Exception ex)
          {
            // A failure while logging one entry is reported, and the loop continues with the next
            // endpoint.
            _logger?.Error(ex);
          }

        }
        // For example, two endpoints produce two log lines, and then the task returns false.
        return false;
      });
    }

    /// <summary>
    /// DeregisterEndpointsFromDSHub
    /// </summary>
    public bool DeregisterEndpointsFromDSHub(ICollection<EndpointInfo> servicesToRegister)
    {
      if (servicesToRegister == null || !servicesToRegister.Any())
      {
        return true;
      }
      foreach (var webService in servicesToRegister)
      {
        try
        {
          _logger?.Info($"Attempting to deregister {webService.ServiceName} with URL {webService.Url}...");
        }
        catch (Exception ex)
        {
          // Unlike registration, this path writes the exception to the console, not the logger.
          Console.WriteLine(ex);
        }
      }
      return false;
    }

    /// <summary>
    /// Raise event for DSHub connected event
    /// </summary>
    /// <param name="isConnected">Connected if true</param>
    protected void RaiseDSHubConnectionModeChanged(bool isConnected)
    {
      // Raising is skipped when no handler is subscribed.
      DSHubConnectionModeChanged?.Invoke(this, new DSHubConnectionModeChangedEventArgs(isConnected));
    }

    /// <summary>
    /// Event for DSHub connected event
    /// </summary>
    public event EventHandler<DSHubConnectionModeChangedEventArgs> DSHubConnectionModeChanged;
  }
}
