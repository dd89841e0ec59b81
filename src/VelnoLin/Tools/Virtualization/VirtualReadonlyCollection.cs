/*
 * Presents a paged data provider as a read-only, bindable list of view models, fetching pages and
 * the total count on thread-pool workers. The indexer turns an index into a page and a row,
 * requests that page and sometimes a neighbour, and hands out clones of the dummy item; when a
 * page arrives, its data is attached to those same clones on the captured synchronization context.
 * Pages are cached with touch times, and every page except page 0 is evicted once it has gone
 * untouched for longer than the timeout. A three-slot semaphore limits the number of concurrent
 * fetches. A per-thread freshness map lets Refresh, which runs whenever the provider signals a
 * change, discard results from fetches started before the reset.
 */
namespace VelnoLin.Tools.Virtualization
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Properties;

    #endregion


    public class VirtualReadonlyCollection<TViewModel, TModel> : IList<TViewModel>, IList, INotifyCollectionChanged
        where TViewModel : IDataAttachable<TModel>, ICloneable
    {
        #region Constructors and Destructors

        /// <summary>
        /// Must be constructed on a thread with a synchronization context, such as the UI thread,
        /// because all completions and resets are sent through the captured context. The default
        /// timeout of 5 * 60 * 1000 is 300000 milliseconds, which is five minutes when compared
        /// with TotalMilliseconds in CleanUpPages.
        /// </summary>
        public VirtualReadonlyCollection(TViewModel dummyItem, IDataProvider<TModel> dataProvider, double pageCacheTimeout = 5 * 60 * 1000)
        {
            _synchronizationContext = SynchronizationContext.Current;
            _dummyItem = dummyItem;
            _pageCacheTimeout = pageCacheTimeout;
            _dataProvider = dataProvider;
            _dataProvider.DataChanged += (s, e) => Refresh();
        }

        #endregion


        #region Events

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged = (e, o) => { };

        public event EventHandler PageDataLoaded = (a, b) => { };

        #endregion


        #region Public Properties

        /// <summary>
        /// The first read starts a background count fetch and returns 0, because LoadCount sets
        /// _count to 0 first; the real value arrives later through LoadCountCompleted, which raises
        /// a Reset so bound views read again.
        /// </summary>
        public int Count
        {
            get
            {
                if (_count < 0) this.LoadCount();
                return _count;
            }
        }

        public int CountOfCachePages
        {
            get { return _pages.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// With PageSize 100, index 275 gives page 2 and row 75; since 75 &gt; 50, page 3 is
        /// prefetched if it lies below Count / 100. Index 210 gives row 10 &lt; 50, so page 1 is
        /// prefetched. Row 50 prefetches nothing.
        /// </summary>
        public TViewModel this[int index]
        {
            get
            {
                var page = index / _dataProvider.PageSize;
                var row = index % _dataProvider.PageSize;

                this.RequestPage(page);
                if (row > _dataProvider.PageSize / 2 && page < this.Count / _dataProvider.PageSize)
                    this.RequestPage(page + 1);
                if (row < _dataProvider.PageSize / 2 && page > 0)
                    this.RequestPage(page - 1);

                // A null entry means requested but not loaded. The dummy clones created here are
                // the instances LoadPageCompleted later fills, so items already returned receive
                // the data in place.
                if (_pages[page] == null)
                {
                    // Create a page of dummy items
                    _pages[page] = new List<TViewModel>(from i in Enumerable.Range(0, _dataProvider.PageSize)
                                                        select (TViewModel) _dummyItem.Clone());
                }

                var result = _pages[page][row];
                // Eviction runs after the result is read, so the page just touched is never
                // removed here.
                this.CleanUpPages();
                return result;
            }

            set { throw new FenterixNotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }

            set { throw new FenterixNotSupportedException(); }
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((TViewModel) value);
        }

        /// <summary>
        /// Always answers -1, and Contains always answers false, so no item can be found by value.
        /// </summary>
        public int IndexOf(TViewModel item)
        {
            return -1;
        }

        /// <summary>
        /// Running workers are marked stale before the reset, so their completions, checked in
        /// SendIfFresh on the same context, are dropped instead of filling the newly cleared cache.
        /// </summary>
        public void Refresh()
        {
            lock (_threadsFreshnessLock)
            {
                var scope = _threadsFreshness.Keys.ToArray();
                foreach (var thread in scope)
                {
                    _threadsFreshness[thread] = false;
                }
            }

            _synchronizationContext.Send(state => this.ResetData(), null);
            this.RaiseCollectionChanged();
        }

        public void Insert(int index, TViewModel item)
        {
        }

        public void RemoveAt(int index)
        {
        }

        public void Add(TViewModel item)
        {
            throw new FenterixNotSupportedException(ExceptionResources.ReadOnlyCollection);
        }

        public void Clear()
        {
            throw new FenterixNotSupportedException(ExceptionResources.ReadOnlyCollection);
        }

        public bool Contains(TViewModel item)
        {
            return false;
        }

        public void CopyTo(TViewModel[] array, int arrayIndex)
        {
            throw new FenterixNotSupportedException();
        }

        public bool Remove(TViewModel item)
        {
            throw new FenterixNotSupportedException(ExceptionResources.ReadOnlyCollection);
        }


        public IEnumerator<TViewModel> GetEnumerator()
        {
            return this.GetMyEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetMyEnumerator();
        }

        /// <summary>
        /// Count is re-read on every step, so before the count has loaded the loop yields nothing.
        /// Each element goes through the indexer, so enumerating requests every page and may return
        /// placeholders.
        /// </summary>
        public IEnumerator<TViewModel> GetMyEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        int IList.Add(object value)
        {
            throw new FenterixNotSupportedException();
        }

        bool IList.Contains(object value)
        {
            return this.Contains((TViewModel) value);
        }

        void IList.Insert(int index, object value)
        {
            this.Insert(index, (TViewModel) value);
        }

        void IList.Remove(object value)
        {
        }

        void ICollection.CopyTo(Array array, int index)
        {
            throw new FenterixNotSupportedException();
        }

        #endregion


        #region Methods

        /// <summary>
        /// A page is fetched only on its first request; later requests just renew its touch time,
        /// until eviction or a reset removes the key.
        /// </summary>
        void RequestPage(int pageIndex)
        {
            if (!_pages.ContainsKey(pageIndex))
            {
                _pages.Add(pageIndex, null); // Mark as requested; used for detecting if requested but not loaded
                _pageTouchTimes.Add(pageIndex, DateTime.Now);

                this.LoadPage(pageIndex);
            }
            else
            {
                _pageTouchTimes[pageIndex] = DateTime.Now;
            }
        }

        void LoadPage(int pageIndex)
        {
            if (!_pages.ContainsKey(pageIndex)) return;

            // Blocks the caller, usually the UI thread, until one of the three worker slots is
            // free.
            _pool.WaitOne();

            ThreadPool.QueueUserWorkItem(this.LoadPageWork, new[] { pageIndex, 0 });
        }

        /// <summary>
        /// Page 3 with PageSize 100 fetches the range that starts at 300 and holds 100 rows.
        /// </summary>
        IList<TModel> FetchPage(int pageIndex)
        {
            return _dataProvider.FetchRange(pageIndex * _dataProvider.PageSize, _dataProvider.PageSize);
        }

        /// <summary>
        /// The thread is registered as fresh before fetching, so a Refresh during the fetch can
        /// mark it stale.
        /// </summary>
        void LoadPageWork(object args)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            lock (_threadsFreshnessLock)
            {
                _threadsFreshness.Add(threadId, true);
            }
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;

            var pageIndex = ((int[]) args)[0];
            IList<TModel> result;
            try
            {
                result = this.FetchPage(pageIndex);
            }
            catch (Exception)
            {
                // After a failed fetch the page stays marked as requested with placeholder items,
                // and it is not fetched again until eviction or a refresh clears it.
                lock (_threadsFreshnessLock)
                {
                    _threadsFreshness.Remove(threadId);
                }
                _pool.Release();
                return;
            }

            // The slot is released before the synchronous Send, so a UI thread waiting in WaitOne
            // can continue instead of waiting on workers that are themselves waiting on it.
            _pool.Release();
            SendIfFresh(threadId, this.LoadPageCompleted, new object[] { pageIndex, result });
        }

        /// <summary>
        /// Runs a worker's completion on the UI thread unless a refresh marked the worker stale. The
        /// freshness is read there too, so it is serialised with ResetData.
        /// </summary>
        void SendIfFresh(int threadId, SendOrPostCallback completed, object result)
        {
            _synchronizationContext.Send(state =>
            {
                bool needUpadate;
                lock (_threadsFreshnessLock)
                {
                    needUpadate = _threadsFreshness[threadId];
                    _threadsFreshness.Remove(threadId);
                }
                if (needUpadate)
                    completed(state);
            }, result);
        }

        void LoadPageCompleted(object args)
        {
            int pageIndex = (int) ((object[]) args)[0];
            IList<TModel> result = (IList<TModel>) ((object[]) args)[1];

            if (!_pages.ContainsKey(pageIndex)) 
                _pages.Add(pageIndex, null); // Page wasn't requested, but was fetched

            // Create a page of dummy items
            if (_pages[pageIndex] == null)
            {
                _pages[pageIndex] = new List<TViewModel>();
                for (var i = 0; i < _dataProvider.PageSize; i++)
                {
                    _pages[pageIndex].Add((TViewModel)_dummyItem.Clone());
                }
            }

            // Only the first result.Count items get data. If a final page of size 100 returns 50
            // rows, items 50 to 99 stay as dummies.
            for (var i = 0; i < result.Count; i++)
            {
                _pages[pageIndex][i].AttachData(result[i]);
            }

            // Raised synchronously on the synchronization context after each page is attached.
            PageDataLoaded(this, EventArgs.Empty);
        }

        /// <summary>
        /// Follows the same freshness and semaphore pattern as LoadPageWork, but keeps the thread's
        /// priority.
        /// </summary>
        void LoadCountWork(object args)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            lock (_threadsFreshnessLock)
            {
                _threadsFreshness.Add(threadId, true);
            }

            int result;
            try
            {
                result = _dataProvider.FetchCount();
            }
            catch (Exception)
            {
                lock (_threadsFreshnessLock)
                {
                    _threadsFreshness.Remove(threadId);
                }
                _pool.Release();
                return;
            }

            _pool.Release();
            SendIfFresh(threadId, this.LoadCountCompleted, result);
        }

        void LoadCount()
        {
            _pool.WaitOne();

            // Setting 0 before queuing stops further Count reads from starting a second fetch
            // while this one runs.
            _count = 0;
            ThreadPool.QueueUserWorkItem(this.LoadCountWork);
        }

        void LoadCountCompleted(object args)
        {
            _count = (int) args;
            this.RaiseCollectionChanged();
        }

        /// <summary>
        /// A page is evicted once its last touch is older than _pageCacheTimeout milliseconds. An
        /// evicted page is fetched again on its next access, with new dummy clones.
        /// </summary>
        void CleanUpPages()
        {
            var keys = new List<int>(_pageTouchTimes.Keys);
            foreach (var key in keys)
            {
                if (key == 0)   // Index zero always remains in the cache.
                    continue;
                if ((DateTime.Now - _pageTouchTimes[key]).TotalMilliseconds > _pageCacheTimeout)
                {
                    _pages.Remove(key);
                    _pageTouchTimes.Remove(key);
                }
            }
        }

        /// <summary>
        /// Setting _count back to -1 makes the next Count read fetch the count again.
        /// </summary>
        void ResetData()
        {
            _count = -1;
            _pages.Clear();
            _pageTouchTimes.Clear();
        }

        /// <summary>
        /// Posted asynchronously through the WPF dispatcher rather than the captured context, so
        /// handlers run after the caller returns.
        /// </summary>
        void RaiseCollectionChanged(NotifyCollectionChangedAction action = NotifyCollectionChangedAction.Reset, TViewModel item = default(TViewModel))
        {
            Application.Current.Dispatcher.BeginInvoke((Action) (() => CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item))));
        }

        #endregion


        #region Constants and Fields

        readonly IDataProvider<TModel> _dataProvider;

        /// <summary>
        /// Page and count fetches share these three slots.
        /// </summary>
        readonly Semaphore _pool = new Semaphore(3, 3);

        /// <summary>
        /// A key that maps to null marks a page that was requested but is not loaded yet.
        /// </summary>
        readonly Dictionary<int, IList<TViewModel>> _pages = new Dictionary<int, IList<TViewModel>>();

        readonly Dictionary<int, DateTime> _pageTouchTimes = new Dictionary<int, DateTime>();

        readonly SynchronizationContext _synchronizationContext;

        readonly TViewModel _dummyItem;

        /// <summary>
        /// Maps a worker's managed thread id to whether its result still applies; Refresh sets
        /// every entry to false.
        /// </summary>
        readonly Dictionary<int, bool> _threadsFreshness = new Dictionary<int, bool>();

        readonly object _threadsFreshnessLock = new object();

        readonly double _pageCacheTimeout;

        /// <summary>
        /// A value of -1 means unknown and triggers a fetch; 0 may also mean a fetch is still
        /// running.
        /// </summary>
        int _count = -1;

        #endregion
    }
}
