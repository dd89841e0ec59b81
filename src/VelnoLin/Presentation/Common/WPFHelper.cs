/*
 * Forces queued dispatcher work to run by synchronously invoking an empty delegate at
 * ApplicationIdle priority, but only when reflection shows dispatcher processing is enabled.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace VelnoLin.Presentation.Common
{
    public class WPFHelper
    {
        public static void FlushPendingBindingOperations()
        {
            if (CanFlushBindingOperations())
            {
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(delegate { }));
            }
        }

        private static bool CanFlushBindingOperations()
        {
            // Reads a private Dispatcher field by reflection; if the field is absent, nothing is
            // flushed.
            var prop = typeof(Dispatcher).GetField("_disableProcessingCount", BindingFlags.NonPublic | BindingFlags.Instance);
            if (prop == null)
                return false;

            // A nonzero count means processing is disabled, when a synchronous Invoke would throw.
            int disableProcessingCounter = (int)prop.GetValue(Dispatcher.CurrentDispatcher);
            return (disableProcessingCounter == 0);
        }
    }
}
