using System;
using System.Collections.Concurrent;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Runs queued actions one at a time, in order, on one dedicated below-normal-priority thread.
    /// </summary>
    public class QueueRunner : IQueueRunner
    {
        private readonly BlockingCollection<System.Action> _workItems;
        private bool _isRunning;
        private Thread _currentWorkerThread;

        public QueueRunner()
        {
            _workItems = new BlockingCollection<System.Action>();
        }

        public void Start(string name)
        {
            _isRunning = true;
            Thread thread;
            thread = new Thread(WorkerLoop) { Name = name };
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
            _currentWorkerThread = thread;
        }

        public void TriggerShutdown()
        {
            _isRunning = false;
        }

        /// <summary>
        /// Requires Start first, and a second call fails because the thread reference is cleared.
        /// </summary>
        public void WaitForShutdownCompletion()
        {
            // HACk sadly we have to force it here
            // this is also the reason why we can not use thread pool queues
            // we need to have full ownership of this specific thread
            _currentWorkerThread.Join(TimeSpan.FromMinutes(5));
            // After five minutes the worker is aborted; finally blocks still run.
            if (_currentWorkerThread.IsAlive)
            {
                _currentWorkerThread.Abort();
            }
            // note: forced kill of a thread that is in progress is impossible 
            // non-aggressive abort just seeds a thread exception (ops are continued, but after finaly calls)
            _currentWorkerThread = null;
        }

        private void WorkerLoop(object state)
        {
            // Shutdown is checked between items and at least once a second, so items still queued
            // are never run.
            while (_isRunning)
            {
                if (_workItems.TryTake(out var req, 1000))
                {
                    // Exceptions from an action are not caught here.
                    req();
                }
            }
        }

        public void AddWorkItem(System.Action action)
        {
            _workItems.Add(action);
        }
    }
}
