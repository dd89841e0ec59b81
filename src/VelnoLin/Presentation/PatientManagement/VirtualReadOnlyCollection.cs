/*
 * Shows a provider's rows as a read-only list whose presentation items are built only when read.
 * The indexer asks the factory for one item per row index, caches it by weak reference and
 * attaches the provider's row data on every read, so rows nothing else holds can be collected.
 * Provider change events are moved onto the UI dispatcher when needed and turned into Add, Remove
 * or Reset notifications. All of them except Add are wrapped in BeforeCollectionReset and
 * AfterCollectionReset. Count stays zero until LoadCountAsync or a reset reads it from the
 * provider.
 */
namespace VelnoLin.Presentation.PatientManagement
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Threading.Tasks;

    using VelnoLin.Business.PatientManagement;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts.Notifications;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using VelnoLin.Tools.Properties;

    /// <summary>
    /// Every mutating member throws NotSupportedException, including those reached through IList,
    /// and CopyTo throws as well.
    /// </summary>
    public sealed class VirtualReadOnlyCollection<TListDataType, TDataListPresentationItem> : IList<TDataListPresentationItem>, IReadOnlyList<TDataListPresentationItem>, IList, INotifyCollectionChanged
        where TDataListPresentationItem : class, IDataListPresentationItem<TListDataType>
    {
        private readonly IListDataProvider<TListDataType> _listDataProvider;

        private readonly IDataListPresentationItemFactory<TDataListPresentationItem> _dataListPresentationItemFactory;

        /// <summary>
        /// Keyed by row index. An entry whose target was collected stays until its index is read
        /// again or an add or remove clears the cache.
        /// </summary>
        private readonly Dictionary<int, WeakReference<TDataListPresentationItem>> _presentationItems;

        public VirtualReadOnlyCollection(IListDataProvider<TListDataType> listDataProvider, IDataListPresentationItemFactory<TDataListPresentationItem> dataListPresentationItemFactory, IUIDispatcherContext dispatcher)
        {
            Assertion.NotNull(listDataProvider, () => listDataProvider);
            Assertion.NotNull(dataListPresentationItemFactory, () => dataListPresentationItemFactory);

            this.Dispatcher = dispatcher;
            this._dataListPresentationItemFactory = dataListPresentationItemFactory;
            this._listDataProvider = listDataProvider;
            this._listDataProvider.CollectionChanged += this.HandleCollectionChanged;
            this._presentationItems = new Dictionary<int, WeakReference<TDataListPresentationItem>>();
        }

        public event EventHandler<AfterCollectionResetEventArgs> AfterCollectionReset;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<EventArgs> BeforeCollectionReset;

        public IUIDispatcherContext Dispatcher { get; }

        public bool IsSynchronized => false;

        public int Count { get; private set; }

        public bool IsReadOnly => true;

        public bool IsFixedSize => false;

        public object SyncRoot { get; } = new object();

        /// <summary>
        /// Example: reading 5 with no live entry calls Create(5), caches it under 5 and attaches
        /// TryGetDataAt(5). A later read while it lives returns the same object with data attached
        /// again, so it shows the current row. The index is not checked against Count.
        /// </summary>
        public TDataListPresentationItem this[int index]
        {
            get
            {
                TDataListPresentationItem item;

                if (this._presentationItems.ContainsKey(index))
                {
                    if (this._presentationItems[index].TryGetTarget(out item))
                    {
                        item.AttachData(this._listDataProvider.TryGetDataAt(index));
                        return item;
                    }
                    else
                    {
                        this._presentationItems.Remove(index);
                    }
                }

                item = this._dataListPresentationItemFactory.Create(index);
                this._presentationItems[index] = new WeakReference<TDataListPresentationItem>(item);

                item.AttachData(this._listDataProvider.TryGetDataAt(index));

                return item;
            }

            set => throw new NotSupportedException(ExceptionResources.ReadOnlyCollection);
        }

        object IList.this[int index]
        {
            get => this[index];

            set => this[index] = value as TDataListPresentationItem;
        }

        /// <summary>
        /// Goes through the indexer for every index below Count, so enumerating builds or refreshes
        /// an item per row.
        /// </summary>
        public IEnumerator<TDataListPresentationItem> GetEnumerator()
        {
            for (var loop = 0; loop < this.Count; loop++)
            {
                yield return this[loop];
            }
        }

        public void Add(TDataListPresentationItem item) => throw new NotSupportedException(ExceptionResources.ReadOnlyCollection);

        public void Clear() => throw new NotSupportedException(ExceptionResources.ReadOnlyCollection);

        /// <summary>
        /// Decided by the item's Index alone: any item whose index has a cache entry counts, even
        /// if that entry's target was collected or is another object.
        /// </summary>
        public bool Contains(TDataListPresentationItem item) => this._presentationItems.ContainsKey(item.Index);

        public void CopyTo(TDataListPresentationItem[] array, int arrayIndex) => throw new NotSupportedException(ExceptionResources.MethodNotSupportedByImplementation);

        public bool Remove(TDataListPresentationItem item) => throw new NotSupportedException(ExceptionResources.ReadOnlyCollection);

        /// <summary>
        /// Returns the item's own Index without checking that it belongs here or lies below Count.
        /// </summary>
        public int IndexOf(TDataListPresentationItem item) => item.Index;

        public void Insert(int index, TDataListPresentationItem item) => throw new NotSupportedException(ExceptionResources.ReadOnlyCollection);

        public void RemoveAt(int index) => throw new NotSupportedException(ExceptionResources.ReadOnlyCollection);

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        void ICollection.CopyTo(Array array, int index) => throw new NotSupportedException(ExceptionResources.MethodNotSupportedByImplementation);

        int IList.Add(object value) => throw new NotSupportedException(ExceptionResources.ReadOnlyCollection);

        bool IList.Contains(object value) => this.Contains(value as TDataListPresentationItem);

        int IList.IndexOf(object value) => this.IndexOf(value as TDataListPresentationItem);

        void IList.Insert(int index, object value) => this.Insert(index, value as TDataListPresentationItem);

        void IList.Remove(object value) => this.Remove(value as TDataListPresentationItem);

        private void OnDataChanged(PatientCollectionChangedEventArgs eventArgs)
        {
            // Each action has its own check; Move, Add, Remove and Reset are handled, and any
            // other action, such as Replace, raises nothing. Move becomes a removal at the old
            // index and then an addition at the new one.
            if (eventArgs.NotifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Move)
            {
                this.BeforeCollectionReset?.Invoke(this, new EventArgs());

                this.RaiseCollectionItemRemoved(eventArgs.NotifyCollectionChangedEventArgs.OldStartingIndex, eventArgs.NotifyCollectionChangedEventArgs.OldItems);
                this.RaiseCollectionItemAdded(eventArgs.NotifyCollectionChangedEventArgs.NewStartingIndex, eventArgs.NotifyCollectionChangedEventArgs.NewItems);

                this.AfterCollectionReset?.Invoke(this, new AfterCollectionResetEventArgs(EnumPatientListSelectionAction.SelectPatient));
            }

            if (eventArgs.NotifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                this.RaiseCollectionItemAdded(eventArgs.NotifyCollectionChangedEventArgs.NewStartingIndex, eventArgs.NotifyCollectionChangedEventArgs.NewItems);
            }

            if (eventArgs.NotifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                this.BeforeCollectionReset?.Invoke(this, new EventArgs());

                this.RaiseCollectionItemRemoved(eventArgs.NotifyCollectionChangedEventArgs.OldStartingIndex, eventArgs.NotifyCollectionChangedEventArgs.OldItems);

                this.AfterCollectionReset?.Invoke(this, new AfterCollectionResetEventArgs(EnumPatientListSelectionAction.SelectPatient));
            }

            if (eventArgs.NotifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                // Count comes from the provider before anything is raised, so handlers see the new
                // size. Live cached items are reset and kept, not dropped.
                this.Count = this._listDataProvider.Count;

                this.BeforeCollectionReset?.Invoke(this, new EventArgs());
                this._presentationItems.Values.ForEach(
                    weakReference =>
                        {
                            if (weakReference.TryGetTarget(out var presentationItem))
                            {
                                presentationItem.Reset();
                            }
                        });

                var notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                this.CollectionChanged?.Invoke(this, notifyCollectionChangedEventArgs);

                this.AfterCollectionReset?.Invoke(this, new AfterCollectionResetEventArgs(eventArgs.SelectFirstItemInList ? EnumPatientListSelectionAction.SelectFirstItemInList : EnumPatientListSelectionAction.SelectPatient));
            }
        }

        private void RaiseCollectionItemAdded(int newStartingIndex, IList newItems)
        {
            var items = new List<TDataListPresentationItem>();
            var index = newStartingIndex;

            // Any cached index may shift after an insert, so the whole cache is dropped. Items
            // built below get data only when the indexer next reads them. Example: adding two rows
            // at 3 with Count 10 caches new items for 3 and 4 only and makes Count 12.
            this._presentationItems.Clear();

            foreach (TListDataType item in newItems)
            {
                var presentationItem = this._dataListPresentationItemFactory.Create(index);
                this._presentationItems[index] = new WeakReference<TDataListPresentationItem>(presentationItem);
                items.Add(presentationItem);

                index++;
            }

            // Count changes before CollectionChanged is raised, so handlers see the new rows
            // within Count.
            this.Count += newItems.Count;

            var notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, newStartingIndex);
            this.CollectionChanged?.Invoke(this, notifyCollectionChangedEventArgs);
        }

        private void RaiseCollectionItemRemoved(int oldStartingIndex, IList oldItems)
        {
            var items = new List<TDataListPresentationItem>();
            var index = oldStartingIndex;

            // The Remove notification carries newly built items at the old indexes, not the
            // objects readers got before. Example: removing two rows at 4 from 12 caches items for
            // 4 and 5 and leaves Count at 10.
            this._presentationItems.Clear();

            foreach (TListDataType item in oldItems)
            {
                var presentationItem = this._dataListPresentationItemFactory.Create(index);
                this._presentationItems[index] = new WeakReference<TDataListPresentationItem>(presentationItem);
                items.Add(presentationItem);

                index++;
            }

            this.Count -= oldItems.Count;

            var notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, oldStartingIndex);
            this.CollectionChanged?.Invoke(this, notifyCollectionChangedEventArgs);
        }

        private void HandleCollectionChanged(object sender, PatientCollectionChangedEventArgs eventArgs)
        {
            // Events from any object other than this collection's provider are ignored.
            if (sender != this._listDataProvider)
            {
                return;
            }

            // The change runs inline when there is no dispatcher or no dispatch is required.
            // Otherwise it is queued, so Count and the notifications lag behind the provider until
            // the queued call runs.
            if (this.Dispatcher == null || !this.Dispatcher.IsDispatchRequired)
            {
                this.OnDataChanged(eventArgs);
            }
            else
            {
                this.Dispatcher.BeginInvoke(() => this.OnDataChanged(eventArgs));
            }
        }

        public async Task LoadCountAsync()
        {
            // After construction, Count stays zero until this await completes.
            await this._listDataProvider.InitializeAsync();
            this.Count = this._listDataProvider.Count;
        }

        /// <summary>
        /// Always requests SelectFirstItemInList. Unlike a provider reset, cached items are not
        /// reset and get fresh data on their next read. Being async void, it cannot be awaited, so
        /// its events fire only after the provider has initialized.
        /// </summary>
        public async void Reset()
        {
            await this.LoadCountAsync();

            this.BeforeCollectionReset?.Invoke(this, new EventArgs());
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            this.AfterCollectionReset?.Invoke(this, new AfterCollectionResetEventArgs(EnumPatientListSelectionAction.SelectFirstItemInList));
        }
    }

    /// <summary>
    /// Passed to AfterCollectionReset handlers. SelectFirstItemInList follows Reset() and provider
    /// resets flagged SelectFirstItemInList; SelectPatient follows moves, removals and unflagged
    /// resets.
    /// </summary>
    public enum EnumPatientListSelectionAction
    {
        SelectPatient = 0,

        SelectFirstItemInList = 1
    }
}
