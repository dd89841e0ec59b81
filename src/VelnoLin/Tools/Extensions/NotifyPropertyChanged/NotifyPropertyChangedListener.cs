using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
    /// <inheritdoc />
    public class NotifyPropertyChangedListener : INotifyPropertyChangedListener, INotifyPropertyChangedListenerAttachOnly
    {
        private readonly object _lock;
        private readonly List<NotifyPropertyChangedInfo> _dataStore;
        private readonly WeakEventHandler<System.ComponentModel.PropertyChangedEventArgs> _timerElapsedHandler;

        /// <summary>
        /// Creates an INotifyPropertyChangedListener instance.
        /// </summary>
        public NotifyPropertyChangedListener()
        {
            _lock = new object();
            _dataStore = new List<NotifyPropertyChangedInfo>();
            // A single handler instance is shared by every watched element. Unsubscribing
            // therefore needs this exact delegate, which is why it is kept in a field.
            _timerElapsedHandler = new WeakEventHandler<System.ComponentModel.PropertyChangedEventArgs>(OnPropertyChanged);
        }

        /// <inheritdoc />
        public void Attach<TProperty>(System.ComponentModel.INotifyPropertyChanged element, System.Linq.Expressions.Expression<Func<TProperty>> propertyExpression, Action action) => Attach(propertyExpression.GetPropertyName(), action, element);

        /// <inheritdoc />
        public void Attach<TOwner, TProperty>(TOwner element, System.Linq.Expressions.Expression<Func<TOwner, TProperty>> propertyExpression, Action action) where TOwner : System.ComponentModel.INotifyPropertyChanged => Attach(propertyExpression.GetPropertyName(), action, element);

        /// <inheritdoc />
        public void Detach(System.ComponentModel.INotifyPropertyChanged element) => LockWeakReferences(() =>
        {
            if (element == null) return;

            // An element that was never attached is left alone, so its existing PropertyChanged
            // subscribers are not touched.
            if (!IsElementInDataStore(element)) return;

            element.PropertyChanged -= _timerElapsedHandler.Handler;

            // Along with the element's own entries, this also removes entries whose targets have
            // already been freed, pruning the store on every detach.
            var notifyPropertyChangedInfos = _dataStore.Where(notifyPropertyChangedInfo => !notifyPropertyChangedInfo.Source.IsAlive || notifyPropertyChangedInfo.Source.Target == element).ToList();
            notifyPropertyChangedInfos.ForEach(notifyPropertyChangedInfo => _dataStore.Remove(notifyPropertyChangedInfo));
        });

        /// <inheritdoc />
        public void DetachAll() => LockWeakReferences(() =>
        {
            // Freed targets come back as null and are skipped. Distinct ensures each live element
            // is unsubscribed only once, because one element can own many entries.
            var targets = _dataStore.Select(info => info.Source.Target).Where(target => target != null).Distinct();
            targets.ForEach(target => target.PropertyChanged -= _timerElapsedHandler.Handler);

            _dataStore.Clear();
        });

        /// <summary>
        /// Locks the weak references such that we can be sure we know which references are still safe.
        /// </summary>
        /// <param name="action">The action to perform inside the lock.</param>
        private void LockWeakReferences(Action action)
        {
            // Every public entry point runs under this one lock, so registrations are never added,
            // removed or read concurrently. Each stored entry is pinned for the duration of the
            // action, so a target that is alive when the action starts cannot be freed partway
            // through it.
            lock (_lock)
            {
                var notifyPropertyChangedInfos = _dataStore.ToList();
                notifyPropertyChangedInfos.ForEach(notifyPropertyChangedInfo => notifyPropertyChangedInfo.Pin());

                try { action.Invoke(); }
                finally { notifyPropertyChangedInfos.ForEach(notifyPropertyChangedInfo => notifyPropertyChangedInfo.Unpin()); }
            }
        }

        /// <summary>
        /// Executes all actions passed into the method.
        /// </summary>
        /// <param name="actions">The actions to execute.</param>
        private static void ExecuteActions(IEnumerable<Action> actions)
        {
            // A null sequence means there is nothing to run.
            if (actions == null) return;

            foreach (var action in actions)
            {
                action();
            }
        }

        /// <summary>
        /// Attach the supplied action to a property changed watcher.
        /// </summary>
        /// <param name="propertyName">The name of the property to watch.</param>
        /// <param name="action">The action to invoke when the property has changed.</param>
        /// <param name="element">The UI element to watch.</param>
        private void Attach(string propertyName, Action action, System.ComponentModel.INotifyPropertyChanged element)
        {
            // These checks run before the lock is taken, so invalid arguments fail without
            // touching the store.
            Assertion.NotNull(action, () => action);
            Assertion.NotNull(element, () => element);
            Assertion.NotNullOrEmpty(propertyName, () => propertyName);

            LockWeakReferences(() =>
            {
                // The shared handler is subscribed only when the element has no entries yet. Later
                // registrations just add an entry, so each element carries one subscription
                // however many properties or actions are attached. Attaching the same property and
                // action twice stores two entries, and the action then runs twice per change.
                if (IsElementInDataStore(element))
                    UpdateSubject(element, propertyName, action);
                else
                    AddNewSubject(element, propertyName, action);
            });
        }

        /// <summary>
        /// Triggers when a property has changed, executes any actions associated with the propert that has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var actions = new List<Action>();

            LockWeakReferences(() =>
            {
                // Sender is matched by reference against each weak target. Entries whose target
                // has been freed yield null, so they never match a live sender.
                var notifyPropertyChangedInfos = _dataStore.Where(notifyPropertyChangedInfo => notifyPropertyChangedInfo.Source.Target == sender && notifyPropertyChangedInfo.PropertyName == e.PropertyName);
                // The actions are copied out while the lock is held and run only after it is
                // released. A callback can therefore call Attach or Detach on this listener
                // without altering the list being enumerated.
                actions = notifyPropertyChangedInfos.Select(info => info.Handler).ToList();
            });

            ExecuteActions(actions);
        }

        /// <summary>
        /// Adds an item to the data store.
        /// </summary>
        /// <param name="subject">The subject being watched for events.</param>
        /// <param name="propertyName">The name of the property being watched.</param>
        /// <param name="action">The action to execute.</param>
        private void AddNewSubject(System.ComponentModel.INotifyPropertyChanged subject,string propertyName, Action action)
        {
            _dataStore.Add(new NotifyPropertyChangedInfo(subject, propertyName, action));
            subject.PropertyChanged += _timerElapsedHandler.Handler;
        }

        private void UpdateSubject(System.ComponentModel.INotifyPropertyChanged subject, string propertyName, Action action)
        {
            _dataStore.Add(new NotifyPropertyChangedInfo(subject, propertyName, action));
        }

        /// <summary>
        /// Checks if the element is currently in our data store.
        /// </summary>
        /// <param name="element">The element the check for.</param>
        /// <returns>True if the element is in our data store, else false.</returns>
        private bool IsElementInDataStore(System.ComponentModel.INotifyPropertyChanged element) => _dataStore.Any(notifyPropertyChangedInfo => notifyPropertyChangedInfo.Source.Target == element);
    }
}
