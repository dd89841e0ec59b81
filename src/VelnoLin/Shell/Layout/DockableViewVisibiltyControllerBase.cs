using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Shows a dockable view only beside the workspaces it belongs to: on each workspace change the
    /// derived controller decides, and the view is registered with the layout manager while it is
    /// visible and unregistered when it stops being so.
    /// </summary>
    public abstract class DockableViewVisibiltyControllerBase
    {
        private bool _isVisible;

        protected DockableViewVisibiltyControllerBase(IFenterixEventAggregator eventAggregator, ILayoutManager layoutManager)
        {
            EventAggregator = eventAggregator;
            LayoutManager = layoutManager;
            EventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(UpdateVisibility, FenterixThreadOption.UIThread);
        }

        protected IFenterixEventAggregator EventAggregator { get; }

        protected ILayoutManager LayoutManager { get; }

        /// <summary>
        /// The view whose visibility is controlled.
        /// </summary>
        protected abstract LayoutableView LayoutableView { get; }

        /// <summary>
        /// Whether the view is to be shown beside the given workspace.
        /// </summary>
        protected abstract bool IsVisible(LayoutableView layoutableView);

        /// <summary>
        /// Called after the view was shown or hidden.
        /// </summary>
        protected virtual void VisibilityChanged(bool isVisible)
        {
        }

        /// <summary>
        /// The empty workspace that stands in while workspaces are switched has no view and is
        /// ignored, so the view is not hidden in between.
        /// </summary>
        private void UpdateVisibility(LayoutableView workspace)
        {
            if (workspace?.View == null)
                return;

            var isVisible = IsVisible(workspace);
            if (isVisible)
                LayoutManager.TryRegisterView(LayoutableView);
            else if (_isVisible)
                LayoutManager.TryUnregisterView(LayoutableView);

            if (isVisible == _isVisible)
                return;

            _isVisible = isVisible;
            VisibilityChanged(isVisible);
        }
    }
}
