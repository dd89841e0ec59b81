using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Tasks
{
    /// <summary>
    /// Task schedulers shared by the application.
    /// </summary>
    public static class CustomTaskSchedulers
    {
        /// <summary>
        /// Runs each task at once on a background thread of below-normal priority, so that long computations
        /// (projection images, transfer function previews) leave the UI and normal work ahead of them.
        /// </summary>
        public static TaskScheduler BelowNormalPriorityScheduler { get; } = new WorkerPoolTaskScheduler("BelowNormalPriorityWorker", ThreadPriority.BelowNormal);
    }

    /// <summary>
    /// Hands every queued task to an idle <see cref="Worker"/> of the given priority, starting a new worker
    /// when all are occupied; workers idle for longer than their allotted time are disposed.
    /// </summary>
    internal sealed class WorkerPoolTaskScheduler : TaskScheduler
    {
        private readonly string _name;
        private readonly ThreadPriority _priority;
        private readonly List<Worker> _workers = new List<Worker>();

        public WorkerPoolTaskScheduler(string name, ThreadPriority priority)
        {
            _name = name;
            _priority = priority;
        }

        protected override void QueueTask(Task task)
        {
            lock (_workers)
            {
                foreach (var expired in _workers.Where(w => w.IsExpired).ToList())
                {
                    _workers.Remove(expired);
                    expired.Dispose();
                }

                var worker = _workers.FirstOrDefault(w => !w.IsOccupied);
                if (worker == null)
                {
                    worker = new Worker(_name, _priority);
                    _workers.Add(worker);
                }

                worker.Push(() => TryExecuteTask(task));
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return Enumerable.Empty<Task>();
        }
    }
}
