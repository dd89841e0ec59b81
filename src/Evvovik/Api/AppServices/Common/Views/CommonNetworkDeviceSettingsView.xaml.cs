/*
 * Settings page that lists network devices and can switch to showing a web page. The constructor
 * subscribes to two static events and requests the available devices. Device lists arriving
 * through OnNetworkDeviceSettingsChanged are appended to the view model, and a settings URL
 * request replaces the whole page content with a browser view. Dispose removes both subscriptions;
 * until it is called, the static events hold a reference to this view.
 */
namespace Evvovik.Api.AppServices.Common.Views
{
  using System;
  using System.Linq;
  using System.Windows.Controls;
  using VelnoLin.Tools.Extensions;
  using VelnoLin.Tools.Extensions.Events.Contracts;
  using VelnoLin.Tools.Extensions.JsonConverters;
  using VelnoLin.Tools.Extensions.Logging.Contracts;
  using Evvovik.Api.AppServices.CommonClientModule;
  using Evvovik.Api.AppServices.CommonClientModule.Events;
  using Evvovik.Api.AppServices.CommonClientModule.Views;
  using Evvovik.Api.AppServices.CommonClientModule.WebView;
  using Evvovik.Api.AppServices.CommonTypes;
  using Evvovik.Api.AppServicesTools;
  using Evvovik.Api.AppServicesTools.Eventing;
  using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

  public partial class CommonNetworkDeviceSettingsView : UserControl, IDisposable
  {
    private ILogger _logger;
    private WebBrowserController _currentHtmlController;
    private CommonNetworkDeviceViewModel _viewModel;
    private readonly ILoggerService _loggerService;
    private readonly IKeyboardCommandDispatcher _keyboardCommandDispatcher;
    private readonly IFenterixEventAggregator _eventAggregator;

    public CommonNetworkDeviceSettingsView(
        ILoggerService loggerService,
        CommonNetworkDeviceViewModel viewModel,
        IKeyboardCommandDispatcher keyboardCommandDispatcher,
        IFenterixEventAggregator eventAggregator)
    {
      _loggerService = loggerService;
      _keyboardCommandDispatcher = keyboardCommandDispatcher;
      _eventAggregator = eventAggregator;
      _logger = loggerService.GetLogger(this.GetType());

      _viewModel = viewModel;

      InitializeComponent();
      DataContext = _viewModel;

      DeviceRelatedEvents.OnNetworkDeviceSettingsChanged += OnNetworkDeviceSettingsChanged;
      // The request is raised after subscribing, so a reply raised synchronously from it is still
      // received.
      DeviceRelatedEventRaiser.TriggerRequestAvailableNetworkDevicesEvent();
      EventDispatcher.RequestShowSettingsUrlEventHandler += ShowUrl;
    }

    private void OnNetworkDeviceSettingsChanged(
        object sender,
        System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.IEnumerable<NetworkDeviceSettings>> keyValuePair)
    {
      try
      {
        // The key carries the API version and the value the device settings; Count() enumerates
        // the sequence just for this log line.
        _logger.Debug($"**** Received {keyValuePair.Value.Count()} for API Version {keyValuePair.Key}");
        _logger.Debug($"{keyValuePair.Value.ToJsonString(true)}");
        // Entries are added to the existing Devices collection rather than replacing it; with a
        // null view model nothing is added.
        _viewModel?.Devices.AddRange(keyValuePair.Value);
      }
      catch (Exception e)
      {
        // Exceptions are logged and swallowed so they do not propagate back into the code raising
        // the static event.
        _logger.Warn("Error receiving OnNetworkDeviceSettingsChanged event", e);
      }
    }

    private void ShowUrl(object sender, Uri uri)
    {
      // Unsubscribes from both static events first, so once this view shows a browser it stops
      // taking device updates and further URL requests.
      Dispose();

      _currentHtmlController = new WebBrowserController(_loggerService, _keyboardCommandDispatcher, _eventAggregator);
      _currentHtmlController.NavigateTo(uri.ToString());
      // Replaces the entire UserControl content, including the device list, with the browser view.
      Content = _currentHtmlController.View;
    }

    public void Dispose()
    {
      // Can run more than once; removing a handler that is no longer attached does nothing.
      if (DeviceRelatedEvents.OnNetworkDeviceSettingsChanged != null)
      { 
        DeviceRelatedEvents.OnNetworkDeviceSettingsChanged -= OnNetworkDeviceSettingsChanged;
      }

      if (EventDispatcher.RequestShowSettingsUrlEventHandler != null)
      { 
        EventDispatcher.RequestShowSettingsUrlEventHandler -= ShowUrl;
      }
    }
  }
}
