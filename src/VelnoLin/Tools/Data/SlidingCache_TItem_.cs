/*
 * Keeps a sliding window of items from an IDataProvider in a dictionary keyed by absolute index,
 * centred on a caller-selected range. SelectWindowAsync records the selection. If the selection
 * lies outside the cached range, it awaits a foreground load. If it lies inside but near an edge,
 * it starts a background load without waiting. Both loads run PerformUpdateImplAsync through their
 * own AsyncSingularOperation, which fetches the count and the widened range and then replaces the
 * whole store. All fields are read and written under _dataAccessLock, while the provider calls run
 * outside it.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Async;

namespace VelnoLin.Tools.Data
{
    public partial class SlidingCache<TItem> : IDisposable
    {
        private readonly IDataProvider<TItem> _dataProvider;
        private readonly object _dataAccessLock = new object();

        /// <summary>
        /// Keys are absolute provider indices. Each update clears the store and refills it, so it
        /// only ever holds the current cached range.
        /// </summary>
        private readonly Dictionary<int, TItem> _itemsStore = new Dictionary<int, TItem>();
        private readonly AsyncSingularOperation _backgroundUpdateOperation;
        private readonly AsyncSingularOperation _updateOperation;

        // Cache ranges
        private int _cachedFrom = -1;
        /// <summary>
        /// Both edges stay at -1 until the first load and return to -1 on Invalidate.
        /// </summary>
        private int _cachedTo = -1;

        private int _selectedFrom = -1;
        private int _selectedTo = -1;

        /// <summary>
        /// This stays -1 until a load completes. Invalidate does not reset it.
        /// </summary>
        private int _totalAvailableCount = -1;

        /// <summary>
        /// This starts true and is set false only by a completed load. While it is true, TryGet,
        /// IsCached and ShouldUpdateBoundaries all treat nothing as cached.
        /// </summary>
        private bool _invalidated = true;

        public int ExpandSize { get; set; } = 100;

        /// <summary>
        /// This is the distance in items from a cached edge at which ShouldUpdateBoundaries asks
        /// for a background reload.
        /// </summary>
        public int Threshold { get; set; } = 80;

        public event EventHandler<SlidingCacheUpdatedEventArgs>? Updated;

        public bool IsInvalidated
        {
            get
            {
                lock (_dataAccessLock)
                    return _invalidated;
            }
        }

        public int SelectedFrom
        {
            get
            {
                lock (_dataAccessLock)
                    return _selectedFrom;
            }
        }

        public int SelectedTo
        {
            get
            {
                lock (_dataAccessLock)
                    return _selectedTo;
            }
        }

        // Selected count
        public int SelectedCount
        {
            get
            {
                lock (_dataAccessLock)
                    return _selectedTo - _selectedFrom + 1;
            }
        }

        public int CachedFrom
        {
            get
            {
                lock (_dataAccessLock)
                    return _cachedFrom;
            }
        }

        public int CachedTo
        {
            get
            {
                lock (_dataAccessLock)
                    return _cachedTo;
            }
        }

        // Cached count
        public int CachedCount
        {
            get
            {
                lock (_dataAccessLock)
                    return _cachedTo - _cachedFrom + 1;
            }
        }

        // Total available count
        public int TotalAvailableCount
        {
            get
            {
                lock (_dataAccessLock)
                    return _totalAvailableCount;
            }
        }

        public SlidingCache(IDataProvider<TItem> dataProvider)
        {
            _dataProvider = dataProvider;
            // Each operation wraps one load mode, so a foreground load and a background load can
            // be cancelled separately.
            _backgroundUpdateOperation = new AsyncSingularOperation(PerformBackgroundUpdateAsync);
            _updateOperation = new AsyncSingularOperation(PerformUpdateAsync);
        }

        public async Task InvalidateAsync(bool refresh = false, CancellationToken cancellationToken = default)
        {
            // Pending loads are cancelled before clearing, so a stale load cannot refill the store
            // after Invalidate.
            _backgroundUpdateOperation.Cancel();
            _updateOperation.Cancel();

            Invalidate();

            if (refresh)
                await _updateOperation.ExecuteAsync(cancellationToken).ConfigureAwait(false);
        }

        public void Invalidate()
        {
            lock (_dataAccessLock)
            {
                // Calling this again has no effect. The selection and _totalAvailableCount are
                // kept, so a later refresh reloads around the same window.
                if (!_invalidated)
                {
                    _itemsStore.Clear();
                    _invalidated = true;

                    _cachedFrom = -1;
                    _cachedTo = -1;
                }
            }
        }

        /// <summary>
        /// Selects the requested range. If it is not cached, loads it; if it is cached but close to the cached edges,
        /// starts a background update of the cached range.
        /// </summary>
        public async Task SelectWindowAsync(int start, int count, CancellationToken cancellationToken = default)
        {
            // A new selection supersedes any foreground load in progress. The background load is
            // cancelled only if a foreground load turns out to be needed.
            _updateOperation.Cancel();

            var runBoundariesUpdate = false;
            var updateRequired = false;

            lock (_dataAccessLock)
            {
                _selectedFrom = Math.Max(0, start);
                // For start -5 and count 10 this gives 0..9. A count of 0 or less still selects
                // one item, at _selectedFrom.
                _selectedTo = Math.Max(_selectedFrom, _selectedFrom + count - 1);

                // Check if required range is already cached - boundaries should be within cached boundaries
                if (IsInBoundaries(_selectedFrom, _selectedTo))
                {
                    // An already running background load is left alone rather than restarted on
                    // every small move.
                    if (ShouldUpdateBoundaries(_selectedFrom, _selectedTo) && !_backgroundUpdateOperation.IsExecuting)
                        runBoundariesUpdate = true;
                }
                else
                    updateRequired = true;
            }

            if (updateRequired)
            {
                _backgroundUpdateOperation.Cancel();
                await _updateOperation.ExecuteAsync(cancellationToken).ConfigureAwait(false);
            }
            else if (runBoundariesUpdate)
                RunBoundariesUpdate();
        }

        public bool TryGet(int index, out TItem? value)
        {
            lock (_dataAccessLock)
            {
                // Every index from _cachedFrom to _cachedTo was stored by the last load, so true
                // is returned only for indices that have an entry.
                if (_invalidated || index > _cachedTo || index < _cachedFrom)
                {
                    value = default;
                    return false;
                }

                _itemsStore.TryGetValue(index, out value);
                return true;
            }
        }

        /// <summary>
        /// Gets value that indicates if the requested range is fully cached.
        /// </summary>
        public bool IsCached(int start, int count)
        {
            lock (_dataAccessLock)
            {
                var from = Math.Max(0, start);
                var to = Math.Max(from, from + count - 1);
                return IsInBoundaries(from, to);
            }
        }

        private bool IsInBoundaries(int from, int to)
        {
            lock (_dataAccessLock)
            {
                return !_invalidated && from >= _cachedFrom && to <= _cachedTo;
            }
        }

        private bool ShouldUpdateBoundaries(int from, int to)
        {
            lock (_dataAccessLock)
            {
                if (_invalidated)
                    return false;

                // Lower edge: with _cachedFrom 200 and Threshold 80, a selection starting at 250
                // triggers a reload. A selection starting at or below Threshold never triggers one
                // on this side.
                if (from <= _cachedFrom + Threshold && from > Threshold)
                    return true;

                // Upper edge: this triggers only while _cachedTo is below the count reported by
                // the last load.
                if (to >= _cachedTo - Threshold)
                    return _cachedTo < _totalAvailableCount;

                return false;
            }
        }

        private Task PerformUpdateAsync(CancellationToken cancellationToken)
        {
            return PerformUpdateImplAsync(false, cancellationToken);
        }

        private Task PerformBackgroundUpdateAsync(CancellationToken cancellationToken)
        {
            return PerformUpdateImplAsync(true, cancellationToken);
        }

        /// <summary>
        /// Loads the selected range widened by <see cref="ExpandSize"/> on both sides (within the
        /// available count) and makes it the cached range. Raises <see cref="Updated"/> once the new
        /// range is stored; a cancelled load leaves the cache as it was.
        /// </summary>
        private async Task PerformUpdateImplAsync(bool background, CancellationToken cancellationToken)
        {
            int selectedFrom, selectedTo;
            // The selection is copied under the lock so the provider calls below can run without
            // holding it.
            lock (_dataAccessLock)
            {
                selectedFrom = _selectedFrom;
                selectedTo = _selectedTo;
            }

            var totalCount = await _dataProvider.GetCountAsync(cancellationToken).ConfigureAwait(false);
            // The cancellation check after each provider call keeps a cancelled load from touching
            // the store.
            cancellationToken.ThrowIfCancellationRequested();

            var from = Math.Max(0, selectedFrom - ExpandSize);
            // With selection 150..179, ExpandSize 100 and a count of 220, the load covers 50..219,
            // which is 170 items. Math.Max(selectedTo, 0) keeps the unset value -1 from lowering
            // the upper edge.
            var to = Math.Min(totalCount - 1, Math.Max(selectedTo, 0) + ExpandSize);
            // An empty source gives to = -1, which is below from, so nothing is requested.
            // _cachedTo then ends at -1, below _cachedFrom 0.
            var items = to >= from
                ? (await _dataProvider.GetRangeAsync(from, to - from + 1, cancellationToken).ConfigureAwait(false)).ToList()
                : new List<TItem>();
            cancellationToken.ThrowIfCancellationRequested();

            lock (_dataAccessLock)
            {
                _itemsStore.Clear();
                for (var i = 0; i < items.Count; i++)
                    _itemsStore[from + i] = items[i];

                _totalAvailableCount = totalCount;
                _cachedFrom = from;
                // The range is taken from the number of items actually returned, so a shorter
                // result shrinks the cached range.
                _cachedTo = from + items.Count - 1;
                _invalidated = false;
            }

            // The event is raised after the lock is released, on whichever thread finished the
            // load. The argument tells handlers whether this was the background load.
            Updated?.Invoke(this, new SlidingCacheUpdatedEventArgs(background));
        }

        public void Dispose()
        {
            // Both operations are cancelled before they are disposed.
            _backgroundUpdateOperation.Cancel();
            _updateOperation.Cancel();
            _backgroundUpdateOperation.Dispose();
            _updateOperation.Dispose();
        }

        /// <summary>
        /// This is fire and forget from SelectWindowAsync. Only OperationCanceledException is
        /// caught, so a background load cut short by a later selection or by Invalidate ends
        /// quietly.
        /// </summary>
        private async void RunBoundariesUpdate()
        {
            try
            {
                await _backgroundUpdateOperation.ExecuteAsync(CancellationToken.None).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
