using System;
using System.Threading;
using System.Windows.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Tools.Extensions.Threading
{
    /// <summary>
    /// The UI dispatcher of the application (see <see cref="DispatcherProvider"/>): work from another thread is
    /// marshalled onto it, work on the UI thread runs directly.
    /// </summary>
    public class UIDispatcherContext : IUIDispatcherContext
    {
        private readonly Dispatcher _dispatcher = DispatcherProvider.GetDispatcher();

        public bool IsDispatchRequired => !_dispatcher.CheckAccess();

        public bool IsUIThread(Thread possibleUiThread)
        {
            return _dispatcher.Thread == possibleUiThread;
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public void Invoke(Action action)
        {
            if (IsDispatchRequired)
            {
                _dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Runs the dispatcher's queue down to background priority before returning.
        /// </summary>
        public void ForceApplicationEvents()
        {
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
    }
}
