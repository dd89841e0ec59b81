/*
 * Holds one widget refresh event type whose payload is an untyped object.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Shell.Widgets.Contracts.Events
{
    public class CollectWidgetEvents
    {
        public class RefreshCollectWidgets : FenterixEvent<object>
        {
        }
    }
}
