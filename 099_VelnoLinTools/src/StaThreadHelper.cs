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
            var finishEvent = new AutoResetEvent(false);
            // Otherwise a new STA thread runs it and the caller blocks.
            var thre = new Thread(state =>
            {
                res = function();
                finishEvent.Set();
            });
            thre.SetApartmentState(ApartmentState.STA);
            thre.Start();
            // Set follows the write to res, so waiting makes res visible here.
            finishEvent.WaitOne();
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
