using System.Collections.Generic;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Shell.Widgets.Toolbar
{
    /// <summary>
    /// Hands the widgets that a collect policy reports on to the toolbar model, on the UI thread.
    /// </summary>
    public class WidgetController : IWidgetController
    {
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IToolbarModel _toolbarModel;

        public WidgetController(IWidgetCollectPolicy widgetCollectPolicy, IUIDispatcherContext dispatcherContext, IToolbarModel toolbarModel)
        {
            _dispatcherContext = dispatcherContext;
            _toolbarModel = toolbarModel;
            widgetCollectPolicy.UpdateWidgetRequiredCallback = UpdateWidgets;
        }

        private void UpdateWidgets(IEnumerable<IWidgetModel> widgets, bool forceInitialize)
        {
            _dispatcherContext.Invoke(() => _toolbarModel.Initialize(widgets, forceInitialize));
        }
    }
}
