using System;
using System.Diagnostics;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Measures how long a block takes: the time from Measure to Dispose is written to the trace with the given name.
    /// </summary>
    public static class Performance
    {
        public static IDisposable Measure(string name) => new Measurement(name);

        private sealed class Measurement : IDisposable
        {
            private readonly string _name;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            internal Measurement(string name)
            {
                _name = name;
            }

            public void Dispose()
            {
                if (!_stopwatch.IsRunning)
                {
                    return;
                }

                _stopwatch.Stop();
                Trace.WriteLine($"{_name}: {_stopwatch.ElapsedMilliseconds} ms", "Performance");
            }
        }
    }
}
