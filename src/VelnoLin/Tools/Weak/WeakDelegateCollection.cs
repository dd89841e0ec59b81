using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    ///     Represents a collection of Delegates that are referenced weakly. This collection differs from
    ///     <see cref="System.MulticastDelegate" /> in a way that it is possible to have multiple
    ///     delegates with the very same value (Target + Method), ordering of Delegate execution and conditional
    ///     Remove of Delegates.
    /// </summary>
    /// <remarks>This class is thread safe to a certain degree.</remarks>
    public sealed partial class WeakDelegateCollection
    {
        /// <summary>
        /// Shared owner for delegates without a Target, such as static methods. Being static, it is
        /// never collected, so such delegates stay until removed explicitly.
        /// </summary>
        private static readonly object STATIC_OBJECT = new object();
        /// <summary>
        /// Each owner maps to the entries it keeps alive. The table holds the owner weakly but
        /// keeps the list strongly while the owner lives, so an entry survives exactly as long as
        /// its owner and is then collectable.
        /// </summary>
        private readonly ConditionalWeakTable<object, List<Entry>> _cwt;

        /// <summary>
        /// Only weak references to entries are kept here, so this list alone never keeps a delegate
        /// alive. Dead references stay until a later RemoveEntry sweeps them out.
        /// </summary>
        private readonly List<WeakReference<Entry>> _entries;

        /// <summary>
        /// Once true, every public member throws through VerifyIntegrity and RemoveEntry does
        /// nothing.
        /// </summary>
        private bool _invalid;

        /// <summary>
        ///     Initializes a new instance of the <see cref="WeakDelegateCollection" /> class.
        /// </summary>
        public WeakDelegateCollection()
        {
            _cwt = new ConditionalWeakTable<object, List<Entry>>();
            _entries = new List<WeakReference<Entry>>();
        }

        /// <summary>
        ///     Adds a new <see cref="System.Delegate" /> to the collection. The collection contains a weak reference to the
        ///     delegate.
        /// </summary>
        /// <param name="delegate">The delegate to add.</param>
        /// <param name="delegateOwner">
        ///     An object that is attached to the Lifetime of a <see cref="System.Delegate" />. When <c>null</c>, the
        ///     delegate's Target is used, or a shared static object if the delegate has no Target. The delegate is kept
        ///     alive as long as this object is alive.
        /// </param>
        /// <param name="identifier">
        ///     An optional identifier. This can be useful to reference multiple delegates at once. There can
        ///     be multiple delegates tied to one identifier.
        /// </param>
        /// <param name="order">
        ///     Specifies the order of execution which is useful when invoking all delegates. By default, the
        ///     value is 0. Negative values are allowed.
        /// </param>
        /// <returns>An IDisposable which can be used to remove the Delegate.</returns>
        public IDisposable Add(Delegate @delegate, object delegateOwner = null, object identifier = null, int order = 0)
        {
            VerifyIntegrity();

            // Check delegateOwner
            if (delegateOwner == null)
                delegateOwner = @delegate.Target;

            // compiler-generated lambda?
            if (delegateOwner == null) delegateOwner = STATIC_OBJECT;

            // The returned entry is also the IDisposable handle. Holding it does not keep the
            // delegate registered on its own terms; registration lasts while the owner lives or
            // until Dispose.
            var entry = new Entry(this);

            // Setup Entry
            entry.Delegate = @delegate;
            entry.DelegateOwner = delegateOwner;
            entry.Identifier = identifier;
            entry.Order = order;

            // The table and the entry list are locked one after the other, never nested, so
            // another thread can briefly see an entry in the table but not yet in the list.
            ConditionalWeakTable<object, List<Entry>> cwt = _cwt;
            lock (cwt)
            {
                // ConditionalWeakTable.Add throws when the key is already present, so an existing
                // list for this owner is appended to instead.
                if (!_cwt.TryGetValue(delegateOwner, out var list))
                {
                    // Delegate owner is not referenced yet, add it to ConditionalWeakTable.
                    _cwt.Add(delegateOwner, new List<Entry> {entry});
                }
                else
                {
                    // Delegate owner already registered
                    list.Add(entry);
                }
            }

            List<WeakReference<Entry>> entries = _entries;

            lock (entries)
            {
                // Added after the owner table, so the entry is already strongly held when it
                // becomes visible to lookups. The same delegate may be added many times; each Add
                // creates a separate entry.
                _entries.Add(new WeakReference<Entry>(entry));
            }

            return entry;
        }

        /// <summary>
        ///     Removes all Delegates that have the specified identifier and adds the specified one, if any.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="delegate">The new Delegate.</param>
        /// <param name="delegateOwner">
        ///     An object that is attached to the Lifetime of a <see cref="System.Delegate" />. When <c>null</c>, the
        ///     delegate's Target is used, or a shared static object if the delegate has no Target. The delegate is kept
        ///     alive as long as this object is alive.
        /// </param>
        /// <param name="order">
        ///     Specifies the order of execution which is useful when invoking all delegates. By default, the
        ///     value is 0. Negative values are allowed.
        /// </param>
        /// <returns>
        ///     An IDisposable which can be used to remove the new Delegate, or <c>null</c> if
        ///     <paramref name="delegate" /> is <c>null</c>.
        /// </returns>
        public IDisposable Replace(object identifier, Delegate @delegate, object delegateOwner = null, int order = 0)
        {
            VerifyIntegrity();

            // Removal happens even when the new delegate is null, so Replace(id, null) just clears
            // that identifier.
            RemoveAll(identifier);

            return @delegate == null ? null : Add(@delegate, delegateOwner, identifier, order);
        }

        /// <summary>
        ///     Removes the first delegate that is equal to the specified one and has the specified owner.
        /// </summary>
        /// <param name="delegate">The delegate to remove.</param>
        /// <param name="delegateOwner">An object that owns the delegate (Target).</param>
        public void Remove(Delegate @delegate, object delegateOwner = null)
        {
            VerifyIntegrity();

            // Only the first matching entry is removed. Duplicates added earlier stay and need
            // further calls.
            Entry entry = TryGetEntry(@delegate, delegateOwner);

            if (entry == null) return;
            entry.Dispose();
        }

        /// <summary>
        ///     Removes the first delegate that is equal to the specified one and has the specified owner and identifier.
        /// </summary>
        /// <param name="delegate">The Delegate.</param>
        /// <param name="delegateOwner">An object that owns the delegate (Target).</param>
        /// <param name="identifier">The identifier.</param>
        public void Remove(Delegate @delegate, object delegateOwner, object identifier)
        {
            VerifyIntegrity();

            Entry entry = TryGetEntry(@delegate, delegateOwner, identifier);

            if (entry == null) return;
            entry.Dispose();
        }

        /// <summary>
        ///     Removes all delegates that have the specified identifier.
        /// </summary>
        /// <param name="identifier">The identifier to remove.</param>
        public void RemoveAll(object identifier)
        {
            VerifyIntegrity();

            List<WeakReference<Entry>> entries = _entries;

            // The list lock is re-entrant for this thread, so the nested lookup and Dispose calls
            // can take it again. Each pass restarts the scan because Dispose changes the list
            // being searched.
            lock (entries)
            {
                Entry entry = TryGetEntry(identifier);
                while (entry != null)
                {
                    entry.Dispose();
                    entry = TryGetEntry(identifier);
                }
            }
        }

        /// <summary>
        ///     Removes all delegates from the collection.
        /// </summary>
        public void RemoveAll()
        {
            VerifyIntegrity();

            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                // The snapshot is taken because Dispose removes items from _entries while the loop
                // runs.
                var targets = _entries.ToArray();
                for (var i = 0; i < targets.Length; i++)
                    if (targets[i].TryGetTarget(out Entry entry))
                        entry.Dispose();
            }
        }

        /// <summary>
        ///     Determines whether the collection contains the specified delegate.
        /// </summary>
        /// <param name="delegate">The delegate to check.</param>
        /// <returns>
        ///     <c>true</c> if the collection contains the specified delegate; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(Delegate @delegate)
        {
            VerifyIntegrity();

            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                bool Local(WeakReference<Entry> reference)
                {
                    // References whose entry was collected count as absent. The comparison uses
                    // delegate equality, so two delegates with the same target and method match.
                    if (reference.TryGetTarget(out Entry entry))
                        return entry.Delegate == @delegate;
                    return false;
                }

                return _entries.Any(Local);
            }
        }

        /// <summary>
        ///     Determines whether the collection contains the specified delegate with the specified identifier.
        /// </summary>
        /// <param name="delegate">The delegate to check.</param>
        /// <param name="identifier">The identifier to check.</param>
        /// <returns>
        ///     <c>true</c> if the collection contains the specified delegate and identifier; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(Delegate @delegate, object identifier)
        {
            VerifyIntegrity();

            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                bool Local(WeakReference<Entry> reference)
                {
                    if (reference.TryGetTarget(out Entry entry))
                        return entry.Delegate == @delegate && Equals(entry.Identifier, identifier);
                    return false;
                }

                return _entries.Any(Local);
            }
        }

        /// <summary>
        ///     Determines whether the collection contains any delegate with the specified identifier.
        /// </summary>
        /// <param name="identifier">The identifier to check.</param>
        /// <returns>
        ///     <c>true</c> if the collection contains a delegate with the specified identifier; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(object identifier)
        {
            VerifyIntegrity();

            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                bool Local(WeakReference<Entry> reference)
                {
                    if (reference.TryGetTarget(out Entry entry))
                        return Equals(entry.Identifier, identifier);
                    return false;
                }

                return _entries.Any(Local);
            }
        }

        /// <summary>
        ///     Gets all <see cref="System.Delegate" />s.
        /// </summary>
        /// <returns>The delegates that were added to this instance in sequence of their order.</returns>
        public Delegate[] GetDelegates()
        {
            VerifyIntegrity();

            var l = new List<Entry>();
            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                // Dead references are skipped. OrderBy is a stable sort, so entries with equal
                // Order keep their insertion order. For example, orders 1, 0, 1 added as A, B, C
                // come back as B, A, C.
                WeakReference<Entry>[] arr = _entries.ToArray();

                for (var i = 0; i < arr.Length; i++)
                    if (arr[i].TryGetTarget(out Entry entry))
                        l.Add(entry);

                return l.OrderBy(delegate(Entry entry)
                {
                    return entry.Order;
                }).Select(delegate(Entry entry)
                {
                    return entry.Delegate;
                }).ToArray();
            }
        }

        /// <summary>
        ///     Gets all Delegates that can be cast to a <see cref="System.Delegate" />.
        /// </summary>
        /// <typeparam name="TDelegate">A type derived from <see cref="System.Delegate" />.</typeparam>
        /// <returns>The delegates of this instance that were added to this instance.</returns>
        public TDelegate[] GetDelegates<TDelegate>()
        {
            VerifyIntegrity();
            // Delegates that are not a TDelegate are dropped silently instead of causing an
            // exception.
            return GetDelegates().OfType<TDelegate>().ToArray();
        }

        /// <summary>
        ///     Gets all delegates with the specified identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The delegates with the specified identifier sorted by their order.</returns>
        public Delegate[] GetDelegates(object identifier)
        {
            VerifyIntegrity();

            List<Entry> l = new List<Entry>();
            List<WeakReference<Entry>> entries = _entries;

            lock (entries)
            {
                WeakReference<Entry>[] arr = _entries.ToArray();

                for (var i = 0; i < arr.Length; i++)
                    if (arr[i].TryGetTarget(out Entry entry))
                    {
                        if (Equals(entry.Identifier, identifier))
                        {
                            l.Add(entry);
                        }
                    }

                return l.OrderBy(delegate(Entry entry)
                {
                    return entry.Order;
                }).Select(delegate(Entry entry)
                {
                    return entry.Delegate;
                }).ToArray();
            }
        }

        /// <summary>
        ///     Gets delegates with the specified identifier that can be cast to the specified Delegate type.
        /// </summary>
        /// <typeparam name="TDelegate">A type derived from <see cref="System.Delegate" />.</typeparam>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The delegates with the specified identifier and of type.</returns>
        public TDelegate[] GetDelegates<TDelegate>(object identifier)
        {
            VerifyIntegrity();
            return GetDelegates(identifier).OfType<TDelegate>().ToArray();
        }

        /// <summary>
        ///     Dynamically invokes all methods with the specified arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public void DynamicInvoke(params object[] args)
        {
            VerifyIntegrity();
            // Delegates run in ascending Order. An exception from one invocation stops the loop,
            // so later delegates are not called.
            ForEach(delegate(Delegate @delegate)
            {
                @delegate.DynamicInvoke(args);
            });
        }

        /// <summary>
        ///     Calls the specified action for every Delegate that is invokable.
        /// </summary>
        /// <param name="action">The action to call.</param>
        public void ForEach(Action<Delegate> action)
        {
            VerifyIntegrity();
            // Iteration works on a snapshot, so delegates may add or remove entries during the
            // callback. An entry removed mid-loop is still called if it was already in the
            // snapshot.
            foreach (Delegate @delegate in GetDelegates())
                action(@delegate);
        }

        /// <summary>
        ///     Calls the specified action for every Delegate that is invokable and of the specified type.
        /// </summary>
        /// <typeparam name="TDelegate">The Delegate type to match.</typeparam>
        /// <param name="action">The action to call.</param>
        public void ForEach<TDelegate>(Action<TDelegate> action)
            where TDelegate : Delegate
        {
            VerifyIntegrity();
            foreach (TDelegate @delegate in GetDelegates<TDelegate>())
                action(@delegate);
        }

        /// <summary>
        ///     Calls the specified action for every Delegate with the specified identifier.
        /// </summary>
        /// <param name="identifier">The identifier to match.</param>
        /// <param name="action">The action to call.</param>
        public void ForEach(object identifier, Action<Delegate> action)
        {
            VerifyIntegrity();
            foreach (Delegate @delegate in GetDelegates(identifier))
                action(@delegate);
        }

        /// <summary>
        ///     Calls the specified action for every Delegate with the specified identifier and of the specified type.
        /// </summary>
        /// <typeparam name="TDelegate">The Delegate type to match.</typeparam>
        /// <param name="identifier">The identifier to match.</param>
        /// <param name="action">The action to call.</param>
        public void ForEach<TDelegate>(object identifier, Action<TDelegate> action)
            where TDelegate : Delegate
        {
            VerifyIntegrity();
            foreach (TDelegate @delegate in GetDelegates<TDelegate>(identifier))
                action(@delegate);
        }

        /// <summary>
        ///     Calls the specified action for every Delegate that is invokable including the identifier.
        /// </summary>
        /// <param name="action">The action to call.</param>
        public void ForEach(Action<Delegate, object> action)
        {
            VerifyIntegrity();

            WeakReference<Entry>[] entryReferences;
            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                // The snapshot is taken under the lock, but the actions run outside it, so a
                // callback may change the collection without deadlocking.
                entryReferences = _entries.ToArray();
            }

            foreach (WeakReference<Entry> wr in entryReferences)
                if (wr.TryGetTarget(out Entry entry))
                {
                    entries = _entries;
                    bool contains;
                    lock (entries)
                    {
                        // Each entry is checked again before it is called, so an entry disposed by
                        // an earlier callback in this pass is skipped. This differs from the other
                        // ForEach overloads.
                        contains = _entries.Contains(wr);
                    }

                    if (contains)
                        action(entry.Delegate, entry.Identifier);
                }
        }

        /// <summary>
        ///     Throws if the collection was invalidated, for example when the instance was resurrected.
        /// </summary>
        private void VerifyIntegrity()
        {
            if (_invalid)
                throw new InvalidOperationException(
                    "Object integrity is invalid. This may happen when the instance was resurrected.");
        }

        private Entry TryGetEntry(Delegate @delegate, object delegateOwner)
        {
            // The owner defaults the same way as in Add. Without this, a delegate added with a
            // null owner could not be found again.
            if (delegateOwner == null) delegateOwner = @delegate.Target;

            // compiler-generated lambda?
            if (delegateOwner == null) delegateOwner = STATIC_OBJECT;

            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                Entry delegateToRemove = null;
                foreach (WeakReference<Entry> wr in _entries)
                    if (wr.TryGetTarget(out Entry e))
                    {
                        // Owners are compared by reference, not by Equals, which matches the
                        // identity-based keys of the table.
                        if (e.Delegate == @delegate && e.DelegateOwner == delegateOwner)
                        {
                            delegateToRemove = e;
                            break;
                        }
                    }

                return delegateToRemove;
            }
        }

        private Entry TryGetEntry(Delegate @delegate, object delegateOwner, object identifier)
        {
            if (delegateOwner == null) delegateOwner = @delegate.Target;

            // compiler-generated lambda?
            if (delegateOwner == null) delegateOwner = STATIC_OBJECT;

            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                Entry delegateToRemove = null;
                foreach (WeakReference<Entry> wr in _entries)
                    if (wr.TryGetTarget(out Entry entry))
                        if (entry.Delegate == @delegate)
                            if (entry.DelegateOwner == delegateOwner)
                                if (Equals(entry.Identifier, identifier))
                                {
                                    delegateToRemove = entry;
                                    break;
                                }

                return delegateToRemove;
            }
        }

        private Entry TryGetEntry(object identifier)
        {
            List<WeakReference<Entry>> entries = _entries;
            lock (entries)
            {
                Entry delegateToRemove = null;
                foreach (WeakReference<Entry> wr in _entries)
                {
                    if (!wr.TryGetTarget(out Entry entry))
                        continue;

                    if (!Equals(entry.Identifier, identifier))
                        continue;

                    delegateToRemove = entry;
                    break;
                }

                return delegateToRemove;
            }
        }

        private void RemoveEntry(Entry entryToRemove)
        {
            // When the collection is invalid, removal is skipped so that no work is done on an
            // unusable instance.
            if (!_invalid)
            {
                ConditionalWeakTable<object, List<Entry>> cwt = _cwt;
                lock (cwt)
                {
                    if (_cwt.TryGetValue(entryToRemove.DelegateOwner, out List<Entry> l))
                    {
                        l.Remove(entryToRemove);
                        // The owner's key is dropped once its list is empty, so the table does not
                        // keep empty lists for live owners.
                        if (l.Count == 0) _cwt.Remove(entryToRemove.DelegateOwner);
                    }
                }

                List<WeakReference<Entry>> entries = _entries;
                lock (entries)
                {
                    // This removes the target entry and also sweeps out every reference whose
                    // entry was already collected, which keeps _entries from growing without
                    // bound.
                    _entries.RemoveAll(delegate(WeakReference<Entry> wr)
                    {
                        bool result;
                        if (wr.TryGetTarget(out Entry e)) result = e == entryToRemove;
                        else result = true;

                        return result;
                    });
                }
            }
        }

        private static bool IsLambda(object @delegate)
        {
            if (@delegate == null) return false;
            object t = ((Delegate) @delegate).Target;

            return t == null ? ((Delegate) @delegate).Target is Closure : t.GetType().IsDefined(typeof(CompilerGeneratedAttribute), true);
        }

        /// <summary>
        ///     Represents an instance of a Delegate. This can be disposed to remove the Delegate from the collection.
        /// </summary>
        private sealed partial class Entry : IDisposable
        {
            /// <summary>
            /// The owning collection is held strongly. This makes each live entry keep its
            /// collection reachable, not the other way round.
            /// </summary>
            private readonly object _ownerCollection;

            internal Entry(WeakDelegateCollection ownerCollection)
            {
                _ownerCollection = ownerCollection;
            }

            internal Delegate Delegate { get; set; }

            internal int Order { get; set; }

            internal object DelegateOwner { get; set; }

            internal object Identifier { get; set; }

            private void Remove()
            {
                ((WeakDelegateCollection) _ownerCollection).RemoveEntry(this);
            }

            /// <summary>
            ///     Disposes this instance by removing the Delegate from the collection.
            /// </summary>
            public void Dispose()
            {
                // This stops any finalizer defined for Entry from running after an explicit
                // removal.
                GC.SuppressFinalize(this);
                Remove();
            }
        }
    }
}
