using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using VelnoLin.Tools.Data;

namespace VelnoLin.Tools.Virtualization;

/// <summary>
/// A virtualized collection of items backed by a data provider with a cache.
/// </summary>
/// <typeparam name="TItem"></typeparam>
public sealed class VirtualizedSlidingCacheCollection<TItem> : IList, INotifyCollectionChanged, IDisposable
{
    private readonly Dictionary<int, WeakReference<IVirtualItem<TItem>>> _itemPool;
    private readonly Stopwatch _lastItemPoolCleanup;
    private readonly Dictionary<int, IVirtualItem<TItem>> _realizedItems;
    private readonly VirtualItemFactoryDelegate<TItem> _virtualItemFactory;
    private int _lastPublishedCount;

    /// <summary>
    /// The cache backing this collection.
    /// </summary>
    public SlidingCache<TItem> Cache { get; }

    /// <summary>
    /// <inheritdoc cref="SlidingCache{TItem}.ExpandSize"/>
    /// </summary>
    public int ExpandSize { get => Cache.ExpandSize; set => Cache.ExpandSize = value; }

    /// <summary>
    /// <inheritdoc cref="SlidingCache{TItem}.Threshold"/>
    /// </summary>
    public int Threshold { get => Cache.Threshold; set => Cache.Threshold = value; }

    /// <summary>
    /// <inheritdoc cref="IList.this[int]" />
    /// </summary>
    public IVirtualItem<TItem> this[int index] => GetVirtualItem(index);

    /// <summary>
    /// Fires whenever the cache is being synchronized.
    /// </summary>
    public event EventHandler<VirtualSlidingSlidingCacheCollectionUpdateEventArgs> Updated;

    /// <summary>
    /// Fires when the collection goes to sync with its data source.
    /// </summary>
    public event EventHandler<VirtualSlidingSlidingCacheCollectionUpdateEventArgs> Updating;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    /// <summary>
    /// Create a new instance.
    /// </summary>
    public VirtualizedSlidingCacheCollection(Data.IDataProvider<TItem> dataProvider)
    {
        _itemPool = new Dictionary<int, WeakReference<IVirtualItem<TItem>>>();
        _lastItemPoolCleanup = new Stopwatch();
        _realizedItems = new Dictionary<int, IVirtualItem<TItem>>();
        _virtualItemFactory = DefaultVirtualItemFactory;
        // -1 is never a real count, so the first Synchronize always publishes, even when the cache
        // reports 0 items.
        _lastPublishedCount = -1;

        _lastItemPoolCleanup.Start();

        Cache = new SlidingCache<TItem>(dataProvider);
        Cache.Updated += OnCacheUpdated;
    }

    /// <summary>
    /// Create a new instance.
    /// </summary>
    public VirtualizedSlidingCacheCollection(Data.IDataProvider<TItem> dataProvider, VirtualItemFactoryDelegate<TItem> virtualItemFactory) : this(dataProvider)
    {
        _virtualItemFactory = virtualItemFactory;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Only the cache subscription and the cache itself are released here; pooled and realized
        // items are left as they are.
        if (Cache != null)
        {
            Cache.Updated -= OnCacheUpdated;
            Cache.Dispose();
        }
    }

    /// <summary>
    /// <inheritdoc cref="SlidingCache{TItem}.IsCached(int,int)"/>
    /// </summary>
    public bool IsCached(int start, int count)
    {
        return Cache.IsCached(start, count);
    }

    /// <summary>
    /// <inheritdoc cref="SlidingCache{TItem}.SelectWindowAsync(int,int,CancellationToken)"/>
    /// </summary>
    public Task SelectWindowAsync(int index, int count, CancellationToken cancellationToken = default)
    {
        return  Cache.SelectWindowAsync(index, count, cancellationToken);
    }

    /// <summary>
    /// Removes all cached items asynchronously.
    /// </summary>
    /// <param name="refresh"></param>
    /// <param name="silent">Whether to skip synchronizing right after invalidating.</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public Task InvalidateAsync(bool refresh, bool silent = false, CancellationToken cancellationToken = default)
    {
        // Synchronize runs right away and does not wait for the invalidation task, so it publishes
        // whatever count the cache reports at that moment.
        var task = Cache.InvalidateAsync(refresh, cancellationToken);

        if (!silent)
            Synchronize();

        return task;
    }

    /// <summary>
    /// Re-synchronizes the collection against its dependent data source.
    /// </summary>
    /// <remarks>
    /// This only forces a refresh of the control's content, not its un/realized items. <see cref="VirtualItem{TData}"/>s have
    /// events that can be used to force them to refresh.
    /// </remarks>
    /// <param name="silent">Whether to skip synchronizing right after invalidating.</param>
    /// <returns></returns>
    public void Invalidate(bool silent = false)
    {
        Cache.Invalidate();

        if (!silent)
            Synchronize();
    }

    /// <summary>
    /// Re-synchronizes the collection against its dependent data source.
    /// </summary>
    /// <remarks>
    /// This only forces a refresh of the control's content, not its un/realized items. <see cref="VirtualItem{TData}"/>s have
    /// events that can be used to force them to refresh.
    /// </remarks>
    /// <param name="force">Whether to force a count update by dispatching a <see cref="NotifyCollectionChangedAction.Reset"/> event.</param>
    /// <returns></returns>
    public void Synchronize(bool force = false)
    {
        // Taken once so that the dispatcher lookup and the Reset go to the same set of handlers,
        // even if subscribers change meanwhile.
        var collectionChangedHandler = CollectionChanged;

        // WPF will throw exceptions if we don't act on the collection from the same thread it was instantiated. This will find
        // the dispatcher for the bound control and ensure we can alter the bound collection.
        var handlers = collectionChangedHandler?.GetInvocationList();
        var controlDispatchers = handlers?.Where(handler => handler.Target is DispatcherObject)
            .Select(handler => ((DispatcherObject)handler.Target).Dispatcher)
            .Distinct()
            .ToArray();

        // Only one dispatcher can be marshalled to; handlers whose targets are not
        // DispatcherObjects add no dispatcher and are invoked on the calling thread.
        if (controlDispatchers?.Length > 1)
            throw new InvalidOperationException("WPF controls from different UI threads attached to the same collection are not supported.");

        Dispatcher controlDispatcher = controlDispatchers?.SingleOrDefault();

        // A negative total from the cache is treated as empty, so the view is never handed a
        // negative count.
        var actualCount = Math.Max(0, Cache.TotalAvailableCount);

        void UpdateControlCount()
        {
            // Recorded before raising Reset so that Count, read back by the view while it handles
            // the event, already returns the new value.
            _lastPublishedCount = actualCount;

            if (collectionChangedHandler == null)
                return;

            // It's much more expensive to manage changes by index while scrolling than it is to
            // just invalidate the entire list and re-paint.
            collectionChangedHandler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        // Don't waste resources updating to the same count twice.
        if (force || _lastPublishedCount != actualCount)
        {
            // Not all WPF consumers will use a control.
            if (controlDispatcher != null && !controlDispatcher.CheckAccess())
                controlDispatcher.Invoke(UpdateControlCount);
            else
                UpdateControlCount();
        }

        // Refresh realized items.
        Update();
    }

    /// <summary>
    /// Gets an item from the cache without altering it.
    /// </summary>
    private TItem TryGetFromCache(int index)
    {
        Cache.TryGet(index, out var value);
        return value;
    }

    /// <summary>
    /// Tells all realized items to fetch their updated copy of their index-specific data.
    /// </summary>
    internal void Update()
    {
        bool lockWasTaken = false;
        IVirtualItem<TItem>[] realizedItems;

        try
        {
            Monitor.Enter(_realizedItems, ref lockWasTaken);
            
            // Copied under the lock and notified outside it, so an item that registers or
            // deregisters from inside NotifyUpdate cannot modify the dictionary mid-iteration or
            // deadlock.
            realizedItems = _realizedItems.Values.ToArray();
        }
        finally
        {
            if (lockWasTaken)
                Monitor.Exit(_realizedItems);
        }

        for (var i = 0; i < realizedItems.Length; i++)
            realizedItems[i].NotifyUpdate();
    }

    internal void RegisterRealizedItem(IVirtualItem<TItem> item)
    {
        lock (_realizedItems)
            _realizedItems.Add(item.Index, item);
    }

    internal void DeregisterRealizedItem(IVirtualItem<TItem> item)
    {
        lock (_realizedItems)
            _realizedItems.Remove(item.Index);
    }

    private IVirtualItem<TItem> GetVirtualItem(int index)
    {
        // Realized items take priority over the pool, so a realized index always returns the same
        // instance.
        lock (_realizedItems)
            if (_realizedItems.TryGetValue(index, out var realizedItem))
                return realizedItem;

        lock (_itemPool)
        {
            // Dead weak references are swept at most once per minute, only when an item is
            // requested, which keeps the cost off most lookups.
            if (_lastItemPoolCleanup.ElapsedMilliseconds >= 60_000)
            {
                // Garbage collect the pool.
                var entries = _itemPool.ToArray();
                foreach (var entry in entries)
                    if (!entry.Value.TryGetTarget(out _))
                        _itemPool.Remove(entry.Key);

                _lastItemPoolCleanup.Restart();
            }

            // Reusing a still-live pooled item keeps repeated lookups at one index returning the
            // same object for as long as something holds it.
            if (_itemPool.TryGetValue(index, out var poolItem) && poolItem.TryGetTarget(out var reusedItem))
                return reusedItem;

            // The realizer only reads whatever the cache holds now and never triggers a load, so
            // uncached indices yield the default TItem.
            var item = _virtualItemFactory(this, index, TryGetFromCache);
            // Held weakly so placeholders the view drops can be collected; a strong reference is
            // kept only while an item is registered as realized.
            _itemPool[index] = new WeakReference<IVirtualItem<TItem>>(item);
            return item;
        }
    }

    private void OnCacheUpdated(object sender, SlidingCacheUpdatedEventArgs eventArgs)
    {
        // Updated is raised from finally, so every Updating is paired with an Updated even when
        // Synchronize throws.
        Updating?.Invoke(this, new VirtualSlidingSlidingCacheCollectionUpdateEventArgs(eventArgs.Background));

        try
        {
            Synchronize();
        }
        finally
        {
            Updated?.Invoke(this, new VirtualSlidingSlidingCacheCollectionUpdateEventArgs(eventArgs.Background));
        }
    }
    
    private static VirtualItem<TItem> DefaultVirtualItemFactory(VirtualizedSlidingCacheCollection<TItem> owner, int index, VirtualItem<TItem>.RealizerDelegate realizerDelegate)
    {
        return new VirtualItem<TItem>(owner, index, realizerDelegate);
    }
    #region IList implementation

    bool IList.Contains(object value)
    {
        int? virtualIndex;

        if (value is IVirtualItem<TItem> virtualItem)
            virtualIndex = virtualItem.Index;
        else
            virtualIndex = default;

        if (!virtualIndex.HasValue)
            return false;

        // Membership means "currently cached", not "within the list", so an index that is valid
        // but has been evicted reports false.
        return Cache.CachedFrom <= virtualIndex && virtualIndex <= Cache.CachedTo;
    }

    int IList.IndexOf(object value)
    {
        if (!(value is IVirtualItem<TItem> virtualItem))
            return -1;

        // The item reports its own index and it is not checked against the count, so a stale item
        // can return an index that is out of range.
        return virtualItem.Index;
    }

    int IList.Add(object value)
    {
        throw new NotSupportedException();
    }
    
    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object value)
    {
        throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    object IList.this[int index]
    {
        get => GetVirtualItem(index);
        set => throw new NotSupportedException();
    }

    bool IList.IsReadOnly => true;

    /// <summary>
    /// Reported as not fixed-size because the count changes whenever the cache's total does, even
    /// though the list cannot be edited.
    /// </summary>
    bool IList.IsFixedSize => false;

    #endregion

    #region ICollection implementation

    void ICollection.CopyTo(Array array, int index)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Reports the count last published through a Reset, never the live cache total, so the view's
    /// idea of the size changes only when it has been told; -1 (nothing published yet) reads as 0.
    /// </summary>
    int ICollection.Count => Math.Max(0, _lastPublishedCount);

    object ICollection.SyncRoot => throw new NotSupportedException();

    bool ICollection.IsSynchronized => false;
    #endregion

    #region IEnumerable implementation

    IEnumerator IEnumerable.GetEnumerator()
    {
        // Enumerates up to the published count for the same reason, yielding nothing before the
        // first Synchronize.
        for (int i = 0; i < _lastPublishedCount; i++)
            yield return GetVirtualItem(i);
    }

    #endregion
}
