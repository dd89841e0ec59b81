using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using VelnoLin.Tools.Extensions;


namespace VelnoLin.Shell.Contracts.Workflow
{
    /// <summary>
    /// http://stackoverflow.com/questions/670577/observablecollection-doesnt-support-addrange-method-so-i-get-notified-for-each
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class ObservableCollectionMultiThreaded<T> : ObservableCollection<T>
    {
        #region Constructors

        public ObservableCollectionMultiThreaded()
            : base()
        {
        }

        public ObservableCollectionMultiThreaded(IEnumerable<T> items) : base(items)
        {
        }

        public ObservableCollectionMultiThreaded(List<T> items) : base(items)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Public override event that informs listeners (most typically the internal .NET controls)
        ///  of a change in the collection. This one is overriden here because we
        ///  capture it and process it on the dispatcher thread of each handler before
        ///  permitting the installed handlers to be invoked.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Add a range of items to the collection
        /// </summary>
        /// <param name="collection">Items to be added</param>
        public void AddRange(IEnumerable<T> collection)
        {
            // The input is copied first so it is walked only once and the event carries a fixed
            // list. For example, 3 items added to 5 give a start index of 5.
            var oldItems = collection.ToList();
            var startingIndex = Items.Count;
            AddItemsWithoutNotifyCollectionChangedToIncreasePerformance(oldItems);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList) oldItems, startingIndex));
            // Raises Count once for the whole batch, since items were put straight into the inner
            // list and the base class never raised it for them.
            OnPropertyChanged(new PropertyChangedEventArgs(((Expression<Func<int>>) (() => Count)).GetPropertyName()));
        }

        /// <summary>
        /// Remove a range of items to the collection
        /// </summary>
        /// <param name="collection">Items to be removed</param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            var oldItems = collection.ToList();
            RemoveItemsWithoutNotifyCollectionChangedToIncreasePerformance(oldItems);
            // Listeners get a reset, so bound views reload the whole collection after the removal.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged(new PropertyChangedEventArgs(((Expression<Func<int>>) (() => Count)).GetPropertyName()));
        }

        #endregion

        #region Protected Methods

        protected new IList<T> Items
        {
            get { return base.Items; }
        }

        /// <summary>
        /// This replaces the base notification, so only handlers added through the event declared
        /// here are called.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Inside this block, handlers that change the collection make the base class throw
            // instead of nesting changes during notification.
            using (BlockReentrancy())
            {
                var eventHandler = CollectionChanged;
                if (eventHandler == null)
                    return;
                // Each handler is sent on its own, so listeners on different threads each get the
                // event on their own thread.
                foreach (NotifyCollectionChangedEventHandler multicastDelegate in eventHandler.GetInvocationList())
                {
                    var dispatcherObject = multicastDelegate.Target as DispatcherObject;
                    if (dispatcherObject != null)
                    {
                        if (dispatcherObject.CheckAccess())
                        {
                            multicastDelegate.Invoke(this, e);
                        }
                        else
                        {
                            // A handler owned by another UI thread runs there synchronously at
                            // Send priority, so this call waits until that handler returns.
                            dispatcherObject.Dispatcher.Invoke(DispatcherPriority.Send, multicastDelegate, this, e);
                        }
                    }
                    else
                    {
                        // A handler whose target is not a DispatcherObject, including a static
                        // one, runs on the application's main dispatcher, so an Application must
                        // exist.
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, multicastDelegate, this, e);
                    }
                }
            }
        }

        /// <summary>
        /// Useful for catching <b><i>thread safety bugs in debug mode</i></b> 
        /// from invalid multi-thread additions/removals directly to the underlying controls.
        /// </summary>
        /// <param name="prefix">Text prefix to put out before the information about the collection change.</param>
        /// <param name="e">Standard NotifyCollectionChangedEventArgs</param>
        private static void DebugOutput(string prefix, NotifyCollectionChangedEventArgs e)
        {
            Console.Write(prefix + e.Action);

            if (e.NewItems != null)
                Console.Write(" New: " + e.NewItems.Count + " (" + (e.NewItems.Count > 0 ? e.NewItems[0] : string.Empty) + ") ");
            if (e.OldItems != null)
                Console.Write(" Old: " + e.OldItems.Count + " (" + (e.OldItems.Count > 0 ? e.OldItems[0] : string.Empty) + ") ");
            Console.WriteLine();
        }

        /// <summary>
        /// Add a list of items to the collection without private Notification
        /// </summary>
        /// <param name="list"></param>
        private void AddItemsWithoutNotifyCollectionChangedToIncreasePerformance(IEnumerable<T> list)
        {
            // Writing to the inner list skips the per-item events, leaving this method's caller to
            // announce the change.
            Items.AddRange(list);
        }

        /// <summary>
        /// Remove a list of items from the collection without private Notification
        /// </summary>
        /// <param name="list"></param>
        private void RemoveItemsWithoutNotifyCollectionChangedToIncreasePerformance(IEnumerable<T> list)
        {
            // Remove drops only the first equal match and skips missing items.
            list.ForEach(e => Items.Remove(e));
        }
        #endregion
    }
}
