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

            var res = default(T);
            ExceptionDispatchInfo error = null;
            var finishEvent = new AutoResetEvent(false);
            // Otherwise a new STA thread runs it and the caller blocks.
            var thre = new Thread(state =>
            {
                try { res = function(); }
                catch (System.Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                finally { finishEvent.Set(); }
            });
            thre.SetApartmentState(ApartmentState.STA);
            thre.Start();
            // Set follows the write to res, so waiting makes res visible here.
            finishEvent.WaitOne();
            if (error != null) error.Throw();
            return res;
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
