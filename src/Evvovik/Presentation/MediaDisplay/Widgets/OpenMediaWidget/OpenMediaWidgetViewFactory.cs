/*
 * Builds the "open media" widget view by chaining injected factories: widget to adapter, adapter
 * to OpenMediaModel, model to OpenMediaViewModel, then a widget view model and finally the view.
 * The chain is captured in one delegate in the constructor, and Create runs it again on every
 * call, so each view gets its own fresh set of objects and nothing is cached.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.MediaDisplay.Widgets;

namespace Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget
{
    public class OpenMediaWidgetViewFactory : IWidgetViewFactory
    {
        #region fields 

        private readonly Func<Business.MediaDisplay.Widgets.OpenMediaWidget, OpenMediaWidgetView> _viewFactory;

        #endregion

        #region constructors

        public OpenMediaWidgetViewFactory(Func<OpenMediaWidgetViewModel, OpenMediaWidgetView> viewFactory, Func<IOpenMediaModelAdapter, OpenMediaModel> openMediaModelFactory, Func<IOpenMediaModel, OpenMediaViewModel> openMediaViewModelFactory, Func<Business.MediaDisplay.Widgets.OpenMediaWidget, OpenMediaModelToWidgetAdapter> adapterFactory)
        {
            // The order matters because each step takes the previous step's result: the adapter
            // wraps the widget, the model is built over the adapter, and the view model over the
            // model.
            _viewFactory = widget =>
            {
                var adapter = adapterFactory(widget);
                var openMediaModel = openMediaModelFactory(adapter);
                var openMediaViewModel = openMediaViewModelFactory(openMediaModel);

                var viewModel = new OpenMediaWidgetViewModel(widget, openMediaViewModel);
                return viewFactory(viewModel);
            };
        }
        #endregion

        #region properties
        
        public Type WidgetCreationType
        {
            get { return typeof(Business.MediaDisplay.Widgets.OpenMediaWidget); }
        } 

        #endregion

        #region public functions 

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            var widget = widgetModel as Business.MediaDisplay.Widgets.OpenMediaWidget;
            // Models of any other type fail the assertion before the factory chain runs.
            Assertion.NotNull(widget, () => widget);
            return _viewFactory(widget);
        } 

        #endregion
    }
}
