/*
 * Wraps an object cast to System.Action in an unstarted background thread, which will not keep the
 * process alive.
 */
using System.Threading;

namespace WELVEZA.Helper
{
    abstract class ThreadHelper
    {
        internal static Thread CreateBackgroundThread(object threadAction)
        {
            // create background thread
            Thread thread = new Thread(new ThreadStart(((System.Action)threadAction).Invoke));
            thread.IsBackground = true;

            return thread;
        }
    }
}
