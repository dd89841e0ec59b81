/*
 * Groups shell-level event types as nested classes. The two close events share
 * AppCloseEventPayload as their payload, and the window-mode change event carries a single bool.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Presentation.Shell.Contracts.Events
{
    public class ShellEvents
    {
        #region Nested Classes 

        public class AppCloseRequest : FenterixEvent<AppCloseEventPayload>
        {
        }

        public class AppClosingEvent : FenterixEvent<AppCloseEventPayload>
        {
        }

        public class Void
        {
        }

        public class WindowModeChangeEvent : FenterixEvent<bool>
        {
        }

        #endregion Nested Classes
    }
}
