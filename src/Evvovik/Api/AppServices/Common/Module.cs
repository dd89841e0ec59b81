/*
 * Client-role module that registers CommonNetworkDeviceManager as a singleton before
 * initialization. At start-up it may initialize CEF with a remote debugging port, then resolves
 * the manager so that its settings category gets registered.
 */
namespace Evvovik.Api.AppServices.Common
{
  using System.Windows;
  using VelnoLin.Tools.Extensions.Container.Contracts;
  using VelnoLin.Tools.Extensions.Modularity;
  using VelnoLin.Tools.Extensions.Modularity.Contracts;

  [FenterixModule(ModuleName = "Evvovik.Api.AppServices.Common.ClientModule", IncludeInRoles = "Client")]
  public class Module : FenterixModuleBase
  {
    /// <summary>
    /// Static, so every Module instance serializes the check-then-initialize of CEF.
    /// </summary>
    private static readonly object _cefLock = new object();

    public override void OnPreInitialization(IFenterixContainer container)
    {
      container.Fluent(containerConfiguration =>
      {
        containerConfiguration.RegisterType<CommonNetworkDeviceManager>().Singleton();
      });
    }

    public override void OnStartUp(IFenterixContainer container)
    {
      EnableCefRemoteDebugging(container);
      // Resolving the singleton runs its constructor, which adds the settings category; the
      // instance is not kept here.
      container.Resolve<CommonNetworkDeviceManager>();
    }

    private void EnableCefRemoteDebugging(IFenterixContainer container)
    {
      lock (_cefLock)
      {
        var logger = container.Resolve<VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService>().GetLogger(GetType());

        if (!CefSharp.Cef.IsInitialized)
        {
          var remoteDebuggingPort = CommonClientModule.Configuration.CefConfiguration.GetRemoteDebuggingPort();
          // A port of zero or less means this method never calls Cef.Initialize.
          if (remoteDebuggingPort > 0)
          {
            var settings = new CefSharp.CefSettings
            {
              RemoteDebuggingPort = remoteDebuggingPort,
            };

            CefSharp.Cef.Initialize(settings);

            logger.Info($"Enabling cef remote debugging interface on port {settings.RemoteDebuggingPort}");
          }
        }
        else
        {
          logger.Info("Cef remote debugging already initialized.");
        }
      }
    }
  }
}
