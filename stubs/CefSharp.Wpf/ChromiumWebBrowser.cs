// A plain stand-in for ChromiumWebBrowser of CefSharp.Wpf, written from its callers in this tree. There is no browser
// engine here: the control shows nothing, takes no keyboard focus, and Load(url) reports a load error at once, so the
// hosting page shows its error view. GetBrowser() gives a frame that runs no script. It lets the callers run.
namespace CefSharp.Wpf
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public class ChromiumWebBrowser : Control, IDisposable
    {
        public static readonly DependencyProperty CanGoBackProperty = DependencyProperty.Register(
            "CanGoBack", typeof(bool), typeof(ChromiumWebBrowser), new PropertyMetadata(false));

        public static readonly DependencyProperty CanGoForwardProperty = DependencyProperty.Register(
            "CanGoForward", typeof(bool), typeof(ChromiumWebBrowser), new PropertyMetadata(false));

        private readonly IBrowser _browser = new BrowserWithoutEngine();

        static ChromiumWebBrowser()
        {
            FocusableProperty.OverrideMetadata(typeof(ChromiumWebBrowser), new FrameworkPropertyMetadata(false));
        }

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        /// <summary>
        /// Never raised: without an engine there is nothing to wait for, the browser counts as initialized at once.
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public BrowserSettings BrowserSettings { get; set; }

        public bool IsBrowserInitialized => true;

        public IBrowser GetBrowser()
        {
            return _browser;
        }

        public void Load(string url)
        {
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
            LoadError?.Invoke(this, new LoadErrorEventArgs(_browser.MainFrame, CefErrorCode.Failed));
        }

        /// <summary>
        /// Without a script engine there is no page to hand the object to.
        /// </summary>
        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames)
        {
        }

        public void Dispose()
        {
        }

        private sealed class BrowserWithoutEngine : IBrowser
        {
            public IFrame MainFrame { get; } = new FrameWithoutEngine();
        }

        private sealed class FrameWithoutEngine : IFrame
        {
            public bool IsMain => true;

            public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null)
            {
                return Task.FromResult(new JavascriptResponse { Success = false, Message = "No browser engine in this build: the script was not run." });
            }
        }
    }
}
