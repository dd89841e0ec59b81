/*
 * Groups layout event types as nested classes, each deriving from FenterixEvent with a typed
 * payload. Workspace and view events carry a LayoutableView, UI control view events carry a
 * LayoutableChildView, and the toolbar lock event carries its own arguments class.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Layout events; the Preview variants are paired with events of the same name without the
    /// prefix.
    /// </summary>
    public class LayoutEvents
    {
        #region Nested Classes 

        /// <summary>
        /// Workspace change events pass the affected LayoutableView as their payload.
        /// </summary>
        public class WorkspaceChangedEvent : FenterixEvent<LayoutableView>
        {
        }

        public class PreviewWorkspaceChangedEvent : FenterixEvent<LayoutableView>
        {
        }


        public class PreviewViewRegisteredEvent : FenterixEvent<LayoutableView>
        {
        }

        public class ViewRegisteredEvent : FenterixEvent<LayoutableView>
        {
        }

        public class PreviewViewUnregisteredEvent : FenterixEvent<LayoutableView>
        {
        }

        public class ViewUnregisteredEvent : FenterixEvent<LayoutableView>
        {
        }

        /// <summary>
        /// Control view events take LayoutableChildView rather than LayoutableView, so their
        /// handlers do not share a signature with the view events above.
        /// </summary>
        public class PreviewUiControlViewRegisteredEvent : FenterixEvent<LayoutableChildView>
        {
        }

        public class UiControlViewRegisteredEvent : FenterixEvent<LayoutableChildView>
        {
        }

        public class PreviewUiControlViewUnregisteredEvent : FenterixEvent<LayoutableChildView>
        {
        }

        public class UiControlViewUnregisteredEvent : FenterixEvent<LayoutableChildView>
        {
        }

        /// <summary>
        /// Mutable public field payload; IsLocked sets the dock host's lock state.
        /// </summary>
        public class LockToolbarsEventArguments
        {
            /// <summary>
            /// A public field, not a property; it stays false unless set before the event is
            /// published.
            /// </summary>
            public bool IsLocked;
        }

        /// <summary>
        /// Carries the mutable LockToolbarsEventArguments class instead of a bare bool payload.
        /// </summary>
        public class LockToolbarsEvent : FenterixEvent<LockToolbarsEventArguments>
        {
        }

        #endregion Nested Classes
    }
}
