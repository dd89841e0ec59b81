/*
 * Runs the optional action via InvokeIfNotNull, then blocks while an empty Background-priority
 * delegate lets pending higher-priority dispatcher work run first.
 */
using System.Windows;
using System.Windows.Threading;


namespace WELVEZA.Helper
{
    abstract class EventHelper
    {
        internal static void DoWithDoEvents(System.Action action = null)
        {
            action.InvokeIfNotNull();

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(delegate { }));
        }
    }
}
