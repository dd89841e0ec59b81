using System;
using TruePath.SmallBasics;

namespace VelnoLin.Tools.Actions
{
    /// <summary>
    /// Execute actions based on whether the executor is in an active state or now.
    /// </summary>
    public class ActiveStateAwareActionExecutor
    {
        /// <summary>
        /// Holds at most one pending action. It is never null, since a no-op stands in when nothing
        /// is pending.
        /// </summary>
        private Action _action;
        private bool _isActive;

        public ActiveStateAwareActionExecutor()
        {
            Reset();
        }

        /// <summary>
        /// Reset the executed to the inactive state.
        /// </summary>
        public void Reset()
        {
            _isActive = false;
            // Reset drops any deferred action, not just the active flag, so work that was queued
            // before a reset never runs.
            _action = () => { };
        }

        /// <summary>
        /// Set the coordinator as active and execute the action if the action exists.
        /// </summary>
        public void SetActiveAndExecuteLast()
        {
            _isActive = true;

            ExecuteAndResetAction(_action);
        }

        /// <summary>
        /// Executes the action passed in at once if the executor is online.  Otherwise, it lazily defers its execution until the executor is active again.
        /// </summary>
        /// <param name="executeIfOnline">The action to execute during the active state.</param>
        public void ExecuteOrDeferUntilActive(Action executeIfOnline)
        {
            // A newer call replaces any deferred action, so only the last one requested while
            // inactive runs on activation.
            _action = executeIfOnline;
            if (_isActive)
                ExecuteAndResetAction(_action);
        }

        private void ExecuteAndResetAction(Action action)
        {
            // The slot is cleared before invoking so that the action can defer a replacement
            // without it being wiped, and so that an exception thrown by the action does not leave
            // it queued to run again.
            _action = () => { };
            action.Invoke();
        }
    }
}
