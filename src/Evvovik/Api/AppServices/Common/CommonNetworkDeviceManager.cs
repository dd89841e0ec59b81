/*
 * Builds a device settings page and registers it as a category in the "UiWorkspaceSelect_Exposure"
 * settings section. A single ContentControl hosts the page. Each time the settings framework
 * invokes the third delegate handed to Content, the previous CommonNetworkDeviceSettingsView is
 * disposed and a new one with a fresh view model is placed in that host.
 */
namespace Evvovik.Api.AppServices.Common
{
  using System;
  using System.Windows.Controls;
  using VelnoLin.Business.DeviceManagement.Contracts;
  using VelnoLin.Shell.Contracts.Settings;
  using VelnoLin.Shell.Settings;
  using VelnoLin.Tools.Extensions.Events.Contracts;
  using VelnoLin.Tools.Extensions.Logging.Contracts;
  using Evvovik.Api.AppServices.V3.Internal.ClientModule.Properties;
  using Evvovik.Api.AppServices.CommonClientModule.Views;
  using Evvovik.Api.AppServices.Common.Views;
  using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

  internal sealed class CommonNetworkDeviceManager : IDisposable
  {
    private const string SETTINGS_CATEGORY = "NetworkDeviceManagerCategory";
    private readonly ContentControl _viewPresenter;
    private readonly IDeviceManager _deviceManager;
    private readonly ILogger _logger;
    private readonly IKeyboardCommandDispatcher _keyboardCommandDispatcher;
    private readonly ILoggerService _loggerService;

    public CommonNetworkDeviceManager(
        ISettingsManager settingsManager,
        ILoggerService loggerService,
        IKeyboardCommandDispatcher keyboardCommandDispatcher,
        IFenterixEventAggregator eventAggregator)
    {
      _loggerService = loggerService;
      _keyboardCommandDispatcher = keyboardCommandDispatcher;
      _viewPresenter = new ContentControl();
      // Captured by the lambda below, so it holds the view created most recently across
      // invocations and lets the next invocation dispose it.
      CommonNetworkDeviceSettingsView currentContent = null;

      var content = new Content(
          () => _viewPresenter,
          settings => { },
          settings =>
          {
            // The host is cleared first, so the old view is detached before it is disposed.
            _viewPresenter.Content = null;
            currentContent?.Dispose();
            // Each new view subscribes to static device and URL events in its constructor.
            // Disposing the previous view first, which removes its subscriptions, keeps just one
            // view subscribed.
            currentContent = new CommonNetworkDeviceSettingsView(loggerService, new CommonNetworkDeviceViewModel(), _keyboardCommandDispatcher, eventAggregator);
            _viewPresenter.Content = currentContent;
          });

      var section = settingsManager.GetSection("UiWorkspaceSelect_Exposure");
      section.AddCategory(SETTINGS_CATEGORY, Resources.Label_Settings_Devices, 100, null, content, null, true);
    }

    public void Dispose()
    {
    }
  }
}
