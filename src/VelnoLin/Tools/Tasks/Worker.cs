using VelnoLin.Tools.Exceptions;
using System;
using System.Threading;

namespace VelnoLin.Tools.Tasks
{
    /// <summary>
    /// Runs pushed actions one at a time on its own background thread, which ends the process with
    /// it rather than keeping it alive.
    /// </summary>
    internal class Worker : IDisposable
    {
        private readonly Thread _thread;
        private readonly AutoResetEvent _evt;
        private Action _currentAction;
        private bool _isDisposed;
        private DateTime _lastExecutionTimeStamp;

        /// <summary>
        /// Instantiate worker thread given a <see cref="ThreadPriority"/>.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="threadPriority"></param>
        public Worker(string name, ThreadPriority threadPriority)
        {
            _evt = new AutoResetEvent(initialState: false);

            _lastExecutionTimeStamp = DateTime.Now;

            // The thread starts here, so every field it reads must already be set above.
            _thread = CreateWorkerThread(name, threadPriority, TaskThreadProc);
            _thread.Start();
        }

        public static Thread CreateWorkerThread(string name, ThreadPriority threadPriority, Action threadProc)
        {
            var thread = new Thread(() => threadProc()) { IsBackground = true };
            thread.Priority = threadPriority;
            thread.Name = name;
            thread.SetApartmentState(ApartmentState.MTA);

            return thread;
        }

        /// <summary>
        /// Returns whether the thread is still carrying out tasks.
        /// </summary>
        public bool IsOccupied => _currentAction != null;

        /// <summary>
        /// Returns whether the thread has exceeded the alotted idle time and is considered expired.
        /// </summary>
        public bool IsExpired
        {
            // If not occupied, this thread's idle time can be checked to see if it exceeds an allotted time.
            get
            {
                if (IsOccupied)
                    return false;

                var elapsedIdleTimeSinceLastTaskComplete = DateTime.Now - _lastExecutionTimeStamp;
                // A worker becomes expired only after more than ten seconds idle; a busy worker
                // never does.
                return elapsedIdleTimeSinceLastTaskComplete > TimeSpan.FromSeconds(10);
            }
        }

        /// <summary>
        /// Push action to thread for immediate execution.
        /// </summary>
        /// <param name="del"></param>
        public void Push(Action del)
        {
            lock (this)
            {
                // Only one job at a time; a second Push before the first completes throws instead
                // of waiting.
                if (IsOccupied)
                    throw new FenterixInvalidOperationException("Worker is already occupied.");

                _currentAction = del;
                _evt.Set();
            }
        }

        private void TaskThreadProc()
        {
            while (!_isDisposed)
            {
                // AutoResetEvent lets one Set wake one wait, so each Push releases exactly one run
                // of the loop.
                _evt.WaitOne();

                if (_isDisposed)
                    return;

                // Runs outside any lock, so Push during execution sees IsOccupied and throws
                // rather than queueing.
                _currentAction();

                // Clearing the action and stamping the time together restarts the idle clock only
                // once the job has finished.
                lock (_currentAction)
                {
                    _currentAction = null;
                    _lastExecutionTimeStamp = DateTime.Now;
                }
            }
        }

        public void Dispose()
        {
            // Set the flag before signalling so the woken loop sees it and returns without running
            // an action.
            _isDisposed = true;
            _evt.Set(); // This will trigger the thread's while loop detect _isDisposed and exit.
        }
    }
}
