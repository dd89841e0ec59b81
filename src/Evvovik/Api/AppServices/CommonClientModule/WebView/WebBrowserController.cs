/*
 * Keeps a browser host control alive for as long as an exclusive workflow is held. The constructor
 * first tries to enter an ExclusiveWorkflow with a timeout of 5000. If that fails, it logs the
 * running-workflow message and throws, so no browser control is ever created. Otherwise it builds
 * the BrowserHostControl. NavigateTo, OnLoadError and View forward to that control, and Dispose
 * releases the control before the workflow.
 */
using Evvovik.Api.AppServices.V3.Internal.ClientModule.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Windows;

namespace Evvovik.Api.AppServices.CommonClientModule.WebView
{
    internal class WebBrowserController : IDisposable
    {
        private readonly BrowserHostControl _browserHostControl;
        private readonly ExclusiveWorkflow _exlusiveWorkflow;

        public WebBrowserController(ILoggerService loggerService, IKeyboardCommandDispatcher keyboardCommandDispatcher, IFenterixEventAggregator eventAggregator)
        {
            var log = loggerService.GetLogger(GetType());

            _exlusiveWorkflow = new ExclusiveWorkflow(eventAggregator);
            // The workflow is entered before the control is built, so a failed entry leaves no
            // browser to clean up and the caller gets an exception instead of an instance.
            if (!_exlusiveWorkflow.TryEnter(Resources.ExclusiveExposureProcessRunning, 5000))
            {
                log.Info($"WebBrowserController _exlusiveWorkflow.TryEnter() timeout, {ExclusiveWorkflow.RunningWorkflowMessageText}");
                throw new Exception(ExclusiveWorkflow.RunningWorkflowMessageText);
            }

            _browserHostControl = new BrowserHostControl(loggerService, keyboardCommandDispatcher);
        }

        public void NavigateTo(string url)
        {
            _browserHostControl.NavigateTo(url);
        }

        public void OnLoadError(Action callback)
        {
            _browserHostControl.OnLoadError(callback);
        }

        public FrameworkElement View => _browserHostControl;

        public void Dispose()
        {
            // The browser is disposed before the workflow is left, so the exclusive section covers
            // the control's whole life.
            _browserHostControl.Dispose();
            _exlusiveWorkflow.Dispose();
        }
    }
}
