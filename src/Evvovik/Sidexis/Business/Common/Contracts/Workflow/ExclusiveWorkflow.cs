using System;
using System.Threading;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// One application-wide slot for a workflow that must run alone (an exposure, a browser view). The slot is held
    /// from a successful TryEnter until Dispose; while it is held, RunningWorkflowMessageText tells why others wait.
    /// </summary>
    public class ExclusiveWorkflow : IDisposable
    {
        private static readonly SemaphoreSlim Slot = new SemaphoreSlim(1, 1);

        private bool _entered;

        public ExclusiveWorkflow(IFenterixEventAggregator eventAggregator)
        {
        }

        /// <summary>
        /// The text given by the workflow that holds the slot now; null while the slot is free.
        /// </summary>
        public static string RunningWorkflowMessageText { get; private set; }

        /// <summary>
        /// Waits up to <paramref name="millisecondsTimeout"/> for the slot. Entering again through the same instance
        /// keeps the slot and succeeds at once.
        /// </summary>
        public bool TryEnter(string runningWorkflowMessageText, int millisecondsTimeout)
        {
            if (_entered)
            {
                return true;
            }
            if (!Slot.Wait(millisecondsTimeout))
            {
                return false;
            }
            _entered = true;
            RunningWorkflowMessageText = runningWorkflowMessageText;
            return true;
        }

        public void Dispose()
        {
            if (!_entered)
            {
                return;
            }
            _entered = false;
            RunningWorkflowMessageText = null;
            Slot.Release();
        }
    }
}
