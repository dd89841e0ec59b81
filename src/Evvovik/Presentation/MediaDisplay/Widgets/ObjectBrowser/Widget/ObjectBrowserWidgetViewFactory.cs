/*
 * Creates views for the object browser widget. It accepts only ObjectBrowserWidget models and
 * hands the work to the shared ViewCachingStrategy, which may return an earlier view instead of a
 * new one.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public class ObjectBrowserWidgetViewFactory : IWidgetViewFactory
    {
        #region fields 
        private readonly ViewCachingStrategy _viewCachingStrategy; 

        #endregion
                
        #region constructors

        public ObjectBrowserWidgetViewFactory(ViewCachingStrategy viewCachingStrategy)
        {
            _viewCachingStrategy = viewCachingStrategy;
        }

        #endregion

        #region properties

        public System.Type WidgetCreationType
        {
            // The shell uses this type to route models to this factory; Create rejects any other
            // model type through the assertion.
            get { return typeof(Business.MediaDisplay.Widgets.ObjectBrowserWidget); }
        } 

        #endregion

        #region public functions 

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            var objectBrowserWidgetModel = widgetModel as Business.MediaDisplay.Widgets.ObjectBrowserWidget;
            Assertion.NotNull(objectBrowserWidgetModel, () => objectBrowserWidgetModel);
            // When a cached view exists for the current lightdesk, it is returned as is; the
            // widget passed here is used only when a new view has to be built.
            return _viewCachingStrategy.GetViewForCurrentContext(objectBrowserWidgetModel);
        } 

        #endregion
    }
}
