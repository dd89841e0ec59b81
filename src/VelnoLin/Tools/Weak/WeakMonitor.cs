using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// A collection of weak object revferences holding properties of ObjectA with values from ObjectB, and functions that can be run using these properties.
    /// When an Object from ObjectA dies, its functions and the property values it holds from ObjectB get removed entirely.
    /// </summary>
    public sealed class WeakMonitor<TPrimary, TParameter>
        where TPrimary : class
    {
        /// <summary>
        /// Holds only weak references, so this list never keeps a handle alive and the lock object
        /// itself is this list; every public member locks on it.
        /// </summary>
        private readonly List<WeakReference<Handle>> _weakHandles;

        /// <summary>
        /// Each primary keeps its handles alive through this table, and the table does not keep the
        /// primary alive, so handles die with their primary.
        /// </summary>
        private ConditionalWeakTable<TPrimary, List<Handle>> _weakTable;

        /// <summary>
        /// Creates a basic <see cref="WeakMonitor{TPrimary, TParameter}"/>.
        /// </summary>
        public WeakMonitor()
        {
            _weakHandles = new List<WeakReference<Handle>>();
        }
        
        /// <summary>
        /// Add an <see cref="TPrimary"/> and subscribe to a callback that will be notified when the <see cref="TParameter"/> is updated.
        /// </summary>
        /// <param name="primary">An instance whose lifetime will decide when it's removed</param>
        /// <param name="callback">Callback for when the parameter updates.</param>
        /// <param name="parameter">Property to hold.</param>
        /// <param name="callOnShutdown">Should the callback be called when the instance of <see cref="TPrimary"/> gets disposed?</param>
        public void Add(TPrimary primary, NotificationCallback callback, TParameter parameter = default, bool callOnShutdown = false)
        {
            lock (_weakHandles)
            {
                // Dead references are dropped before each add so the list does not grow with
                // entries whose primary has been collected.
                Cleanup();
                Handle handle = new Handle(this, primary, parameter, callback, callOnShutdown);
                
                // Created lazily on first add, so methods that read it must treat null as empty.
                if (_weakTable == null)
                    _weakTable = new ConditionalWeakTable<TPrimary, List<Handle>>();

                // One primary may hold several handles; a second add appends rather than replacing
                // the earlier one.
                if (_weakTable.TryGetValue(primary, out List<Handle> innerHandles))
                    innerHandles.Add(handle);
                else
                    _weakTable.Add(primary, new List<Handle> { handle });
                
                _weakHandles.Add(new WeakReference<Handle>(handle));
            }
        }

        /// <summary>
        /// Removes only the first live handle that matches, not every match.
        /// </summary>
        public void Remove(Predicate predicate)
        {
            lock (_weakHandles)
            {
                Cleanup();
                var handle = TryGetHandle(predicate);

                if (handle is not null)
                    Remove(handle);
            }
        }

        /// <summary>
        /// Removes all previously added <see cref="TPrimary"/> along with all added callbacks and callOnShutdown values.
        /// </summary>
        /// <param name="primary">To remove.</param>
        public void Remove(TPrimary primary)
        {
            lock (_weakHandles)
            {
                Cleanup();
                var handles = TryGetHandle(primary);

                if (handles is null)
                    return;

                // Iterates over a copy from TryGetHandle, so removing from the table's inner list
                // during the loop does not break enumeration.
                handles.ForEach(Remove);
            }
        }

        /// <summary>
        /// Retrieves all <see cref="TParameter"/> relevant to the filter.
        /// </summary>
        /// <param name="predicate">Filter to select only select values.</param>
        /// <param name="selector">Convert handles to a custom value.</param>
        /// <typeparam name="T">Returning value of the selector.</typeparam>
        /// <returns>Values that match the filter</returns>
        public IEnumerable<T?> Select<T>(Predicate predicate, Selector<T> selector)
        {
            // Results are gathered under the lock and returned as an array, so callers enumerate a
            // snapshot, not the live list; the selector and predicate run while the lock is held.
            var handles = new List<T>();
            
            lock (_weakHandles)
            {
                foreach (var reference in _weakHandles)
                {
                    if (reference.TryGetTarget(out var handle) && predicate(handle.Primary, handle.Parameter))
                        handles.Add(selector(handle.Primary, handle.Parameter));
                }
            }

            return handles.ToArray();
        }

        /// <summary>
        /// Returns a copy of the inner list, or null when the table is missing or the primary was
        /// never added.
        /// </summary>
        private Handle[]? TryGetHandle(TPrimary primary)
        {
            lock (_weakHandles)
            {
                if (_weakTable is null)
                    return null;

                if (_weakTable.TryGetValue(primary, out List<Handle> handles))
                    return handles.ToArray();
            }

            return null;
        }

        private Handle? TryGetHandle(Predicate predicate)
        {
            lock (_weakHandles)
            {
                foreach (var reference in _weakHandles)
                {
                    if (reference.TryGetTarget(out var handle) && predicate(handle.Primary, handle.Parameter))
                        return handle;
                }
            }

            return null;
        }

        private void Remove(Handle handle)
        {
            lock (_weakHandles)
            {
                if (_weakTable is null)
                    return;

                if (_weakTable.TryGetValue(handle.Primary, out List<Handle> handles))
                {
                    // When the last handle goes, the table entry is removed too, so TryGetValue
                    // later reports the primary as absent.
                    handles.Remove(handle);
                
                    if (handles.Count == 0)
                        _weakTable.Remove(handle.Primary);
                }
                
                // Compares by reference; references whose target is already collected are left for
                // Cleanup.
                _weakHandles.RemoveAll(reference => reference.TryGetTarget(out var value) && value == handle);
                GC.SuppressFinalize(handle);
            }
        }

        private void Cleanup()
        {
            // Monitor is reentrant, so this succeeds when called from a method that already holds
            // the lock.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_weakHandles, ref lockTaken);
                
                _weakHandles.RemoveAll(reference => !reference.TryGetTarget(out _));
            }
            finally
            {
                if(lockTaken)
                    Monitor.Exit(_weakHandles);
            }
        }

        private sealed class Handle
        {
            /// <summary>
            /// Points back to the monitor; since the table keeps the handle alive, the monitor
            /// stays alive while any primary does.
            /// </summary>
            private readonly WeakMonitor<TPrimary, TParameter> _owner;
            private readonly NotificationCallback _callback;
            private readonly bool _callOnShutdown;

            internal Handle(WeakMonitor<TPrimary, TParameter> owner, TPrimary primary, TParameter? parameter, NotificationCallback callback, bool callOnShutdown)
            {
                _owner = owner;
                _callback = callback;
                _callOnShutdown = callOnShutdown;

                Primary = primary;
                Parameter = parameter;
            }

            internal TPrimary Primary { get; }
            internal TParameter? Parameter { get; }
        }

        /// <summary>
        /// Callback for when <see cref="TPrimary"/> updates.
        /// </summary>
        /// <param name="parameter">Updated property of <see cref="TPrimary"/>.</param>
        public delegate void NotificationCallback(TParameter parameter);

        /// <summary>
        /// Equals to the selectors input.
        /// </summary>
        public delegate bool Predicate(TPrimary primary, TParameter parameter);

        /// <summary>
        /// Transformation delegate for <see cref="Select{T}"/>.
        /// </summary>
        /// <typeparam name="T">Selector return type.</typeparam>
        public delegate T Selector<out T>(TPrimary primary, TParameter parameter);
    }
}
