/*
 * Hosts a CefSharp ChromiumWebBrowser in a WPF control and tracks load progress in two dependency
 * properties, IsLoading and IsInErrorState. Browser events are marshalled onto the dispatcher
 * before either property changes. NavigateTo clears the error state and loads the URL, either at
 * once or after the browser has initialized. Dispose releases only this browser, while both
 * shutdown callbacks shut down CEF for the whole process.
 */
namespace Evvovik.Api.AppServices.V3.Internal.ClientModule.WebView
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CefSharp;
    using CefSharp.Wpf;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Keyboard;
    using Evvovik.Api.AppServices.CommonClientModule.WebView;

    /// <summary>
    /// Interaction logic for BrowserHostControl.xaml
    /// </summary>
    public partial class BrowserHostControl : UserControl, IDisposable, IKeyboardNavigationOverrideBehavior, ISupportShutdown
    {
        public static readonly DependencyProperty IsInErrorStateProperty =
            DependencyProperty.Register(nameof(IsInErrorState), typeof(bool), typeof(BrowserHostControl), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so the control counts as loading before the first LoadingStateChanged
        /// event.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register(nameof(IsLoading), typeof(bool), typeof(BrowserHostControl), new PropertyMetadata(true));

        private readonly ILogger _logger;

        public BrowserHostControl(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());

            InitializeComponent();

            // Page scripts may open and close windows and paste, but may not access the clipboard.
            // File URLs may not read other files.
            Browser.BrowserSettings = new BrowserSettings
                                      {
                                          CaretBrowsing = CefState.Enabled,
                                          Databases = CefState.Enabled,
                                          FileAccessFromFileUrls = CefState.Disabled,
                                          JavascriptAccessClipboard = CefState.Disabled,
                                          JavascriptCloseWindows = CefState.Enabled,
                                          JavascriptOpenWindows = CefState.Enabled,
                                          JavascriptDomPaste = CefState.Enabled,
                                          LocalStorage = CefState.Enabled,
                                          Plugins = CefState.Enabled,
                                          WebSecurity = CefState.Enabled
                                      };

            // Key filtering is attached here and detached again in Dispose.
            Browser.PreviewKeyDown += SuppressUnintendedNavigation;
            Browser.SetValue(ChromiumWebBrowser.CanGoBackProperty, false);
            Browser.SetValue(ChromiumWebBrowser.CanGoForwardProperty, false);
            // Exposes a ClientContextExtensions instance to page scripts under the name
            // "sidexis4".
            Browser.RegisterJsObject("sidexis4", new ClientContextExtensions(loggerService), true);
            Browser.LoadError += (s, e) =>
            {
                // Aborted loads and failures in sub-frames are ignored, so only a main-frame
                // failure enters the error state.
                if (e.ErrorCode == CefErrorCode.Aborted || !e.Frame.IsMain) { return; }
                // Dependency properties may only be set on the control's dispatcher thread, and
                // CefSharp raises these events on its own threads.
                Dispatcher.Invoke(HandleLoadError);
            };
            Browser.LoadingStateChanged += (s, e) => Dispatcher.Invoke(() => HandleLoadingStateChanged(e));
        }

        private void SuppressUnintendedNavigation(object sender, KeyEventArgs e)
        {
            // Back and Return are marked handled, so the browser never receives them, unless the
            // page's focused element accepts text input.
            if (!e.Key.In(Key.Back, Key.Return)) { return; }

            var mainFrame = Browser.GetBrowser()?.MainFrame;
            // Before the underlying browser exists, every key passes through unchanged.
            if (mainFrame == null) { return; }
            e.Handled = !mainFrame.ActiveElementAcceptsTextInput();
        }

        private void HandleLoadError()
        {
            // Clearing IsLoading as well lets the error view show instead of the loading state.
            IsInErrorState = true;
            IsLoading = false;
        }

        private void HandleLoadingStateChanged(LoadingStateChangedEventArgs e)
        {
            // Once a load has failed, later loading-state changes are ignored. Without this, the
            // loading overlay would hide the error view. NavigateTo resets IsInErrorState.
            if (IsInErrorState) { return; }

            IsLoading = e.IsLoading;
        }

        public void NavigateTo(string url)
        {
            Action navigate = () => Browser.Load(url);
            // This runs synchronously, so the reset is done before loading starts and
            // HandleLoadingStateChanged updates IsLoading again.
            Dispatcher.Invoke(() => IsInErrorState = false);

            if (Browser.IsBrowserInitialized)
            {
                navigate.Invoke();
            }
            else
            {
                // The handler is never removed, so it loads the URL again on any later change of
                // IsBrowserInitialized.
                Browser.IsBrowserInitializedChanged += (s, e) => navigate.Invoke();
            }
        }

        public void OnLoadError(Action callback)
        {
            // Enables the error view's back action and routes it to the caller's callback.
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

        public void Dispose()
        {
            _logger.Info("Disposing browser control - Dispose");

            Browser.PreviewKeyDown -= SuppressUnintendedNavigation;
            Browser.Dispose();
        }

        public string GetModuleSummary()
        {
            return $"{GetType().Name} {GetType().Assembly.FullName}";
        }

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

        /// <summary>
        /// Cef.Shutdown ends CEF for the whole process. It is reached from both Begin and End, so
        /// it runs twice in one shutdown.
        /// </summary>
        private void PerformShutdown()
        {
            Cef.Shutdown();
        }
    }
}
