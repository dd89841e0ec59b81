/*
 * Runs every queued task on one dedicated worker thread, in the order tasks were queued. QueueTask
 * adds a task to a concurrent queue and signals an auto-reset event. The worker waits on that
 * event and then empties the whole queue, marking itself busy while it does so. Dispose sets a
 * stop flag and signals the worker. The worker then exits once the queue is empty, so tasks queued
 * before disposal still run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Tasks
{
    public sealed class SingleThreadedFifoTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly DisposableHandle _disposableHandle;
        /// <summary>
        /// One Set can cover several enqueued tasks, because each time the worker wakes it drains
        /// the queue completely.
        /// </summary>
        private readonly AutoResetEvent _signalThread;
        private readonly ConcurrentQueue<Task> _tasks;
        private readonly Thread _workerThread;
        private bool _stopThread;
        private bool _isBusy;

        public SingleThreadedFifoTaskScheduler(string workerThreadName = null)
        {
            _signalThread = new AutoResetEvent(false);
            _tasks = new ConcurrentQueue<Task>();
            _workerThread = new Thread(ThreadBodyEntrypoint)
            {
                Name = string.IsNullOrEmpty(workerThreadName) ? nameof(SingleThreadedFifoTaskScheduler) + "-WorkingThread" : workerThreadName
            };

            _disposableHandle = new DisposableHandle(StopWorkerThread);

            _workerThread.Start();
        }

        public override int MaximumConcurrencyLevel => 1;

        /// <summary>
        /// True only while the worker is draining a batch, so it can be false while tasks are still
        /// queued.
        /// </summary>
        public bool IsBusy => _isBusy;

        public void Dispose() => _disposableHandle.Dispose();

        /// <summary>
        /// Returns true if all tasks have been executed, otherwise false.
        /// </summary>
        public bool IsIdle => _tasks.IsEmpty && !_isBusy;

        protected override void QueueTask(Task task)
        {
            // Once Dispose has run, new tasks are rejected instead of being left in a queue that
            // nothing may drain.
            if (_stopThread)
                throw new InvalidOperationException("Scheduler can't handle new tasks, because it has been stopped.");

            _tasks.Enqueue(task);

            _signalThread.Set();
        }

        /// <summary>
        /// Static, and given only a weak reference plus the fields by ref, so the running thread
        /// does not keep the scheduler reachable.
        /// </summary>
        private static void ThreadBody(WeakReference<SingleThreadedFifoTaskScheduler> schedulerWeakRef, ConcurrentQueue<Task> tasks, ref bool stopThreadSignal, ref bool isBusy, object startProcessSignal)
        {
            while (true)
            {
                // Stops only when both the stop flag is set and the queue is empty.
                if (stopThreadSignal && tasks.IsEmpty)
                    return;

                ((WaitHandle)startProcessSignal).WaitOne();
                try
                {
                    isBusy = true;
                    while (tasks.TryDequeue(out var task))
                    {
                        // If the scheduler has been collected, dequeued tasks are dropped without
                        // running.
                        if (schedulerWeakRef.TryGetTarget(out var self))
                            self.TryExecuteTask(task);
                    }
                }
                finally
                {
                    isBusy = false;
                }
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Inlining is allowed only on the worker thread, which keeps all execution on one
            // thread. Callers on other threads get false, and the task stays queued.
            if (Thread.CurrentThread.ManagedThreadId != _workerThread.ManagedThreadId)
                return false;
            return TryExecuteTask(task);
        }

        private void StopWorkerThread()
        {
            _stopThread = true;
            _signalThread.Set();
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            var lockTaken = false;
            try
            {
                // TryEnter does not wait. If another holder has the monitor on the queue, the
                // method throws NotSupportedException rather than block.
                Monitor.TryEnter(_tasks, ref lockTaken);
                if (lockTaken)
                    return _tasks.ToArray();
                else
                    throw new NotSupportedException("Tasks queue can't be locked");
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_tasks);
            }
        }

        private void ThreadBodyEntrypoint() => ThreadBody(new WeakReference<SingleThreadedFifoTaskScheduler>(this), _tasks, ref _stopThread, ref _isBusy, _signalThread);
    }
}
