/*
 * Wraps UI-thread dispatch: callers check IsDispatchRequired or IsUIThread, then marshal an action
 * with BeginInvoke or Invoke.
 */
namespace VelnoLin.Tools.Extensions.Threading.Contracts
{
    using System;
    using System.Threading;

    public interface IUIDispatcherContext
    {
        bool IsDispatchRequired { get; }

        bool IsUIThread(Thread possibleUiThread);

        void BeginInvoke(Action action);

        void Invoke(Action action);

        void ForceApplicationEvents();
    }
}
