using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VelnoLin.Tools.Weak
{
    public abstract class WeakEventHandlerFactory
    {
        /// <summary>
        /// The table holds its keys weakly, so a subscriber's whole entry disappears once the
        /// subscriber is collected. Each value dictionary holds the original delegate as a key, and
        /// that delegate references the subscriber. A ConditionalWeakTable value does not keep its
        /// own key alive, so this does not pin the subscriber.
        /// </summary>
        private static readonly ConditionalWeakTable<object, Dictionary<Delegate, ForwarderEntry>> _cwt = new ConditionalWeakTable<object, Dictionary<Delegate, ForwarderEntry>>();
        private static readonly Dictionary<Type, Delegate> _forwarderDelegateCache = new Dictionary<Type, Delegate>();

        /// <summary>
        /// Wraps the target of the handler in a WeakReference for garbage-collection safety. Passing the return value as the
        /// handler of an event, rather than the argument itself, will prevent the target from being kept alive artificially.
        /// Note that this method of event handling will not keep the target alive.
        /// </summary>
        /// <typeparam name="T">The type of the arguments passed to the event handler.</typeparam>
        /// <param name="handler">The handler to be converted into a forwarding handler.</param>
        /// <returns>A forwarding handler that will not prevent the target of the argument handler from being collected.</returns>
        public static EventHandler<T> AddHandler<T>(EventHandler<T> handler)
        {
            return (EventHandler<T>)PushForwardingHandler(handler.Target, handler, () => CreateForwardingHandler(handler));
        }
        /// <summary>
        /// Wraps the target of the handler in a WeakReference for garbage-collection safety. Passing the return value as the
        /// handler of an event, rather than the argument itself, will prevent the target from being kept alive artificially.
        /// Note that this method of event handling will not keep the target alive.
        /// </summary>
        /// <param name="handler">The handler to be converted into a forwarding handler.</param>
        /// <returns>A forwarding handler that will not prevent the target of the argument handler from being collected.</returns>
        public static EventHandler AddHandler(EventHandler handler)
        {
            return (EventHandler)PushForwardingHandler(handler.Target, handler, () => CreateForwardingHandler(handler));
        }
        /// <summary>
        /// Wraps the target of the handler in a WeakReference for garbage-collection safety. Passing the return value as the
        /// handler of an event, rather than the argument itself, will prevent the target from being kept alive artificially.
        /// Note that this method of event handling will not keep the target alive.
        /// </summary>
        /// <typeparam name="T">The type of the handler to be processed. Must inherit from Delegate.</typeparam>
        /// <param name="handler">The handler to be converted into a forwarding handler.</param>
        /// <returns>
        /// A forwarding handler that will not prevent the target of the argument handler from being collected. 
        /// The return value will be of exactly the same type as the input value.
        /// </returns>
        public static T AddHandler<T>(T handler) where T : Delegate
        {
            // Overload resolution picks the EventHandler and EventHandler<T> overloads for those
            // exact types. This overload covers every other delegate type by compiling a
            // forwarder.
            return (T)PushForwardingHandler(handler.Target, handler, () => CreateForwardingHandler(handler));
        }
        /// <summary>
        /// Removes a generic event handler that was added with the WeakEventHandlerFactory.AddHandler method.
        /// </summary>
        /// <typeparam name="T">The type of the argument passed to the handler.</typeparam>
        /// <param name="handler">The handler to be removed.</param>
        /// <returns>The WeakEventHandlerFactory-created forwarding handler that was passed to the event.</returns>
        public static EventHandler<T> RemoveHandler<T>(EventHandler<T> handler)
        {
            return (EventHandler<T>)PullForwardingHandler(handler.Target, handler);
        }
        /// <summary>
        /// Removes the synchronous (non-generic) event handler from an event that was added with the WeakEventHandlerFactory.AddHandler method.
        /// </summary>
        /// <param name="handler">The handler to be removed.</param>
        /// <returns>The WeakEventHandlerFactory-created forwarding handler that was passed to the event.</returns>
        public static EventHandler RemoveHandler(EventHandler handler)
        {
            return (EventHandler)PullForwardingHandler(handler.Target, handler);
        }
        /// <summary>
        /// Removes an event handler that was added with the WeakEventHandlerFactory.AddHandler method.
        /// </summary>
        /// <typeparam name="T">A Delegate whose input is assumed to match the type of the event.</typeparam>
        /// <param name="handler">The handler to be removed.</param>
        /// <returns>The WeakEventHandlerFactory-created forwarding handler that was passed to the event.</returns>
        public static T RemoveHandler<T>(T handler) where T : Delegate
        {
            return (T)PullForwardingHandler(handler.Target, handler);
        }

        /// <summary>
        /// Callers pass the handler as object and the factory as a lambda. This lets all three
        /// AddHandler overloads share one counting path while each builds its own forwarder type.
        /// </summary>
        private static Delegate PushForwardingHandler(object target, object handler, Func<Delegate> forwardingHandlerFactory)
        {
            Delegate forwardingHandler;

            lock (_cwt)
            {
                // The key is handler.Target, so the handler must be an instance method. A static
                // method has a null Target, and ConditionalWeakTable throws ArgumentNullException
                // on a null key.
                if (_cwt.TryGetValue(target, out var forwardingHandlers))
                {
                    if (forwardingHandlers.TryGetValue((Delegate)handler, out var handlerEntry))
                    {
                        // Repeated adds of an equal delegate (same target and method) reuse one
                        // forwarder and only bump the count. For example, adding three times
                        // returns the same forwarder each time with Count 3, and it takes three
                        // removes before the entry is dropped.
                        handlerEntry.Count++;
                        forwardingHandler = handlerEntry.ForwardingHandler;
                    }
                    else
                    {
                        // The factory runs while the _cwt lock is held. The generic path then
                        // takes the _forwarderDelegateCache lock inside it, so locks are always
                        // taken in the order _cwt, then cache.
                        forwardingHandler = forwardingHandlerFactory();
                        forwardingHandlers.Add(
                            (Delegate)handler,
                            new ForwarderEntry
                            {
                                ForwardingHandler = forwardingHandler,
                                Count = 1
                            }
                        );
                    }
                }
                else
                {
                    forwardingHandler = forwardingHandlerFactory();
                    _cwt.Add(target, new Dictionary<Delegate, ForwarderEntry>()
                    {
                        {
                            (Delegate)handler,
                            new ForwarderEntry
                            {
                                ForwardingHandler = forwardingHandler,
                                Count = 1
                            }
                        }
                    });
                }
            }

            return forwardingHandler;
        }

        /// <summary>
        /// This must mirror PushForwardingHandler: the same target key and the same delegate
        /// equality. Otherwise a remove will not find the entry its add created.
        /// </summary>
        private static Delegate PullForwardingHandler(object target, object handler)
        {
            bool lockIsTaken = false;
            var forwardingHandlers = _cwt;

            try
            {
                // The ref flag ensures Monitor.Exit runs only if the lock was actually acquired,
                // even if Enter is interrupted.
                Monitor.Enter(forwardingHandlers, ref lockIsTaken);

                if (!_cwt.TryGetValue(target, out var processedHandlers))
                {
                    // Null means the handler was never added for this target, or every one of its
                    // adds has already been removed.
                    return null;
                }

                if (!processedHandlers.TryGetValue((Delegate)handler, out var result))
                {
                    return null;
                }

                // Every remove returns the forwarder, even before the count reaches zero, so the
                // caller can detach one subscription from the event each time.
                result.Count--;

                if (result.Count == 0)
                {
                    processedHandlers.Remove((Delegate)handler);
                    // An empty dictionary is removed together with its table entry, so nothing
                    // lingers for a target with no subscriptions left.
                    if (processedHandlers.Count == 0)
                    {
                        _cwt.Remove(target);
                    }
                }

                return result.ForwardingHandler;
            } 
            finally
            {
                if (lockIsTaken)
                {
                    Monitor.Exit(forwardingHandlers);
                }
            }

        }
        
        /// <summary>
        /// The closure captures only the WeakReference, so the event source's invocation list never
        /// holds the subscriber strongly.
        /// </summary>
        private static EventHandler<T> CreateForwardingHandler<T>(EventHandler<T> handler)
        {
            // We hold onto the handler in a WeakReference to avoid the forwarding handler artificially keeping
            // the original target alive.
            var weakRef = new WeakReference<EventHandler<T>>(handler);
            return (sender, args) =>
            {
                if (weakRef.TryGetTarget(out var target))
                {
                    target(sender, args);
                }
            };
        }

        /// <summary>
        /// The parameter is typed object to match the shared factory call. The cast assumes the
        /// argument is an EventHandler, which the non-generic AddHandler guarantees.
        /// </summary>
        private static EventHandler CreateForwardingHandler(object handler)
        {
            // We hold onto the handler in a WeakReference to avoid the forwarding handler artificially keeping
            // the original target alive.
            var weakRef = new WeakReference<EventHandler>((EventHandler)handler);
            return (sender, args) =>
            {

                if (weakRef.TryGetTarget(out var target))
                {
                    target(sender, args);
                }
            };
        }

        // This is an incredibly performance-costly approach, but it can't be helped. The more narrow the types for the handler
        // become, the faster the runtime to invoke the event becomes... unfortunately we don't know the exact type of Delegate to which
        // our handler is supposed to be cast until it begins execution, unless this Delegate-specific method is invoked.
        // Fortunately, LINQ Expressions make it very easy to do dynamic code generation, which makes the overhead induced at
        // runtime as small as possible. 
        private static Delegate CreateForwardingHandler<T>(T handler) where T : Delegate
        {
            // We hold onto the handler in a WeakReference to avoid the forwarding handler artificially keeping
            // the original target alive.
            var weakRef = new WeakReference<Delegate>(handler);

            // In essence, we are creating an anonymous method dynamically, like this:
            /* args => 
             * {  
             *      var weakref.TryGetTarget(out var tg);
             *      
             *      if (tg != null) (T)tg(args);
             * }
             */
            var @delegate = typeof(T);
            lock (_forwarderDelegateCache)
            {
                if (_forwarderDelegateCache.TryGetValue(@delegate, out var del))
                {
                    return ((Func<WeakReference<Delegate>, Delegate>)del)(weakRef);
                }
            }
            
            // The same ParameterExpressions serve as both the inner lambda's parameters and the
            // Invoke arguments. This forwards every argument unchanged and in order.
            var paramters = @delegate.GetMethod("Invoke").GetParameters().Select(param => Expression.Parameter(param.ParameterType, param.Name)).ToArray();
            var targetVar = Expression.Variable(typeof(Delegate));
            var weakRefParam = Expression.Parameter(typeof(WeakReference<Delegate>));

            // TryGetTarget writes into targetVar through its out parameter. The variable stays
            // null when the delegate has been collected, so the call is skipped.
            var block = Expression.Block(
                new[] { targetVar },
                Expression.Call(
                weakRefParam,
                nameof(WeakReference<Delegate>.TryGetTarget),
                Type.EmptyTypes,
                targetVar),
                Expression.IfThen(
                    Expression.ReferenceNotEqual(targetVar, Expression.Constant(null, typeof(Delegate))),
                    Expression.Invoke(
                        Expression.Convert(targetVar, typeof(T)),
                        paramters)));

            // The outer lambda takes a WeakReference and returns a new closure of type T bound to
            // it. Only this factory is cached per delegate type, so each later call costs one
            // invocation instead of a compile.
            var toReturn = Expression.Lambda<Func<WeakReference<Delegate>, Delegate>>(
                Expression.Lambda(
                    @delegate, 
                    block,
                    paramters),
                weakRefParam).Compile();

            // The cache lock is released while compiling. Two threads may compile the same
            // delegate type, and the last write wins. That is harmless because both compiled
            // factories behave the same.
            lock (_forwarderDelegateCache)
            {
                _forwarderDelegateCache[@delegate] = toReturn;
            }

            return toReturn(weakRef);
        }

        /// <summary>
        /// Entries in the CWT are ForwarderEntries since we need to count the number of times
        /// an associated key is used to produce a forwarding handler. (If a single
        /// forever-alive delegate is used to add 500 event handlers to events, then what are we going to do?
        /// Leak 500 duplicates in memory? That's stupid. Their pre-use counts are recorded so they can be released when
        /// no longer used- just like in a traditional stack.)
        /// </summary>
        private class ForwarderEntry
        {
            private int count;
            private Delegate forwardingHandler;

            public int Count
            {
                get
                {
                    return count;
                }
                set
                {
                    count = value;
                }
            }

            public Delegate ForwardingHandler
            {
                get
                {
                    return forwardingHandler;
                }
                set
                {
                    forwardingHandler = value;
                }
            }
        }
    }
}
