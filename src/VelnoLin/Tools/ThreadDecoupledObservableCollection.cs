using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Wraps an ObservableCollection and redirects its collection change notices to the thread of
    /// each listener. Property change notices are raised on the caller's thread.
    /// </summary>
    public class ThreadDecoupledObservableCollection<T> : INotifyCollectionChanged, INotifyPropertyChanged, IList<T>, IList, IReadOnlyList<T>
    {
        // Wraps an ObservableCollection
        private ObservableCollection<T> _collection;

        // Events to manage notifications between the threads
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        // Count property to get the number of items in the collection
        public int Count => _collection.Count;

        // Constructor accepting a List
        public ThreadDecoupledObservableCollection(List<T> list)
        {
            _collection = new ObservableCollection<T>(list);
            // Forwards notices from the inner list so that listeners see this wrapper as the
            // sender.
            _collection.CollectionChanged += OnCollectionChanged;
            ((INotifyPropertyChanged)_collection).PropertyChanged += OnPropertyChanged;
        }

        // Constructor accepting an IEnumerable
        public ThreadDecoupledObservableCollection(IEnumerable<T> collection)
        {
            // Copies the items, so later changes to the source sequence are not reflected here.
            _collection = new ObservableCollection<T>(collection);
            _collection.CollectionChanged += OnCollectionChanged;
            ((INotifyPropertyChanged)_collection).PropertyChanged += OnPropertyChanged;
        }

        // Indexer
        public T this[int index] { get => _collection[index]; set => _collection[index] = value; }

        // Get enumerator for iteration
        public IEnumerator<T> GetEnumerator()
        {
            return _collection.GetEnumerator();
        }

        // Adds an item to the collection
        public void Add(T item)
        {
            _collection.Add(item);
        }

        // Gets the index of a given item
        public int IndexOf(T item)
        {
            return _collection.IndexOf(item);
        }

        // Inserts an item at a given index
        public void Insert(int index, T item)
        {
            _collection.Insert(index, item);
        }

        // Removes an item at a given index
        public void RemoveAt(int index)
        {
            _collection.RemoveAt(index);
        }

        // Removes a specific item
        public bool Remove(T item)
        {
            return _collection.Remove(item);
        }

        // Clears the collection
        public void Clear()
        {
            _collection.Clear();
        }

        // Checks if the collection contains a given item
        public bool Contains(T item)
        {
            return _collection.Contains(item);
        }

        // Copies collection items to an array
        public void CopyTo(T[] array, int arrayIndex)
        {
            _collection.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Sorts the thread decoupled observable collection. Not thread safe.
        /// </summary>
        /// <param name="comparison">The comparison to sort by.</param>
        public void Sort(Comparison<T> comparison = null)
        {
            // Sorts a copy and then moves items in the live list toward it, so the wrapped
            // instance and its subscriptions stay the same.
            List<T> sortableList = new List<T>(_collection);

            // Without a comparison, List.Sort uses Comparer<T>.Default, so T must be comparable or
            // the call throws.
            if (comparison is null)
                sortableList.Sort();
            else
                sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                var oldIndex = i;
                // Scans forward from i, because every slot before i already holds its sorted item,
                // so only later slots can supply sortableList[i]. The bound stops at the last
                // slot, so the scan never indexes past the end.
                while (oldIndex < _collection.Count - 1 && !EqualityComparer<T>.Default.Equals(_collection[oldIndex], sortableList[i]))
                    oldIndex++;
                var newIndex = i;

                // Each Move raises a single Move notice on the wrapped list, so listeners see a
                // series of moves, not a reset. For example, sorting [3,1,2] gives Move(1,0),
                // which yields [1,3,2], then Move(2,1), which yields [1,2,3].
                if (oldIndex != newIndex)
                    _collection.Move(oldIndex, newIndex);
            }
        }

        // IList interface members
        int IList.Add(object value) => ((IList)_collection).Add(value);

        int IList.IndexOf(object value) => ((IList)_collection).IndexOf(value);

        bool IList.Contains(object value) => ((IList)_collection).Contains(value);

        void IList.Insert(int index, object value)
        {
            ((IList)_collection).Insert(index, value);
        }

        void IList.Remove(object value)
        {
            ((IList)_collection).Remove(value);
        }

        object IList.this[int index]
        {
            get => ((IList)_collection)[index];
            set
            {
                ((IList)_collection)[index] = value;
            }
        }

        bool IList.IsReadOnly => ((IList)_collection).IsReadOnly;
        bool IList.IsFixedSize => ((IList)_collection).IsFixedSize;


        // IEnumerable implementation
        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_collection).GetEnumerator();


        // ICollection implementation
        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_collection).CopyTo(array, index);
        }

        // Lock object for synchronization
        object ICollection.SyncRoot => ((ICollection)_collection).SyncRoot;
        bool ICollection.IsSynchronized => ((ICollection)_collection).IsSynchronized;

        // ICollection<T> implementation
        bool ICollection<T>.IsReadOnly => ((ICollection<T>)_collection).IsReadOnly;

        // Handler for collection changes
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Notify each subscriber on its own dispatcher thread, if subscribers exist
            Raise(CollectionChanged, eventArgs);
        }

        // Handler for property changes
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Invoke synchronously, if subscribers exist
            PropertyChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Delivers a notice to each subscriber. A subscriber whose target is a DispatcherObject is
        /// called on that object's thread, or skipped once that dispatcher has begun shutting down.
        /// </summary>
        private void Raise(NotifyCollectionChangedEventHandler handler, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (handler != null)
            {
                // Get a list of all subscribers
                Delegate[] subscribers = handler.GetInvocationList();

                // Splits a multicast handler into single delegates so that each listener is
                // checked against its own Target's thread. A lone delegate is handled directly
                // here.
                if (subscribers.Length == 1)
                {
                    if (handler.Target is DispatcherObject dispatcherObject)
                    {
                        // CheckAccess is true only on the thread that owns the DispatcherObject.
                        // Otherwise the call must be marshalled to that thread.
                        if (!dispatcherObject.CheckAccess())
                        {
                            // Subscriber belongs to another thread whose dispatcher is gone or shutting down
                            if (dispatcherObject.Dispatcher == null || dispatcherObject.Dispatcher.HasShutdownStarted)
                                return;

                            // Subscriber belongs to another thread, using dispatcher to invoke
                            dispatcherObject.Dispatcher.Invoke(handler, this, eventArgs);
                        }
                        else
                        {
                            handler(this, eventArgs);
                        }
                    }
                    else
                    {
                        // A target that is not a DispatcherObject has no thread affinity, so it is
                        // called on whichever thread made the change.
                        handler(this, eventArgs);
                    }
                }
                else
                {
                    for (int i = 0; i < subscribers.Length; i++)
                    {
                        Delegate subscriber = subscribers[i];
                        // Each delegate in the invocation list is a single delegate, so this
                        // recursion always takes the single-subscriber branch and is one level
                        // deep.
                        Raise((NotifyCollectionChangedEventHandler)subscriber, eventArgs);
                    }
                }
            }
        }
    }
}
