using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VelnoLin.Infrastructure.Core.Weak
{
    /// <summary>
    /// WeakEvent that doesn't leak when using the += operator.
    /// </summary>
    public class WeakEvent
    {
        private readonly Dictionary<long, WeakEventInvocationInfo> _weakEventHandlerList;

        public WeakEvent()
        {
            _weakEventHandlerList = new Dictionary<long, WeakEventInvocationInfo>();
        }

        /// <summary>
        /// Add a handler to the weak event.
        /// </summary>
        /// <param name="eventHandler">The handler to add.</param>
        public void AddHandler(Delegate eventHandler)
        {
            var periodicTable = _weakEventHandlerList;
            lock (periodicTable)
            {
                // Only the target is held weakly. Adding the same method on the same target again
                // is ignored, because both handlers give the same key. The target's identity hash
                // is taken, so equal but distinct targets get keys of their own.
                var handlerInfo = new WeakEventInvocationInfo(eventHandler.Method, new WeakReference(eventHandler.Target), RuntimeHelpers.GetHashCode(eventHandler.Target));
                if (!_weakEventHandlerList.ContainsKey(handlerInfo.Key))
                {
                    _weakEventHandlerList.Add(handlerInfo.Key, handlerInfo);
                }
            }
        }

        /// <summary>
        /// Remove a weak event handler (Used for the -= operator).
        /// </summary>
        /// <param name="eventHandler">The event Handler to remove.</param>
        public void RemoveHandler(Delegate eventHandler)
        {
            var weakEventHandlerList = _weakEventHandlerList;
            lock (weakEventHandlerList)
            {
                // Rebuilds the key AddHandler used from the method and target identity hash. Removing
                // a handler that was never added changes nothing.
                var handlerToRemove = WeakEventInvocationInfo.GenerateKey(eventHandler.Method, RuntimeHelpers.GetHashCode(eventHandler.Target));
                _weakEventHandlerList.Remove(handlerToRemove);
            }
        }

        /// <summary>
        /// Raise an event.  
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="args">EventArgs for the event.</param>
        public void RaiseEvent(object sender, object args)
        {
            var weakEventHandlerList = _weakEventHandlerList;
            lock (weakEventHandlerList)
            {
                // Dead entries are gathered here and removed after the loop, because removing from
                // the dictionary while enumerating Values would throw.
                var referencesToRemove = new List<WeakEventInvocationInfo>();
                foreach (var current in _weakEventHandlerList.Values)
                {
                    // Reading Target once keeps the subscriber alive until its handler has run, so
                    // it cannot be collected between the null check and the call.
                    var target = current.Reference.Target;
                    if (target == null && !current.Method.IsStatic)
                    {
                        referencesToRemove.Add(current);
                    }
                    else if (current.HasSender)
                    {
                        // Two-parameter handlers get the sender first. One-parameter handlers get
                        // only the args.
                        current.Method.Invoke(target, new object[2] { sender, args });
                    }
                    else
                    {
                        current.Method.Invoke(target, new object[1] { args });
                    }
                }

                RemoveUnusedReferences(referencesToRemove);
            }
        }

        /// <summary>
        /// Called only from RaiseEvent while the lock is held.
        /// </summary>
        private void RemoveUnusedReferences(IEnumerable<WeakEventInvocationInfo> referencesToRemove)
        {
            foreach (var item in referencesToRemove)
            {
                _weakEventHandlerList.Remove(item.Key);
            }
        }
    }

    /// <summary>
    /// Weak event handler that doesn't leak.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public sealed class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly WeakReference _targetReference;
        private readonly System.Reflection.MethodInfo _method;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="callback">Handler to be created.</param>
        public WeakEventHandler(EventHandler<TEventArgs> callback)
        {
            _method = callback.Method;
            // Tracks resurrection, so the target still resolves while it is being finalized.
            _targetReference = new WeakReference(callback.Target, true);
        }

        /// <summary>
        /// Allows for implicit conversion of WeakEventHandler to EventHandler
        /// </summary>
        /// <param name="weakEventHandler">WeakEventHandler to convert to an EventHandler</param>
        /// <returns>EventHandler that calls the actual event handler.</returns>
        public static implicit operator EventHandler<TEventArgs>(WeakEventHandler<TEventArgs> weakEventHandler)
        {
            // The event source holds this wrapper's delegate, not one bound to the subscriber, so
            // the subscriber stays collectable.
            return weakEventHandler.Handler;
        }

        /// <summary>
        /// Invokes the actual handler.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments to the event.</param>
        [System.Diagnostics.DebuggerNonUserCode]
        public void Handler(object sender, TEventArgs e)
        {
            var target = _targetReference.Target;
            // A static method has no target, so a null target means the subscriber is gone only
            // for instance methods.
            if (target == null && !_method.IsStatic)
            {
                return;
            }

            // The method is bound to the live target on every call instead of keeping a strong
            // delegate.
            if (System.Delegate.CreateDelegate(typeof(Action<object, TEventArgs>), target, _method, true) is Action<object, TEventArgs> callback)
            {
                callback(sender, e);
            }
        }
    }

    /// <summary>
    /// Weak event handler of the plain <see cref="EventHandler"/> events that doesn't leak.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public sealed class WeakEventHandler
    {
        private readonly WeakReference _targetReference;
        private readonly System.Reflection.MethodInfo _method;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="callback">Handler to be created.</param>
        public WeakEventHandler(EventHandler callback)
        {
            _method = callback.Method;
            _targetReference = new WeakReference(callback.Target, true);
        }

        /// <summary>
        /// The name of the subscriber, for the reader of a debugger.
        /// </summary>
        public string SubscriberName { get; set; }

        /// <summary>
        /// Allows for implicit conversion of WeakEventHandler to EventHandler
        /// </summary>
        /// <param name="weakEventHandler">WeakEventHandler to convert to an EventHandler</param>
        /// <returns>EventHandler that calls the actual event handler.</returns>
        public static implicit operator EventHandler(WeakEventHandler weakEventHandler)
        {
            return weakEventHandler.Handler;
        }

        /// <summary>
        /// Invokes the actual handler.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments to the event.</param>
        [System.Diagnostics.DebuggerNonUserCode]
        public void Handler(object sender, EventArgs e)
        {
            var target = _targetReference.Target;
            if (target == null && !_method.IsStatic)
            {
                return;
            }

            if (System.Delegate.CreateDelegate(typeof(EventHandler), target, _method, true) is EventHandler callback)
            {
                callback(sender, e);
            }
        }
    }
}
