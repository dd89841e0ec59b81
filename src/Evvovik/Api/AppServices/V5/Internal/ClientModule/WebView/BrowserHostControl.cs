/*
 * Hosts an embedded Chromium browser in a WPF control, limits what pages may do, and swallows
 * Back, Return and Ctrl+V unless the focused page element takes text. Loading and error state are
 * dependency properties, set on the UI thread from browser callbacks. NavigateTo holds a load back
 * until the browser is initialized. Close requests from a shared static event and Dispose both run
 * a cleanup function inside the page, with a configured timeout, before the browser is released. A
 * static helper class runs the scripts that test the focused element and that trigger cleanup.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using CefSharp.Wpf;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V5.Internal.ClientModule.Configuration;
using Evvovik.Api.AppServices.V5.Internal.ClientModule.Events;
using Evvovik.Api.AppServicesTools.Webview;
using Evvovik.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using static Evvovik.Api.AppServices.V5.Internal.ClientModule.Events.EventDispatcher;
using static Evvovik.Api.AppServices.V5.Internal.ClientModule.WebView.BrowserHostControlHelpers;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.WebView
{
    public partial class BrowserHostControl : IDisposable, ISupportShutdown
    {
        public static readonly DependencyProperty IsInErrorStateProperty = DependencyProperty.Register(nameof(IsInErrorState), typeof(bool), typeof(BrowserHostControl), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Starts true, so the control shows loading until the browser reports its first state.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register(nameof(IsLoading), typeof(bool), typeof(BrowserHostControl), new PropertyMetadata(true));

        private readonly ILogger _logger;

        private readonly KeyboardCommandBindingItem enterKeyBinding;
        private readonly KeyboardCommandBindingItem backKeyBinding;
        private readonly KeyboardCommandBindingItem copyPasteBinding;
        private readonly IKeyboardCommandDispatcher _keyboardCommandDispatcher;

        public BrowserHostControl(ILoggerService loggerService, IKeyboardCommandDispatcher keyboardCommandDispatcher)
        {
            _logger = loggerService.GetLogger(GetType());
            _keyboardCommandDispatcher = keyboardCommandDispatcher;
            //Register Return Key Binding Events
            enterKeyBinding = new KeyboardCommandBindingItem(typeof(BrowserHostControl), Key.Return, ModifierKeys.None, args => SuppressUnintendedNavigation(this, args), (isInModalContext, isInputFieldFocussed) => true, KeyboardEventPriority.Normal);

            //Register backspace key bindingItem
            backKeyBinding = new KeyboardCommandBindingItem(typeof(BrowserHostControl), Key.Back, ModifierKeys.None, args => SuppressUnintendedNavigation(this, args), (isInModalContext, isInputFieldFocussed) => true, KeyboardEventPriority.Normal);

            //Register CopyPaste key binding Item
            copyPasteBinding = new KeyboardCommandBindingItem(typeof(BrowserHostControl), Key.V, ModifierKeys.Control, PreventCopyPasteBubbleUp, (isInModalContext, isInputFieldFocussed) => true, KeyboardEventPriority.Normal);

            // All three bindings apply in every context, since their conditions always return
            // true; Return and Back go through SuppressUnintendedNavigation and Ctrl+V through
            // PreventCopyPasteBubbleUp, and Dispose deregisters all three.
            _keyboardCommandDispatcher.RegisterKeyboardCommand(copyPasteBinding);
            _keyboardCommandDispatcher.RegisterKeyboardCommand(backKeyBinding);
            _keyboardCommandDispatcher.RegisterKeyboardCommand(enterKeyBinding);

            // Subscribes to the shared static event, so a close request raised on it also
            // triggers this page's cleanup.
            EventDispatcher.RequestBrowserCloseEventHandler += OnRequestBrowserCloseEventHandler;

            InitializeComponent();

            // Pages get no local storage, databases, plugins, file-URL access or script-opened or
            // script-closed windows; script may reach the clipboard while DOM paste stays off, and
            // web security stays on.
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
                WebSecurity = CefState.Enabled
            };

            // Drops must be allowed for the PreviewDrop handler below to receive them at all.
            Browser.AllowDrop = true;
            Browser.PreviewDrop += BrowserEventHandler.PreventFileDropButAllowViewboxImageSwap;

            // Same handler the Return and Back bindings call, also hooked straight onto the
            // browser's preview key events.
            Browser.PreviewKeyDown += SuppressUnintendedNavigation;

            Browser.SetValue(ChromiumWebBrowser.CanGoBackProperty, false);
            Browser.SetValue(ChromiumWebBrowser.CanGoForwardProperty, false);

            // Makes this object reachable from page script; the cleanup script in
            // TriggerCleanupMethod logs through its logMessage.
            Browser.RegisterJsObject("sidexis4", new ClientContextExtensions(loggerService), true);

            Browser.LoadError += OnBrowserOnLoadError;

            Browser.LoadingStateChanged += OnBrowserOnLoadingStateChanged;
        }

        private void OnBrowserOnLoadingStateChanged(object s, LoadingStateChangedEventArgs e)
        {
            // Browser callbacks arrive off the UI thread; Invoke moves the dependency-property
            // writes onto the control's dispatcher.
            Dispatcher.Invoke(() => HandleLoadingStateChanged(e));
        }

        private void OnBrowserOnLoadError(object s, LoadErrorEventArgs e)
        {
            // Aborted loads and sub-frame errors are ignored, so only a failed main-frame load
            // shows the error state.
            if (e.ErrorCode == CefErrorCode.Aborted || !e.Frame.IsMain)
                return;

            Dispatcher.Invoke(HandleLoadError);
        }

        private void OnRequestBrowserCloseEventHandler(object sender, EventArgs eventArgs)
        {
            _logger.Info("RequestBrowserCloseEventHandler");
            // GetBrowser() is null until the browser exists; without a main frame only a warning
            // is logged.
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
            // Does nothing if the browser is not yet created.
            var frame = Browser.GetBrowser()?.MainFrame;
            if (frame == null)
                return;
            // Ctrl+V is marked handled when focus is not on a text element, and left unhandled
            // inside a text field.
            e.Handled = !frame.ActiveElementAcceptsTextInput();
        }

        private void SuppressUnintendedNavigation(object sender, KeyEventArgs e)
        {
            // Needed because PreviewKeyDown delivers every key, not just the two bound ones.
            if (!e.Key.In(Key.Back, Key.Return))
                return;

            var frame = Browser.GetBrowser()?.MainFrame;
            if (frame == null)
                return;
            // Backspace or Return on a non-text element is swallowed, while inside a text field it
            // reaches the page; the check runs script synchronously and throws if the script
            // fails.
            e.Handled = !frame.ActiveElementAcceptsTextInput();           
        }

        private void HandleLoadError()
        {
            IsInErrorState = true;
            IsLoading = false;
        }

        private void HandleLoadingStateChanged(LoadingStateChangedEventArgs e)
        {
            // Once an error is flagged, loading updates are ignored until NavigateTo clears the
            // flag, so IsLoading stays false behind the error view.
            if (IsInErrorState)
                return;

            IsLoading = e.IsLoading;
        }

        public void NavigateTo(string url)
        {
            Action navigate = () => Browser.Load(url);
            // Cleared first so that loading states of the next load are shown again.
            Dispatcher.Invoke(() => IsInErrorState = false);

            if (Browser.IsBrowserInitialized)
            {
                navigate();
                return;
            }

            // Before initialization the load waits for the initialization event; each such call
            // adds its own handler and none is removed, so every deferred URL is loaded in call
            // order.
            Browser.IsBrowserInitializedChanged += (s, e) => navigate();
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
            _logger.Debug("Disposing browser control - Dispose enter");
            // Runs this page's cleanup before the browser is disposed; the shared event is left to
            // close requests meant for every browser control.
            OnRequestBrowserCloseEventHandler(this, null);

            _logger.Info("Disposing browser control - Deregister keyboard events");
            _keyboardCommandDispatcher.DeRegisterKeyboardCommand(copyPasteBinding);
            _keyboardCommandDispatcher.DeRegisterKeyboardCommand(backKeyBinding);
            _keyboardCommandDispatcher.DeRegisterKeyboardCommand(enterKeyBinding);
            // Unsubscribed only after the cleanup call above; the browser is disposed last because
            // cleanup needs its main frame.
            RequestBrowserCloseEventHandler -= OnRequestBrowserCloseEventHandler;

            _logger.Info("Disposing browser control - Disposing browser");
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

        private void PerformShutdown()
        {
            // Both shutdown phases call Cef.Shutdown, which ends the browser engine for the whole
            // process.
            Cef.Shutdown();
        }
    }

    public static class BrowserHostControlHelpers
    {
        /// <summary>
        /// Set once in the static constructor from the logger singleton.
        /// </summary>
        private static readonly ILogger _log;

        static BrowserHostControlHelpers()
        {
            _log = LoggerService.GetInstance().GetLogger(typeof(BrowserHostControlHelpers));
        }

        public static bool ActiveElementAcceptsTextInput(this IFrame frame)
        {
            if (frame == null)
                throw new ArgumentException("An IFrame instance is required.", nameof(frame));

            #region Javascript legend
            /*
             * Javascript function that determines whether the JS active element is some type of input field that accepts text;
             * notice that there is no type checking among body elements with the 'contenteditable' attribute set (which should
             * also be checked for?)
             */
            #endregion
            var result = frame.EvaluateScriptAsync(@"(function ()
                    {
                        var isText = false;
                        var activeElement = document.activeElement;
                        if (activeElement) {
                            if (activeElement.tagName.toLowerCase() === 'textarea') {
                                isText = true;
                            } else {
                                if (activeElement.tagName.toLowerCase() === 'input') {
                                    if (activeElement.hasAttribute('type')) {
                                        var inputType = activeElement.getAttribute('type').toLowerCase();
                                        if (inputType === 'text' || inputType === 'email' || inputType === 'password' || inputType === 'tel' || inputType === 'number' || inputType === 'range' || inputType === 'search' || inputType === 'url') {
                                            isText = true;
                                        }
                                    }
                                }
                            }
                        }
                        return isText;
                    })();").Result;

            // Blocks on the evaluation via Result; a failed script throws with the browser's
            // message, otherwise the value is cast to bool. Only textarea and input elements whose
            // type attribute is one of the listed types count, so an input with no type attribute
            // counts as not taking text.
            if (!result.Success)
                throw new Exception(result.Message);

            return (bool)result.Result;
        }

        /// <summary>
        /// The outcome is only logged, never returned, and exceptions from the evaluation are
        /// caught and logged rather than passed on.
        /// </summary>
        public static async void TriggerCleanupMethod(this IFrame frame)
        {
            _log.Info($"Trying to trigger cleanup function...");

            if (frame == null)
            {
                throw new ArgumentException("An IFrame instance is required.", nameof(frame));
            }

            JavascriptResponse result = null;
            // Timeout in milliseconds, handed to the evaluation; an evaluation that takes longer
            // fails, and the catch below logs it.
            var timeout = BrowserExitNotificationConfiguration.GetTimeout();
            try
            {
                result = frame.EvaluateScriptAsync(@"(function ()
                    {                                        
                            window.sidexis4.logMessage('Info', 'MainHtml', 'Triggering cleanup function');
                            sidexis4CleanupFunction();
                    })();", TimeSpan.FromMilliseconds(timeout))?.Result;
            }
            catch (Exception e)
            {
                _log.Error($"Exception triggering cleanup function with timeout {timeout} msec: {e}");
            }

            // Covers a timeout or exception, where the result stays null, and a script error such
            // as a page that defines no cleanup function.
            if (result == null || !result.Success)
            {
                _log.Warn($"Error triggering cleanup function with timeout {timeout} msec: {result?.Message}");
            }
            else
            {
                _log.Info($"Succesfully triggered cleanup function with timeout {timeout} msec");
            }
        }
    }
}
