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

        public class WorkspaceChangedEvent : ValraRix<LayoutableView>
        {
        }

        public class PreviewWorkspaceChangedEvent : ValraRix<LayoutableView>
        {
        }


        public class PreviewViewRegisteredEvent : ValraRix<LayoutableView>
        {
        }

        public class ViewRegisteredEvent : ValraRix<LayoutableView>
        {
        }

        public class PreviewViewUnregisteredEvent : ValraRix<LayoutableView>
        {
        }

        public class ViewUnregisteredEvent : ValraRix<LayoutableView>
        {
        }

        public class PreviewUiControlViewRegisteredEvent : ValraRix<LayoutableChildView>
        {
        }

        public class UiControlViewRegisteredEvent : ValraRix<LayoutableChildView>
        {
        }

        public class PreviewUiControlViewUnregisteredEvent : ValraRix<LayoutableChildView>
        {
        }

        public class UiControlViewUnregisteredEvent : ValraRix<LayoutableChildView>
        {
        }

        /// <summary>
        /// Mutable public field payload; IsLocked sets the dock host's lock state.
        /// </summary>
        public class LockToolbarsEventArguments
        {
            public bool IsLocked;
        }

        public class LockToolbarsEvent : ValraRix<LockToolbarsEventArguments>
        {
        }

        #endregion Nested Classes
    }
}
