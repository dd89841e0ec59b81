using System.Runtime.ExceptionServices;
using System.Threading;

namespace VelnoLin.Tools
{
    public abstract class StaThreadHelper
    {
        public static T StaInvoke<T>(System.Func<T> function)
        {
            // On an STA thread the function runs inline.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                return function();

            var result = default(T);
            ExceptionDispatchInfo error = null;
            var finishEvent = new AutoResetEvent(false);
            // Otherwise a new STA thread runs it and the caller blocks.
            var thread = new Thread(state =>
            {
                try { result = function(); }
                catch (System.Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                finally { finishEvent.Set(); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Set follows the write to result, so waiting makes result visible here.
            finishEvent.WaitOne();
            if (error != null) error.Throw();
            return result;
        }

        public static void StaInvoke(System.Action action)
        {
            StaInvoke(() =>
            {
                action();
                return new object();
            });
        }
    }
}
