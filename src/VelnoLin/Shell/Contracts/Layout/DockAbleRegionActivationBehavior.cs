/*
 * Region behavior that steers the dock host it is attached to in response to aggregator events. A
 * show event selects the dock model wrapping the view, a hide event hides the current view, and a
 * toolbar-lock event copies the lock flag to the host. HostControl must be set before events
 * arrive, as DockHostAdapter.AttachBehaviors does. Each handler does nothing when the host is not
 * an IDockHost.
 */
using System.Linq;
using System.Windows;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Regions.Behaviors;

namespace VelnoLin.Shell.Contracts.Layout
{
    public class DockAbleRegionActivationBehavior : RegionBehavior, IHostAwareRegionBehavior
    {
        #region Constructors (1) 

        public DockAbleRegionActivationBehavior(IFenterixEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }

        #endregion Constructors 

        #region Properties (2) 

        /// <summary>
        /// Set by the creator after construction; each handler reads it again on every event.
        /// </summary>
        public DependencyObject HostControl { get; set; }

        private IFenterixEventAggregator EventAggregator { get; set; }

        #endregion Properties 

        #region Methods (5) 

        // Private Methods (5) 

        protected override void OnAttach()
        {
            // Without an aggregator nothing is subscribed, so the behavior stays inert.
            if (EventAggregator == null)
            {
                return;
            }

            EventAggregator.GetEvent<ShowDockAbleViewEvent>().Subscribe(HandleShowDockAbleView, FenterixThreadOption.UIThread);
            EventAggregator.GetEvent<HideDockAbleViewEvent>().Subscribe(HandleHideDockAbleView, FenterixThreadOption.UIThread);
            EventAggregator.GetEvent<LayoutEvents.LockToolbarsEvent>().Subscribe(OnLockDock, FenterixThreadOption.UIThread);
        }

        private void OnLockDock(LayoutEvents.LockToolbarsEventArguments eventArgs)
        {
            IDockHost dockHost = HostControl as IDockHost;
            if (dockHost != null)
            {
                dockHost.IsLocked = eventArgs.IsLocked;
            }
        }

        private void HandleShowDockAbleView(IDockAbleViewCharacteristics view)
        {
            IDockHost dockHost = HostControl as IDockHost;
            if (dockHost == default(IDockHost))
            {
                return;
            }

            // If no dock model wraps the view, FirstOrDefault yields null and the current
            // selection is cleared.
            dockHost.CurrentItem = dockHost.Items.FirstOrDefault(item => item.View == view);
        }

        private void HandleHideDockAbleView(IDockAbleViewCharacteristics view)
        {
            IDockHost dockHost = HostControl as IDockHost;

            // Hiding acts only when the view is the one currently shown; a hide event for any
            // other view is ignored.
            if (dockHost == null || dockHost.CurrentItem == null || dockHost.CurrentItem.View != view)
            {
                return;
            }

            dockHost.HideDockAbleView();
        }

        #endregion Methods 
    }
}
