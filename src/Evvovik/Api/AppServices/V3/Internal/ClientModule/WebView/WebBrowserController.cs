/*
 * Owns one BrowserHostControl for its whole lifetime. It creates the control with the given logger
 * service and forwards navigation and load-error callbacks to it. It exposes the control as View
 * for placing in the visual tree and disposes it along with itself.
 */
namespace Evvovik.Api.AppServices.V3.Internal.ClientModule.WebView
{
    using System;
    using System.Windows;
    using VelnoLin.Tools.Extensions.Logging.Contracts;

    internal class WebBrowserController : IDisposable
    {
        private readonly BrowserHostControl _browserHostControl;

        public WebBrowserController(ILoggerService loggerService)
        {
            _browserHostControl = new BrowserHostControl(loggerService);
        }

        public void NavigateTo(string url)
        {
            _browserHostControl.NavigateTo(url);
        }

        public void OnLoadError(Action callback)
        {
            _browserHostControl.OnLoadError(callback);
        }

        /// <summary>
        /// Every read returns the same control, so it can sit in only one visual parent at a time.
        /// </summary>
        public FrameworkElement View => _browserHostControl;

        public void Dispose()
        {
            _browserHostControl.Dispose();
        }
    }
}
