/*
 * WPF host around a CefSharp ChromiumWebBrowser that restricts browser features, exposes
 * ClientContextExtensions to page script as "sidexis4", and tracks loading and error state in two
 * dependency properties. Keyboard bindings and a PreviewKeyDown handler swallow Return, Backspace
 * and Ctrl+V unless the page's focused element accepts text, which BrowserHostControlHelpers
 * checks by running script. NavigateTo clears the error state and loads a URL once the browser is
 * initialized. Dispose runs the page's cleanup function before releasing key bindings, the static
 * close event and the browser, while both shutdown hooks shut CEF down process-wide.
 */
namespace Evvovik.Api.AppServices.CommonClientModule.WebView
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using CefSharp;
  using CefSharp.Wpf;
  using VelnoLin.Tools.Extensions;
  using VelnoLin.Tools.Extensions.Container.Contracts;
  using VelnoLin.Tools.Extensions.Logging.Contracts;
  using Evvovik.Api.AppServices.CommonClientModule.Configuration;
  using Evvovik.Api.AppServices.CommonClientModule.Events;
  using Evvovik.Business.KeyboardCommandManager.Contracts;
  using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

  public partial class BrowserHostControl : UserControl, IDisposable, ISupportShutdown
  {
    public static readonly DependencyProperty IsInErrorStateProperty = DependencyProperty.Register("IsInErrorState", typeof(bool), typeof(BrowserHostControl), new PropertyMetadata(false));
    /// <summary>
    /// Defaults to true, so the control counts as loading until the first LoadingStateChanged or
    /// load error says otherwise.
    /// </summary>
    public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(BrowserHostControl), new PropertyMetadata(true));

    private readonly ILogger _logger;
    private readonly KeyboardCommandBindingItem enterKeyBinding;
    private readonly KeyboardCommandBindingItem backKeyBinding;
    private readonly KeyboardCommandBindingItem copyPasteBinding;
    private readonly IKeyboardCommandDispatcher _keyboardCommandDispatcher;

    public BrowserHostControl(ILoggerService loggerService, IKeyboardCommandDispatcher keyboardCommandDispatcher)
    {
      _logger = loggerService.GetLogger(GetType());
      _keyboardCommandDispatcher = keyboardCommandDispatcher;

      // Return and Backspace go through SuppressUnintendedNavigation; the availability predicate
      // returns true in any modal or focus context.
      enterKeyBinding = new KeyboardCommandBindingItem(
          typeof(BrowserHostControl),
          Key.Return,
          ModifierKeys.None,
          args => SuppressUnintendedNavigation(this, args),
          (isInModalContext, isInputFieldFocussed) => true,
          KeyboardEventPriority.High);

      backKeyBinding = new KeyboardCommandBindingItem(
          typeof(BrowserHostControl),
          Key.Back,
          ModifierKeys.None,
          args => SuppressUnintendedNavigation(this, args),
          (isInModalContext, isInputFieldFocussed) => true,
          KeyboardEventPriority.High);

      // Ctrl+V is marked handled unless the focused page element accepts text, so a paste outside
      // text fields is not passed further.
      copyPasteBinding = new KeyboardCommandBindingItem(
          typeof(BrowserHostControl),
          Key.V,
          ModifierKeys.Control,
          PreventCopyPasteBubbleUp,
          (isInModalContext, isInputFieldFocussed) => true,
          KeyboardEventPriority.High);

      // These three bindings stay registered with the dispatcher until Dispose removes them.
      _keyboardCommandDispatcher.RegisterKeyboardCommand(copyPasteBinding);
      _keyboardCommandDispatcher.RegisterKeyboardCommand(backKeyBinding);
      _keyboardCommandDispatcher.RegisterKeyboardCommand(enterKeyBinding);

      // A static event shared by every browser control; Dispose removes this handler.
      EventDispatcher.RequestBrowserCloseEventHandler += OnRequestBrowserCloseEventHandler;

      InitializeComponent();

      // Page script gets clipboard access but no DOM paste, local storage, databases, plugins,
      // file access from file URLs, or opening and closing of windows; web security stays enabled.
      Browser.BrowserSettings = new BrowserSettings
      {
        CaretBrowsing = CefState.Disabled,
        Databases = CefState.Disabled,
        FileAccessFromFileUrls = CefState.Disabled,
        JavascriptAccessClipboard = CefState.Enabled,
        JavascriptCloseWindows = CefState.Disabled,
        JavascriptOpenWindows = CefState.Disabled,
        JavascriptDomPaste = CefState.Disabled,
        LocalStorage = CefState.Disabled,
        Plugins = CefState.Disabled,
        WebSecurity = CefState.Enabled,
      };

      Browser.AllowDrop = false;
      // PreviewKeyDown fires for every key, so the handler filters to Backspace and Return itself.
      Browser.PreviewKeyDown += SuppressUnintendedNavigation;

      Browser.SetValue(ChromiumWebBrowser.CanGoBackProperty, false);
      Browser.SetValue(ChromiumWebBrowser.CanGoForwardProperty, false);

      // Page script reaches ClientContextExtensions as the "sidexis4" object, for example
      // window.sidexis4.logMessage in the cleanup script.
      Browser.RegisterJsObject("sidexis4", new ClientContextExtensions(loggerService), true);
      Browser.LoadError += OnBrowserOnLoadError;
      Browser.LoadingStateChanged += OnBrowserOnLoadingStateChanged;
    }

    private void OnBrowserOnLoadingStateChanged(object s, LoadingStateChangedEventArgs e)
    {
      // CefSharp may raise this off the UI thread; Dispatcher.Invoke runs the update on the
      // control's own thread, where the dependency properties must be set.
      Dispatcher.Invoke(() => HandleLoadingStateChanged(e));
    }

    private void OnBrowserOnLoadError(object s, LoadErrorEventArgs e)
    {
      // Aborted loads and errors in sub-frames do not put the control into the error state; only
      // failures in the main frame do.
      if (e.ErrorCode == CefErrorCode.Aborted || !e.Frame.IsMain)
        return;

      Dispatcher.Invoke(HandleLoadError);
    }

    private void OnRequestBrowserCloseEventHandler(object sender, EventArgs eventArgs)
    {
      // Just to help debugging
      _logger.Info("RequestBrowserCloseEventHandler");

      // The null-conditional chain covers a missing browser or main frame, in which case only a
      // warning is logged.
      var frame = Browser.GetBrowser()?.MainFrame;

      if (frame != null)
      {
        _logger.Info("RequestBrowserCloseEventHandler -> TriggerOnUnloadEvent ");
        frame.TriggerCleanupMethod();
      }
      else
      {
        _logger.Warn("RequestBrowserCloseEventHandler -> TriggerOnUnloadEvent not possible. No browser or main frame found");
      }
    }

    private void PreventCopyPasteBubbleUp(KeyEventArgs e)
    {
      var mainFrame = Browser.GetBrowser()?.MainFrame;
      if (mainFrame == null)
      {
        return;
      }

      // ActiveElementAcceptsTextInput blocks until the page script returns and throws if
      // evaluation fails.
      e.Handled = !BrowserHostControlHelpers.ActiveElementAcceptsTextInput(mainFrame);
    }

    private void SuppressUnintendedNavigation(object sender, KeyEventArgs e)
    {
      // The same handler serves the key bindings and PreviewKeyDown; any key other than Backspace
      // or Return is left alone.
      if (!e.Key.In(Key.Back, Key.Return))
      {
        return;
      }

      var mainFrame = Browser.GetBrowser()?.MainFrame;
      if (mainFrame == null)
      {
        return;
      }

      // Example: Backspace with a text input focused leaves Handled false so the page receives it;
      // with a button focused it is marked handled.
      e.Handled = !BrowserHostControlHelpers.ActiveElementAcceptsTextInput(mainFrame);
    }

    private void HandleLoadError()
    {
      IsInErrorState = true;
      IsLoading = false;
    }

    private void HandleLoadingStateChanged(LoadingStateChangedEventArgs e)
    {
      // Once a load error is recorded, loading updates are ignored until NavigateTo clears the
      // flag, so a later IsLoading of true cannot override the error state.
      if (IsInErrorState)
      {
        return;
      }

      IsLoading = e.IsLoading;
    }

    public void NavigateTo(string url)
    {
      // Control or Cef might not be initialized yet. Wait before starting navigation
      Action navigate = () => { Browser.Load(url); };
      // Clears the error flag on the UI thread before loading, so HandleLoadingStateChanged
      // resumes tracking progress for the new URL.
      Dispatcher.Invoke(() => IsInErrorState = false);

      if (Browser.IsBrowserInitialized)
      {
        navigate();
      }
      else
      {
        // If the browser is not yet initialized, the load is deferred until
        // IsBrowserInitializedChanged fires.
        Browser.IsBrowserInitializedChanged += (s, e) => { navigate(); };
      }
    }

    public void OnLoadError(Action callback)
    {
      // Enables the error view's Back button and wires it to the callback; ErrorView's BackCommand
      // invokes OnGoBack.
      ErrorView.CanGoBack = true;
      ErrorView.OnGoBack = callback;
    }

    public bool IsInErrorState
    {
      get { return (bool)GetValue(IsInErrorStateProperty); }
      set { SetValue(IsInErrorStateProperty, value); }
    }

    public bool IsLoading
    {
      get { return (bool)GetValue(IsLoadingProperty); }
      set { SetValue(IsLoadingProperty, value); }
    }

    #region IDisposable

    /// <summary>
    /// The page cleanup runs first, while the browser still exists, because it evaluates script in
    /// the main frame; the browser is disposed last.
    /// </summary>
    public void Dispose()
    {
      _logger.Debug("Disposing browser control - Dispose enter");

      // Make sure the cleanup method of the web app is triggered
      OnRequestBrowserCloseEventHandler(this, null); // -> TriggerCleanupMethod

      _logger.Info("Disposing browser control - Deregister keyboard events");
      _keyboardCommandDispatcher.DeRegisterKeyboardCommand(copyPasteBinding);
      _keyboardCommandDispatcher.DeRegisterKeyboardCommand(backKeyBinding);
      _keyboardCommandDispatcher.DeRegisterKeyboardCommand(enterKeyBinding);

      // Deregister our eventhandler from the existing delegate so it stops triggering our cleanup function
      EventDispatcher.RequestBrowserCloseEventHandler -= OnRequestBrowserCloseEventHandler;

      _logger.Info("Disposing browser control - Disposing browser");
      Browser.Dispose();
    }

    /// <summary>
    /// Returns the type name followed by the assembly's full name.
    /// </summary>
    public string GetModuleSummary()
    {
      return $"{GetType().Name} {GetType().Assembly.FullName}";
    }

    #endregion IDisposable

    #region ISupportShutdown

    public void BeginStopNotificationAndEvents()
    {
      _logger.Info("Shutting down browser control - BeginStopNotificationAndEvents");
      PerformShutdown();
    }

    public void EndStopNotificationAndEvents()
    {
      _logger.Info("Shutting down browser control - EndStopNotificationAndEvents");
      PerformShutdown();
    }

    private void PerformShutdown()
    {
      // Cef.Shutdown ends CEF for the whole process, not just this control; both shutdown hooks
      // call it.
      Cef.Shutdown();
    }

    #endregion ISupportShutdown
  }
}
