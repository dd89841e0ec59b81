/*
 * Debounces change and creation events for a log configuration file and calls back once events
 * have been quiet for over 200 ms. Each event stamps the time, and one shared 50 ms timer checks
 * every observer. The static list keeps observers alive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;

namespace VelnoLin.Tools.Extensions.Modularity.ModuleLogging
{
    internal class LogConfigObserver
    {
        private static readonly Timer _sampleTimer;
        private static readonly List<LogConfigObserver> _instances;

        static LogConfigObserver()
        {
            // Started at once, and each observer adds its own Elapsed handler to it.
            _sampleTimer = new Timer(50) { Enabled = true };
            _instances = new List<LogConfigObserver>();
        }

        private readonly FileSystemWatcher _fsWatcher;
        private readonly Action _changeCallback;
        private DateTime? _lastTrigger;

        public static void Observe(string logConfigFileName, Action changeCallback)
        {
            _instances.Add(new LogConfigObserver(logConfigFileName, changeCallback));
        }

        private LogConfigObserver(string logConfigFileName, Action changeCallback)
        {
            _fsWatcher = new FileSystemWatcher(Path.GetDirectoryName(logConfigFileName), Path.GetFileName(logConfigFileName));
            _fsWatcher.Changed += _fsWatcher_Changed;
            _fsWatcher.Created += _fsWatcher_Changed;
            _fsWatcher.EnableRaisingEvents = true;
            _changeCallback = changeCallback;
            _sampleTimer.Elapsed += SampleTimerOnElapsed;
        }

        private void RunTimeout()
        {
            lock (this)
            {
                // Each new event pushes the deadline back, so a burst of writes yields one
                // callback.
                _lastTrigger = DateTime.Now;
            }
        }

        private void SampleTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            lock (this)
            {
                if (_lastTrigger != null)
                {
                    var diff = DateTime.Now - _lastTrigger.Value;
                    // Example: events at 0 and 100 ms leave the callback to the first tick past
                    // 300 ms, about 350 ms.
                    if (diff.TotalMilliseconds > 200)
                    {
                        _lastTrigger = null;
                        // Clearing under the lock stops later ticks from firing again, and the
                        // callback runs on the thread pool, outside the lock.
                        System.Threading.ThreadPool.QueueUserWorkItem(_ => _changeCallback());
                    }
                }
            }
        }

        private void _fsWatcher_Changed(object s, FileSystemEventArgs e)
        {
            RunTimeout();
        }
    }
}
