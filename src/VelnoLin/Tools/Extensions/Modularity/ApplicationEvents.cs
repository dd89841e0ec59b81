/*
 * Declares two event types, each carrying a string payload, for task switches and application
 * exit.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Modularity
{
    public class ApplicationEvents
    {
        public class TaskSwitchEvent : FenterixEvent<string> { }
        public class ApplicationExit : FenterixEvent<string> { }
    }
}
