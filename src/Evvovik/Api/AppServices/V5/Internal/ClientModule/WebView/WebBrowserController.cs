/*
 * Wraps a BrowserHostControl and ties its lifetime to an ExclusiveWorkflow. The constructor must
 * enter the workflow within 5000 ms, or it logs and throws before any host control exists. Callers
 * then navigate, register a load-error callback and embed View. Dispose tears down the host
 * control and then the workflow.
 */
using System;
using System.Windows;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V3.Internal.ClientModule.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.WebView
{
    internal class WebBrowserController : IDisposable
    {
        private readonly BrowserHostControl _browserHostControl;
        private readonly ExclusiveWorkflow _exlusiveWorkflow;

        public WebBrowserController(ILoggerService loggerService, IKeyboardCommandDispatcher keyboardCommandDispatcher, IFenterixEventAggregator eventAggregator)
        {
            var loggerServices = loggerService.GetLogger(GetType());

            // Prevent problems on multiple logins to Dicom worklist or two call of showCompareView() (just in case)
            _exlusiveWorkflow = new ExclusiveWorkflow(eventAggregator);
            
            // TryEnter takes a resource message and a 5000 ms timeout. If it returns false, the
            // exception stops construction, so _browserHostControl is never created.
            if (!_exlusiveWorkflow.TryEnter(Resources.ExclusiveExposureProcessRunning, 5000))
            {
                loggerServices.Info($"WebBrowserController _exlusiveWorkflow.TryEnter() timeout, {ExclusiveWorkflow.RunningWorkflowMessageText}");
                throw new Exception(ExclusiveWorkflow.RunningWorkflowMessageText);
            }

            // initialize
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

        /// <summary>
        /// Exposes the host control itself as the element to place in the visual tree.
        /// </summary>
        public FrameworkElement View
        {
            get { return _browserHostControl; }
        }

        public void Dispose()
        {
            // The browser is disposed first, so the workflow is released only after the browser is
            // torn down.
            _browserHostControl.Dispose();
            _exlusiveWorkflow.Dispose(); 
        }
    }
}
