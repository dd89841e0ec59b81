/*
 * Runs import functions one at a time. The first starts immediately, later ones wait in a
 * first-in, first-out list, and each task's continuation starts the next. The running task, the
 * queue and the token source are shared state guarded by _lock, both in the public methods and
 * inside continuations. TaskRunnerStateChanged is published true when a run starts from idle and
 * false when the queue drains.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using PropertiesResources = Evvovik.ImportModule.Resources.Properties.Resources;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Utils
{
    public class CancelableSignallingTaskRunner
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private Task _runningTask;
        private CancellationTokenSource _cancellationTokenSource;
        private readonly object _lock = new object();
        private readonly List<Task> _delayedTasks = new List<Task>();

        public CancelableSignallingTaskRunner(IFenterixEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _eventAggregator = eventAggregator;
            _logger = loggerService.GetLogger(GetType());
        }

        public bool HasRunningTasks { get { return _runningTask != null; } }

        public void AddAndExecute(Func<object, IImportResult> function)
        {
            lock (_lock)
            {
                if (_runningTask == null)
                {
                    // A new token source is made when starting from idle or after a cancel, so queued
                    // tasks share the current source and one Cancel reaches all of them.
                    _cancellationTokenSource = new CancellationTokenSource();
                    _runningTask = BuildTask(function);
                    _eventAggregator.GetEvent<TaskRunnerStateChanged>().Publish(true);

                    // The first task starts on the current scheduler; queued tasks are later
                    // started on TaskScheduler.Default by the continuation.
                    _runningTask.Start();
                }
                else
                {
                    // Trace: A runs under source S1, CancelAll cancels S1, and B arrives before A
                    // ends. B is queued with a new source S2 and starts uncancelled when A
                    // finishes.
                    if (_cancellationTokenSource.IsCancellationRequested)
                        _cancellationTokenSource = new CancellationTokenSource();
                    _delayedTasks.Add(BuildTask(function));
                }
            }
        }

        public void CancelAll()
        {
            lock (_lock)
            {
                if (HasRunningTasks)
                    _cancellationTokenSource.Cancel();
                // Queued tasks are dropped outright; only the running one sees the cancel.
                _delayedTasks.Clear();
            }
        }

        private Task BuildTask(Func<object, IImportResult> function)
        {
            // The lambda takes one parameter, so this binds to the Task(Action<object>, object)
            // constructor. The token becomes the task's state object and reaches function as its
            // argument.
            var task = new Task(param =>
            {
                try
                {
                    function(param);
                }
                catch (OperationCanceledException)
                {
                    //the import shall just stop when a cancellation was requested
                    //so the the OperationCanceledException is catched
                }
            }, _cancellationTokenSource.Token);

            task.ContinueWith(t =>
            {
                lock (_lock)
                {
                    // Any exception other than OperationCanceledException escapes the action and
                    // faults the task. The user then gets a confirmation message and the error is
                    // logged.
                    if (t.IsFaulted)
                    {
                        _eventAggregator.GetEvent<VelnoLin.Business.Model.Contracts.Events.ConfirmMessageEvent>()
                            .Publish(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(PropertiesResources.ImportObservedException));
                        if (t.Exception != null)
                            _logger.Error(t.Exception.Message, t.Exception);
                    }
                    // Clearing and then possibly replacing _runningTask under the lock keeps
                    // HasRunningTasks true across the hand-off to the next queued task.
                    _runningTask = null;
                    if (_delayedTasks.Count > 0)
                    {
                        var delayedTask = _delayedTasks[0];
                        _delayedTasks.RemoveAt(0);
                        _runningTask = delayedTask;
                        delayedTask.Start(TaskScheduler.Default);
                    }
                    else
                    {
                        _eventAggregator.GetEvent<TaskRunnerStateChanged>().Publish(false);
                    }
                }
            });

            return task;
        }
    }
}
