/*
 * Pairs a lightdesk workspace model with the widget view created for it, as one entry in
 * ViewCachingStrategy's cache.
 */
using Evvovik.Business.MediaDisplay.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public class ViewCacheElement
    {
        public ViewCacheElement(ILightDeskWorkspaceModel workspaceModel, IWidgetView view)
        {
            // Both values are set once here; the private setters keep an entry unchanged once it
            // is stored in the cache.
            WorkspaceModel = workspaceModel;
            View = view;
        }

        public ILightDeskWorkspaceModel WorkspaceModel { get; private set; }
        public IWidgetView View { get; private set; }
    }
}
