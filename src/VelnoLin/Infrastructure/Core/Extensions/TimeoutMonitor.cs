using System;
using System.Diagnostics;

namespace VelnoLin.Infrastructure.Core.Extensions
{
    /// <summary>
    /// Measures a block from construction to Dispose and writes a trace warning when it took longer than the
    /// given number of milliseconds. It does not stop the block.
    /// </summary>
    public sealed class TimeoutMonitor : IDisposable
    {
        private readonly string _description;
        private readonly int _timeoutMilliseconds;
        private readonly Stopwatch _stopwatch;

        public TimeoutMonitor(string description, int timeoutMilliseconds)
        {
            _description = description;
            _timeoutMilliseconds = timeoutMilliseconds;
            _stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            if (!_stopwatch.IsRunning)
            {
                return;
            }

            _stopwatch.Stop();
            if (_stopwatch.ElapsedMilliseconds > _timeoutMilliseconds)
            {
                Trace.TraceWarning($"{_description} took {_stopwatch.ElapsedMilliseconds} ms, more than {_timeoutMilliseconds} ms.");
            }
        }
    }
}
