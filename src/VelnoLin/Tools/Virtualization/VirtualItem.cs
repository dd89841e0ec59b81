using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VelnoLin.Tools.Virtualization
{
    public class VirtualItem<T> : IVirtualItem<T>
    {
        public delegate T RealizerDelegate(int index);

        public int Index => _index;
        /// <summary>
        /// Not cached: every read calls the realizer again, so each access fetches the current
        /// value for this index.
        /// </summary>
        public T Value => _realizerDelegate(Index);

        object IVirtualItem.Value => _realizerDelegate(Index);

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The first subscriber registers this slot with its owner, so the owner sees it as
                // in use only while something is listening; the check runs before the add so it
                // sees the empty state.
                if (PropertyChangedImpl == null)
                {
                    Register();
                }

                PropertyChangedImpl += value;
            }

            remove
            {
                // Removing a handler that was never added leaves the event unchanged, and if it is
                // already empty Deregister does not run, so the count stays balanced.
                var hadHandlers = PropertyChangedImpl != null;
                PropertyChangedImpl -= value;

                if (hadHandlers && PropertyChangedImpl == null)
                {
                    Deregister();
                }
            }
        }

        /// <summary>
        /// Note that it may need an update even if it isn't realized which is why you need to pass this delegate
        /// to the constructor.
        /// </summary>
        public VirtualItem(VirtualizedSlidingCacheCollection<T> owner, int index, RealizerDelegate realizerDelegate)
        {
            _locker = new object();
            _owner = owner;
            _realizerDelegate = realizerDelegate;
            _index = index;
        }

        /// <summary>
        /// Usually this should only be done from container code as when an item needs to be updated it should
        /// tell the container. However. there are always exceptions.
        ///
        /// The use of this may notify all PropertyChanged listeners for an item that the Value was updated.
        /// </summary>
        public virtual void NotifyUpdate()
        {
            PropertyChangedImpl?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        protected void NotifyPropertyChanged([CallerMemberName] string property = null)
        {
            PropertyChangedImpl?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public virtual void Register()
        {
            var lockTaken = false;

            try
            {
                // The lock keeps the count change and the owner call together, so two threads
                // cannot both see 1 or both see 0.
                Monitor.Enter(_locker, ref lockTaken);

                ++_referenceCount;

                // Only the step from zero to one registers with the owner; further Register calls
                // only raise the count, so each needs a matching Deregister.
                if (_referenceCount == 1)
                {
                    _owner.RegisterRealizedItem(this);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_locker);
                }
            }
        }

        public virtual void Deregister()
        {
            var lockTaken = false;

            try
            {
                Monitor.Enter(_locker, ref lockTaken);

                --_referenceCount;

                // Only a return to exactly zero deregisters; a count that has gone negative never
                // reaches this again.
                if (_referenceCount == 0)
                {
                    _owner.DeregisterRealizedItem(this);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_locker);
                }
            }
        }

        private event PropertyChangedEventHandler PropertyChangedImpl;

        private readonly object _locker;
        private readonly RealizerDelegate _realizerDelegate;
        private readonly int _index;
        private readonly VirtualizedSlidingCacheCollection<T> _owner;
        private int _referenceCount;
    }
}
