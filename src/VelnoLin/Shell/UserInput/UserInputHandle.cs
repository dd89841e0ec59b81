/*
 * Wraps an integer id with a removal callback that runs when the handle is disposed. A callback
 * supplied after disposal runs at once instead of being stored.
 */
using System;

namespace VelnoLin.Shell.UserInput
{
    internal class UserInputHandle : IDisposable
    {
        private Action _removeAction;
        private bool _isDisposed;

        public UserInputHandle(int id)
        {
            Id = id;
        }

        internal int Id { get; private set; }

        internal void SetRemoveAction(Action removeAction)
        {
            var invokeNow = false;

            lock (this)
            {
                if (_isDisposed)
                {
                    invokeNow = true;
                }
                else
                {
                    _removeAction = removeAction;
                }
            }

            // The callback is called outside the lock, so it does not run while this handle is
            // locked.
            if (invokeNow)
            {
                removeAction();
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                _isDisposed = true;

                if (_removeAction != null)
                {
                    _removeAction();
                    // Cleared so that a second Dispose call does not run the callback again.
                    _removeAction = null;
                }
            }
        }
    }
}
