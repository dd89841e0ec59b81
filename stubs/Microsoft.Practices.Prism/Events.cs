// Stand-in for Prism 4's events (Microsoft.Practices.Prism.Events): EventBase, CompositePresentationEvent<T>,
// SubscriptionToken and ThreadOption, doing the real work: publishing calls every live subscriber whose filter passes,
// on the publisher's thread, the UI thread or a pool thread as the subscription asks. The UI thread is the
// SynchronizationContext of the subscribing thread (or of the thread that created the event); with none, the call
// runs on the publisher's thread. Without keepSubscriberReferenceAlive the action and the filter are held weakly, and
// a subscription whose target was collected is dropped. Subscribe takes the thread option as any enum whose value is
// named like ThreadOption's (the code passes its own FenterixThreadOption).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>Identifies one subscription; disposing it unsubscribes.</summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid _token = Guid.NewGuid();
        private Action<SubscriptionToken> _unsubscribeAction;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            _unsubscribeAction = unsubscribeAction;
        }

        public bool Equals(SubscriptionToken other) => other != null && _token == other._token;

        public override bool Equals(object obj) => Equals(obj as SubscriptionToken);

        public override int GetHashCode() => _token.GetHashCode();

        public void Dispose()
        {
            _unsubscribeAction?.Invoke(this);
            _unsubscribeAction = null;
        }
    }

    /// <summary>Holds the subscriptions of one event.</summary>
    public abstract class EventBase
    {
        private readonly List<ISubscription> _subscriptions = new List<ISubscription>();

        internal interface ISubscription
        {
            SubscriptionToken Token { get; set; }

            /// <summary>The call that delivers a payload, or null once the subscriber is gone.</summary>
            Action<object> GetExecutionStrategy();
        }

        internal SubscriptionToken InternalSubscribe(ISubscription subscription)
        {
            subscription.Token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        internal IEnumerable<ISubscription> Subscriptions
        {
            get
            {
                lock (_subscriptions)
                {
                    return _subscriptions.ToList();
                }
            }
        }

        internal void InternalPublish(object payload)
        {
            var strategies = new List<Action<object>>();
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions.ToList())
                {
                    var strategy = subscription.GetExecutionStrategy();
                    if (strategy == null)
                    {
                        _subscriptions.Remove(subscription);
                    }
                    else
                    {
                        strategies.Add(strategy);
                    }
                }
            }

            // Called outside the lock, so a subscriber may subscribe or unsubscribe while it handles the event.
            strategies.ForEach(strategy => strategy(payload));
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(subscription => subscription.Token.Equals(token));
            }
        }
    }

    /// <summary>An event with a payload of type TPayload.</summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public SubscriptionToken Subscribe(Action<TPayload> action, Enum threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, Enum threadOption, bool keepSubscriberReferenceAlive) =>
            Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, Enum threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // By name; a caller's enum may name a value under another name too (its ToString then gives either), so
            // an unknown name goes by the value.
            var option = Enum.TryParse(threadOption.ToString(), out ThreadOption named) ? named : (ThreadOption)Convert.ToInt32(threadOption);
            var context = option == ThreadOption.UIThread ? SynchronizationContext.Current ?? _uiContext : null;
            return InternalSubscribe(new Subscription(action, filter, keepSubscriberReferenceAlive, option, context));
        }

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public virtual bool Contains(Action<TPayload> subscriber) =>
            Subscriptions.OfType<Subscription>().Any(subscription => subscriber.Equals(subscription.Action));

        private sealed class Subscription : ISubscription
        {
            private readonly DelegateReference _action;
            private readonly DelegateReference _filter;
            private readonly ThreadOption _option;
            private readonly SynchronizationContext _context;

            internal Subscription(Action<TPayload> action, Predicate<TPayload> filter, bool keepAlive, ThreadOption option, SynchronizationContext context)
            {
                _action = new DelegateReference(action, keepAlive);
                _filter = filter == null ? null : new DelegateReference(filter, keepAlive);
                _option = option;
                _context = context;
            }

            public SubscriptionToken Token { get; set; }

            internal Action<TPayload> Action => (Action<TPayload>)_action.Target;

            public Action<object> GetExecutionStrategy()
            {
                var action = Action;
                var filter = (Predicate<TPayload>)_filter?.Target;
                if (action == null || (_filter != null && filter == null))
                {
                    return null;
                }

                return payload =>
                {
                    var argument = (TPayload)payload;
                    if (filter != null && !filter(argument))
                    {
                        return;
                    }

                    switch (_option)
                    {
                        case ThreadOption.UIThread when _context != null:
                            _context.Post(state => action(argument), null);
                            break;
                        case ThreadOption.BackgroundThread:
                            ThreadPool.QueueUserWorkItem(state => action(argument));
                            break;
                        default:
                            action(argument);
                            break;
                    }
                };
            }
        }
    }

    /// <summary>A delegate held strongly, or weakly through its target so that the subscriber can be collected.</summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate _strong;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        internal DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || @delegate.Target == null)
            {
                _strong = @delegate;
            }
            else
            {
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        internal Delegate Target
        {
            get
            {
                if (_strong != null)
                {
                    return _strong;
                }

                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
