/*
 * Runs a supplied action when disposed, and at most once per instance.
 */
using System;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Basic action delegate dispose pattern class
    /// </summary>
    public class DisposableHandle : IDisposable
    {
        private Action _dispose;

        public DisposableHandle(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            var dispose = _dispose;
            dispose?.Invoke();
            // Clearing the field makes a repeated Dispose call a no-op.
            _dispose = null;
            GC.SuppressFinalize(this);
        }
    }
}
