using System.Windows;
using System.Windows.Threading;

namespace VelnoLin.Tools.Extensions.Threading
{
    /// <summary>
    /// Provides access to the current dispatcher.
    /// </summary>
    public abstract class DispatcherProvider
    {
        /// <summary>
        /// Gets the current <see cref="Dispatcher"/>.
        /// </summary>
        /// <returns>The current dispatcher.</returns>
        public static Dispatcher GetDispatcher()
        {
            // Application.Current is null outside a WPF application, for example in tests or
            // console hosts.
            if (Application.Current != null)
                return Application.Current.Dispatcher;

            // Creates a dispatcher for the calling thread if it has none.
            return Dispatcher.CurrentDispatcher;
        }
    }
}
