using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Notifications;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Tasks;


namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    ///     Defines a list data provider for patient and their additional data .
    /// </summary>
    /// <seealso cref="VelnoLin.Business.PatientManagement.Contracts.IListDataProvider{IPatientModel}" />
    /// <seealso cref="INotifyPropertyChanged" />
    /// <seealso cref="IDisposable" />
    public sealed class PatientListDataProvider : IListDataProvider<IPatientModel>, INotifyPropertyChanged, IDisposable
    {
        #region fields

        /// <summary>
        /// Single monitor for the cache, the window set and the filter settings. C# lock is
        /// reentrant on the same thread, so handlers that already hold it can call
        /// PerformLockedUpdateByReload, HandleInsertInCache or the locking property getters without
        /// deadlocking.
        /// </summary>
        private readonly object _lock = new object();
        private readonly ILogger _logger;
        private readonly IPatientDataService _patientDataService;

        /// <summary>
        /// Page indexes that make up the current window. UpdateCacheAfterLoad stores a fetched page
        /// only when its index is still listed here, so results that arrive after ResetCache, or
        /// after the window moved, are dropped instead of re-entering the cache.
        /// </summary>
        private readonly HashSet<int> _cachedPagesController = new HashSet<int>();
        /// <summary>
        /// Loaded pages keyed by zero-based page index. Because the dictionary is sorted, Keys
        /// enumerate in ascending page order, and the scans in GetIndexOfPatientInCache,
        /// HandleDeletionInCache, HandleInsertInCache and HandlePatientModifiedNotification rely on
        /// that to walk patients in list order. An absolute index is always key * _pageSize +
        /// position within the page.
        /// </summary>
        private readonly SortedDictionary<int, IList<IPatientModel>> _cache = new SortedDictionary<int, IList<IPatientModel>>();

        /// <summary>
        /// Handles returned by the notification registrations; DeregisterFromNotificationsAndEvents
        /// pops and disposes them, so they are released in the reverse order of registration.
        /// </summary>
        private readonly Stack<IDisposable> _notificationReferences;

        private bool _isDisposed;
        /// <summary>
        /// Deferred event state: EnableDeferredEventRaising sets these fields and
        /// PerformEventRaisingCheck counts against them. The reset flag records whether the pending
        /// reload came from a settings change.
        /// </summary>
        private bool _isDeferredEventRaisingEnabled;
        private bool _raiseCollectionResetActionUpdate;
        private int _deferredEventRaisingCounter;

        /// <summary>
        /// SetSearchText never leaves this null or whitespace; it maps such input back to the
        /// default. CheckFilter strips one trailing '%' before matching.
        /// </summary>
        private string _searchText = PatientListDefinitions.DefaultSearchText;
        private string _sortMemberPath;
        private ListSortDirection? _sortDirection;
        private int _attendingDoctorId;

        /// <summary>
        /// Per-instance override of the deleted-patient setting. Null means follow the global
        /// PatientFilter.ShowDeletedData, which is why queries pass _includeDeleted ??
        /// PatientFilter.ShowDeletedData and why HandleShowDeletedDataChanged ignores the global
        /// switch whenever this is set.
        /// </summary>
        private bool? _includeDeleted;

        /// <summary>
        /// -1 means no window has been built yet. TryGetPatient forces a cache update while this is
        /// negative, and ExecuteCacheUpdate stores here the clamped page it was asked for.
        /// </summary>
        private int _lastAccessedPageIndex = -1;
        /// <summary>
        /// Window sizes in pages. SetHalfCacheSizeInPages keeps the full size at 2 * half + 1, so
        /// half 2 gives a five-page window: the requested page plus two on each side.
        /// </summary>
        private int _halfCacheSizeInPages;
        private int _cacheSizeInPages;

        /// <summary>
        /// Patients per page when paging is on; page index = list index / _pageSize.
        /// </summary>
        private int _pageSize;
        /// <summary>
        /// Number of patients matching the current filter, taken from the last count query and
        /// nudged up or down by one when a single-patient patch adds or removes an item.
        /// </summary>
        private int _count;

        #endregion




        #region c'tor and d'tor

        /// <summary>
        /// Stores the dependencies and the default window and page sizes, then registers for
        /// notifications; it loads neither the count nor any page. usePaging is fixed for the
        /// instance's lifetime, and includeDeleted may be null to follow the global setting.
        /// </summary>
        public PatientListDataProvider(ILoggerService loggerService, INotificationReceiver notificationReceiver, IPatientDataService patientDataService, IPatientManager patientManager, bool usePaging, bool? includeDeleted)
        {
            Assertion.NotNull(loggerService, () => loggerService);
            Assertion.NotNull(notificationReceiver, () => notificationReceiver);
            Assertion.NotNull(patientDataService, () => patientDataService);
            Assertion.NotNull(patientManager, () => patientManager);

            _halfCacheSizeInPages = PatientListDefinitions.DefaultHalfCacheSizeInPages;
            _cacheSizeInPages = PatientListDefinitions.DefaultCacheSizeInPages;
            _pageSize = PatientListDefinitions.DefaultPageSize;

            LoggerService = loggerService;
            _logger = loggerService.GetLogger(GetType());

            _patientDataService = patientDataService;
            PatientManager = patientManager;
            UsesPaging = usePaging;

            _includeDeleted = includeDeleted;

            // Registration is the last step, so every field the handlers read is already assigned
            // when the subscriptions are made.
            _notificationReferences = RegisterAtNotificationsAndEvents(notificationReceiver);
        }

        /// <summary>
        /// Only fills Count; pages are fetched lazily by the first TryGetDataAt or
        /// TryGetDataAtAsync call. With paging and a count of zero, the first read builds an empty
        /// window and returns null.
        /// </summary>
        public async Task InitializeAsync()
        {
            await GetCountAsync();
        }

        /// <summary>
        ///     Finalizes an instance of the <see cref="PatientListDataProvider"/> class.
        /// </summary>
        ~PatientListDataProvider()
        {
            // Dispose(bool) ignores its argument, so finalization also deregisters from the
            // notification receiver and the static ShowDeletedDataChanged event.
            Dispose(false);
        }
        #endregion




        #region interface implementations

        /// <summary>
        ///     Event raised when a property of the data provider has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Event raised when the data provider collection has changed.
        /// </summary>
        public event EventHandler<PatientCollectionChangedEventArgs> CollectionChanged;

        #endregion




        #region properties

        public ILoggerService LoggerService { get; }
        public IPatientManager PatientManager { get; }
        public bool UsesPaging { get; }

        /// <summary>
        /// Reported as 0 without paging because the whole list then lives in a single page; the
        /// setter does nothing in that mode.
        /// </summary>
        public int HalfCacheSizeInPages
        {
            get
            {
                lock (_lock)
                {
                    return UsesPaging ? _halfCacheSizeInPages : 0;
                }
            }
            set => SetHalfCacheSizeInPages(value);
        }

        /// <summary>
        /// Without paging the whole list is one page, hence 1.
        /// </summary>
        public int CacheSizeInPages
        {
            get
            {
                lock (_lock)
                {
                    return UsesPaging ? _cacheSizeInPages : 1;
                }
            }
        }

        /// <summary>
        /// Without paging the single page holds every patient, so the page size equals Count.
        /// </summary>
        public int PageSize
        {
            get
            {
                lock (_lock)
                {
                    return UsesPaging ? _pageSize : _count;
                }
            }
            // Changes only the size used for later loads and index arithmetic; pages already
            // cached keep their old contents until the next reload.
            set => SetPageSize(value);
        }



        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _count;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the search text.
        /// </summary>
        /// <value>
        ///     The search text.
        /// </value>
        public string SearchText
        {
            get
            {
                lock (_lock)
                {
                    return _searchText;
                }
            }

            // Setting starts an asynchronous reload. The getter returns the new text at once, but
            // PropertyChanged follows only after the reload has finished.
            set => SetSearchText(value);
        }

        /// <summary>
        /// Setting this through SetProperty starts a full reload. Compare and
        /// IsCacheUpdateNecessaryDueToSortingChanges call Equals on this value, and
        /// HandlePatientModifiedNotification returns before reaching them while it is null.
        /// </summary>
        public string SortMemberPath
        {
            get
            {
                lock (_lock)
                {
                    return _sortMemberPath;
                }
            }

            set => SetProperty(ref _sortMemberPath, value);
        }

        public ListSortDirection? SortDirection
        {
            get
            {
                lock (_lock)
                {
                    return _sortDirection;
                }
            }

            set => SetProperty(ref _sortDirection, value);
        }

        /// <summary>
        /// A value of 0 or below disables the doctor filter in CheckFilter. The re-insert in
        /// SortCacheItemsDueToSortingChanges accepts any doctor only when the value is exactly 0.
        /// </summary>
        public int AttendingDoctorId
        {
            get
            {
                lock (_lock)
                {
                    return _attendingDoctorId;
                }
            }
            set => SetProperty(ref _attendingDoctorId, value);
        }

        /// <summary>
        /// Null defers to PatientFilter.ShowDeletedData. Setting any different value, including
        /// going back to null, triggers a full reload.
        /// </summary>
        public bool? IncludeDeleted
        {
            get
            {
                lock (_lock)
                {
                    return _includeDeleted;
                }
            }
            set => SetProperty(ref _includeDeleted, value);
        }

        #endregion




        #region public methods


        public IDictionary<string, int> GetSliderDictionary()
        {
            lock (_lock)
            {
                // ReSharper disable once TooManyChainedReferences
                bool isDescending = _sortDirection.HasValue && _sortDirection.Value == ListSortDirection.Descending;

                // Picks the IPatientDataService grouping query that matches the current sort
                // member and tells it whether the sort is descending; any other member, including
                // null, falls back to GetInitialLetterCount. The query runs while _lock is held,
                // so index reads from other threads wait for it.
                if (PatientListDefinitions.FirstNamePropertyName == _sortMemberPath)
                {
                    return _patientDataService.GetFirstNameInitialLetterCount(isDescending, false);
                }

                if (PatientListDefinitions.CardIdPropertyName == _sortMemberPath)
                {
                    return _patientDataService.GetCardIndexCount(isDescending, false);
                }

                if (PatientListDefinitions.BirthDatePropertyName == _sortMemberPath)
                {
                    return _patientDataService.GetYearOfBirthCount(isDescending, false);
                }

                if (PatientListDefinitions.LatestMediaDatePropertyName == _sortMemberPath)
                {
                    return _patientDataService.GetLastImageYearCount(isDescending, false);
                }

                return _patientDataService.GetInitialLetterCount(isDescending, false);
            }
        }

        public async Task<IDictionary<string, int>> GetSliderDictionaryAsync()
        {
            // Runs the synchronous version on a pool thread. ConfigureAwait(true) resumes on the
            // caller's context, and Result cannot block because the task has already completed.
            Task<IDictionary<string, int>> task = Task.Run(GetSliderDictionary);
            await task.ConfigureAwait(true);
            return task.Result;
        }


        /// <summary>
        ///     Gets the patient for a give index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The patient.</returns>
        public IPatientModel TryGetDataAt(int index)
        {
            // The synchronous read may fetch pages on the calling thread while holding _lock; a
            // null result means the index lies outside the loaded data.
            ThrowObjectDisposedExceptionConditionally();
            return TryGetPatient(index, true);
        }

        /// <summary>
        ///     Gets the patient for a given index asynchronous.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///     The task to await.
        /// </returns>
        public Task<IPatientModel> TryGetDataAtAsync(int index)
        {
            // The disposed check runs before scheduling, so ObjectDisposedException is thrown to
            // the caller directly rather than being stored in the returned task.
            ThrowObjectDisposedExceptionConditionally();
            return Task.Run(() => TryGetPatient(index, false));
        }

        /// <summary>
        ///     Gets the index of a patient in the list with the given guid.
        /// </summary>
        /// <param name="patientGuid">The patient unique identifier.</param>
        /// <returns>
        ///     The index, if -1 otherwise.
        /// </returns>
        public int GetIndexOfPatientInList(Guid patientGuid)
        {
            ThrowObjectDisposedExceptionConditionally();
            lock (_lock)
            {
                // With paging, the position comes from a row-number query on the data service;
                // without paging, the whole filtered list is fetched and searched. Either way -1
                // means not found.
                return UsesPaging ? GetIndexOfPatientWithPaging(patientGuid) : GetIndexOfPatientWithoutPaging(patientGuid);
            }
        }

        /// <summary>
        ///     Gets the index of patient in list asynchronous.
        /// </summary>
        /// <param name="patientGuid">The patient unique identifier.</param>
        /// <returns>
        ///     A task to wait for asynchronous operation.
        /// </returns>
        public async Task<int> GetIndexOfPatientInListAsync(Guid patientGuid)
        {
            ThrowObjectDisposedExceptionConditionally();
            // Unlike the synchronous overload, this path does not take _lock around the query.
            return UsesPaging ? await GetIndexOfPatientWithPagingAsync(patientGuid) : await GetIndexOfPatientWithoutPagingAsync(patientGuid);
        }

        /// <summary>
        ///     Enforces an update by applying all filters and sorting rules to the list.
        /// </summary>
        public void EnforceUpdate()
        {
            // Synchronous full reload flagged as a settings change, so listeners get a Reset whose
            // first PatientCollectionChangedEventArgs argument (named selectFirstItemInList in
            // RaiseCollectionChanged) is true.
            PerformLockedUpdateByReload(true);
        }

        public void SetSortProperties(ListSortDirection? sortDirection, string sortMemberPath, bool patientListClicked)
        {
            // Both fields are written directly, without the lock or an equality check, so a
            // combined sort change costs one reload instead of the two that the property setters
            // would start.
            _sortDirection = sortDirection;
            _sortMemberPath = sortMemberPath;
            // patientListClicked picks the reload path: true clears the cache and rebuilds the
            // window from page 0, while false keeps cached pages inside the first window and loads
            // only the missing ones. The PropertyChanged continuation runs on the current
            // SynchronizationContext, and TaskScheduler.FromCurrentSynchronizationContext throws
            // InvalidOperationException when the calling thread has none.
            ObservedTask.ObserveExceptions(ObservedTask.ObserveExceptions(PerformUpdateByReload(patientListClicked))
                             .ContinueWith(task =>
                             {
                                 RaisePropertyChanged(nameof(SortDirection));
                                 RaisePropertyChanged(nameof(SortMemberPath));
                             },
                                 CancellationToken.None,
                                 TaskContinuationOptions.OnlyOnRanToCompletion,
                                 TaskScheduler.FromCurrentSynchronizationContext()));
        }

        /// <summary>
        ///     Performs tasks defined in <see cref="Dispose" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion




        #region private methods


        /// <summary>
        /// Returns null instead of throwing for a missing page or an offset outside it. In C#, -1 /
        /// 50 is 0 and -1 % 50 is -1, so a negative index arrives here as page 0, offset -1, and
        /// yields null.
        /// </summary>
        private static IPatientModel TryGetByIndex(IList<IPatientModel> patients, int index)
        {
            if (patients == null || index < 0 || index >= patients.Count)
            {
                return null;
            }

            return patients[index];
        }


        private Stack<IDisposable> RegisterAtNotificationsAndEvents(INotificationReceiver notificationReceiver)
        {
            _logger.Debug("Registering at notifications and events.");
            var notificationReferences = new Stack<IDisposable>();

            // Each handler registered here only hands its work to ObservedTask.RunObserved, so the
            // receiver's callback returns without waiting for cache work.
            notificationReferences.Push(notificationReceiver.RegisterFor<Data.PatientManagement.Contracts.PatientNotification>(HandlePatientNotificationAsync));
            notificationReferences.Push(notificationReceiver.RegisterFor<PatientBulkSaveNotification>(HandlePatientBulkSaveNotificationAsync));
            notificationReferences.Push(notificationReceiver.RegisterFor<MediaMovedNotification>(HandleMediaMovedNotificationAsync));

            // A static event keeps this instance reachable through its handler until the handler
            // is removed, which is why Dispose must reach DeregisterFromNotificationsAndEvents.
            PatientFilter.ShowDeletedDataChanged += HandleShowDeletedDataChangedAsync;

            _logger.Debug("Registered at notifications and events.");
            return notificationReferences;
        }

        private void DeregisterFromNotificationsAndEvents(Stack<IDisposable> notificationReferences)
        {
            _logger.Debug("De-registering from notifications and events.");
            PatientFilter.ShowDeletedDataChanged -= HandleShowDeletedDataChangedAsync;

            // Popping empties the stack, so a second pass would dispose nothing; Dispose(bool)
            // also guards against a second pass through _isDisposed.
            while (notificationReferences.Any())
            {
                notificationReferences.Pop()
                                      .Dispose();
            }

            _logger.Debug("De-registered from notifications and events.");
        }

        private void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                DeregisterFromNotificationsAndEvents(_notificationReferences);
                // With the handlers cleared after deregistering, no later list change from this
                // instance reaches former subscribers.
                CollectionChanged = null;
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Called at the top of the data and index lookups. The property setters check _isDisposed
        /// themselves and return silently instead of throwing.
        /// </summary>
        private void ThrowObjectDisposedExceptionConditionally()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException($"This instance of type {typeof(PatientListDataProvider).FullName} has already been disposed!");
            }
        }

        public int GetIndexOfPatientInCache(Guid patientGuid)
        {
            lock (_lock)
            {
                // Pages are searched in ascending order and the first Guid match wins.
                foreach (int key in _cache.Keys)
                {
                    IList<IPatientModel> patients = _cache[key];
                    IPatientModel queryResult = patients.FirstOrDefault(patient => patient.Guid == patientGuid);
                    if (queryResult != null)
                    {
                        // Example: page key 3, position 7 and a page size of 50 give 157. Without
                        // paging the only key is 0, so the result is just the position.
                        int index = key * _pageSize + patients.IndexOf(queryResult);
                        return index;
                    }
                }

                return -1;
            }
        }

        public int GetIndexOfFirstPatientInCache()
        {
            lock (_lock)
            {
                // The lowest cached key marks the start of the window; for example, key 4 with a
                // page size of 50 gives 200. An empty cache or an empty first page yields -1.
                if (_cache.Keys.Count > 0)
                {
                    int key = _cache.Keys.Min();
                    if (_cache[key].Count > 0)
                    {
                        return key * _pageSize;
                    }
                }

                return -1;
            }
        }

        private int GetIndexOfPatientWithPaging(Guid patientGuid)
        {
            // Parameters for the row-number query. An empty sort member defaults to last name, and
            // the direction is descending only when it is explicitly Descending, so a null
            // direction counts as ascending.
            var keyValues = new Dictionary<string, object> {
                   { PatientListDefinitions.KeyWordPatientGuid, patientGuid },
                   { PatientListDefinitions.KeyWordOrderColumn, _sortMemberPath.IsNullOrEmpty() ? PatientListDefinitions.LastNamePropertyName : _sortMemberPath },
                   { nameof(SortDirection), _sortDirection == ListSortDirection.Descending ? PatientListDefinitions.KeyWordDescendingSortOrder : PatientListDefinitions.KeyWordAscendingSortOrder }
            };


            // Search text that DateTime.TryParse accepts under the current culture becomes a date
            // search covering that whole day, from midnight to one minute before the next
            // midnight, with the text criterion emptied.
            if (DateTime.TryParse(_searchText, out DateTime parsedSearch))
            {
                keyValues.Add(PatientListDefinitions.TextSearch, "");
                keyValues.Add(PatientListDefinitions.DateSearchStart, parsedSearch.Date);
                keyValues.Add(PatientListDefinitions.DateSearchEnd, parsedSearch.Date.AddDays(1)
                                                               .Subtract(
                                                                   TimeSpan.FromMinutes(1)));
            }
            else
            {
                // Otherwise the text gets a trailing '%', and the date range is widened from a
                // fixed earliest date to DateTime.MaxValue, so only the text and doctor criteria
                // narrow the rows.
                keyValues.Add(PatientListDefinitions.TextSearch, _searchText + "%");
                keyValues.Add(PatientListDefinitions.DateSearchStart, new DateTime(1753, 1, 1));
                keyValues.Add(PatientListDefinitions.DateSearchEnd, DateTime.MaxValue);
            }

            keyValues.Add(PatientListDefinitions.DoctorId, _attendingDoctorId);

            // The returned map is keyed by the Guid string, and its value is parsed as the
            // patient's absolute zero-based list index. A missing key leaves result null and
            // yields -1; a non-numeric value makes int.Parse throw FormatException.
            _patientDataService.GetPatientRowId(_sortDirection == ListSortDirection.Descending, keyValues, _includeDeleted ?? PatientFilter.ShowDeletedData).TryGetValue(patientGuid.ToString(), out string result);

            if (result == null)
            {
                return -1;
            }

            return int.Parse(result);
        }

        private async Task<int> GetIndexOfPatientWithPagingAsync(Guid patientGuid)
        {
            // Runs the blocking query on a pool thread; no lock is taken around it.
            return await Task.Run(() => GetIndexOfPatientWithPaging(patientGuid));
        }

        public async Task<int> GetIndexOfPatientInCacheAsync(Guid patientGuid)
        {
            return await Task.Run(() => GetIndexOfPatientInCache(patientGuid));
        }

        private int GetIndexOfPatientWithoutPaging(Guid patientGuid)
        {
            QueryList sortInfo = QueryGenerator.CreateQueryList(_searchText, _attendingDoctorId, _sortMemberPath, _sortDirection);
            // Page size 0 and page 0, the same values ReloadCache uses when paging is off, fetch
            // the single page that holds the whole filtered list. FindIndex then gives the
            // patient's position, or -1.
            return PatientManager.SearchPatients(sortInfo, 0, 0, _includeDeleted ?? PatientFilter.ShowDeletedData)
                                 .ToList()
                                 .FindIndex(patient => patient.Guid == patientGuid);
        }

        private async Task<int> GetIndexOfPatientWithoutPagingAsync(Guid patientGuid)
        {
            var sortInfo = QueryGenerator.CreateQueryList(_searchText, _attendingDoctorId, _sortMemberPath, _sortDirection);
            IList<IPatientModel> result = await PatientManager.SearchPatientsAsync(sortInfo, 0, 0, _includeDeleted ?? PatientFilter.ShowDeletedData);
            return result
                  .ToList()
                  .FindIndex(patient => patient.Guid == patientGuid);
        }

        private void GetCount()
        {
            // Counts using only the search text and the doctor, since the sort order does not
            // change how many rows match. The result replaces _count outright, discarding earlier
            // one-by-one adjustments.
            _count = PatientManager.GetPatientQueryCount(QueryGenerator.CreateQueryList(_searchText, _attendingDoctorId), _includeDeleted ?? PatientFilter.ShowDeletedData);
        }

        private async Task GetCountAsync()
        {
            _count = await PatientManager.GetPatientQueryCountAsync(QueryGenerator.CreateQueryList(_searchText, _attendingDoctorId), _includeDeleted ?? PatientFilter.ShowDeletedData);
        }

        private void ReloadCache()
        {
            // The last accessed page is captured before ResetCache sets it to -1, so the rebuilt
            // window is centred on the page last read. When ResetCache already ran just before, as
            // in PerformUpdateByReload, the captured value is -1 and the window starts at page 0.
            int referenceIndex = _lastAccessedPageIndex;
            ResetCache();

            int numberOfPages = 1;
            int pageSize = 0;

            if (UsesPaging)
            {
                pageSize = _pageSize;
                // Ceiling division: 101 patients at 50 per page give 3 pages, 100 give 2, and 0
                // give 0, which leaves the window empty.
                numberOfPages = _count % pageSize == 0 ? _count / pageSize : _count / pageSize + 1;
            }

            ExecuteCacheUpdate(referenceIndex, pageSize, numberOfPages);
        }

        public void ResetCache()
        {
            lock (_lock)
            {
                _lastAccessedPageIndex = -1;
                // Clearing the window set as well as the cache makes UpdateCacheAfterLoad discard
                // any page fetch still in flight.
                _cachedPagesController.Clear();
                _cache.Clear();
            }
        }

        private Task LoadPagesAsync(IEnumerable<int> pagesToLoad, int pageSize)
        {
            // One query description is built and shared by every page request, so all requested
            // pages use the same filter and sort even if the settings change while they load.
            QueryList searchInfo = QueryGenerator.CreateQueryList(_searchText, _attendingDoctorId, _sortMemberPath, _sortDirection);
            var tasks = new List<Task>(pagesToLoad.Count());

            foreach (int pageIndex in pagesToLoad)
            {
                // All requests start together; each continuation files its page through
                // UpdateCacheAfterLoad, which keeps the page only if it is still in the window.
                Task<IList<IPatientModel>> searchPatientsTask = PatientManager.SearchPatientsAsync(searchInfo, pageSize, pageIndex, _includeDeleted ?? PatientFilter.ShowDeletedData);
                // With OnlyOnRanToCompletion, a failed or cancelled query cancels its
                // continuation. The task from WhenAll can then end canceled rather than carrying
                // the query's exception, and that page stays uncached.
                Task loadingTask = searchPatientsTask.ContinueWith(
                    task => { UpdateCacheAfterLoad(searchPatientsTask.Result, pageIndex); },
                    TaskContinuationOptions.OnlyOnRanToCompletion);

                tasks.Add(loadingTask);
            }

            return Task.WhenAll(tasks.ToArray());
        }

        private void LoadPages(IEnumerable<int> pagesToLoad, int pageSize)
        {
            QueryList searchInfo = QueryGenerator.CreateQueryList(_searchText, _attendingDoctorId, _sortMemberPath, _sortDirection);

            foreach (int pageIndex in pagesToLoad)
            {
                // Pages are fetched one after another on the calling thread. Callers such as
                // TryGetPatient still hold _lock here, so other readers wait until every missing
                // page has arrived.
                UpdateCacheAfterLoad(PatientManager.SearchPatients(searchInfo, pageSize, pageIndex, _includeDeleted ?? PatientFilter.ShowDeletedData).ToList(), pageIndex);
            }
        }

        private void UpdateCacheAfterLoad(IList<IPatientModel> patients, int pageIndex)
        {
            lock (_lock)
            {
                // A page index dropped from the window since the request started is not stored, so
                // stale results never reach the cache.
                if (_cachedPagesController.Contains(pageIndex))
                {
                    _cache[pageIndex] = patients;
                }
            }
        }

        /// <summary>
        /// Restarts the counter and records whether the coming Reset stems from a settings change.
        /// </summary>
        private void EnableDeferredEventRaising(bool isTriggeredByPropertyChange)
        {
            _deferredEventRaisingCounter = 0;
            _isDeferredEventRaisingEnabled = true;
            _raiseCollectionResetActionUpdate = isTriggeredByPropertyChange;
        }

        /// <summary>
        /// While enabled, returns true on every _cacheSizeInPages-th call and false otherwise. With
        /// a five-page window, calls one to four return false, and the fifth returns true and
        /// restarts the count.
        /// </summary>
        private bool PerformEventRaisingCheck()
        {
            if (!_isDeferredEventRaisingEnabled)
            {
                return false;
            }

            _deferredEventRaisingCounter++;
            if (_deferredEventRaisingCounter < _cacheSizeInPages)
            {
                return false;
            }

            _deferredEventRaisingCounter = 0;

            return true;
        }

        private void ExecuteCacheUpdate(int pageIndex, int pageSize, int numberOfPages)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            HashSet<int> pagesToLoad = new HashSet<int>();

            lock (_lock)
            {
                // The stored page is clamped into 0..numberOfPages - 1; with no pages at all it
                // becomes -1, which keeps TryGetPatient in its force-update state.
                _lastAccessedPageIndex = Math.Min(Math.Max(pageIndex, 0), numberOfPages - 1);
                SortedDictionary<int, IList<IPatientModel>>.KeyCollection keysOfCachedPages = _cache.Keys;
                int startIndex;
                // The window length never exceeds the number of existing pages.
                int count = Math.Min(numberOfPages, _cacheSizeInPages);

                // Window start, with half 2, full 5 and 20 pages: page 1 gives start 0 (pages
                // 0-4), page 10 gives start 8 (pages 8-12), and page 19 gives start 15 (pages
                // 15-19). With only 3 pages the start is 0 and the count 3. These checks use the
                // unclamped pageIndex, and the small-list and near-start cases are tested before
                // the near-end case.
                if (numberOfPages < _cacheSizeInPages || pageIndex - _halfCacheSizeInPages < 0)
                {
                    startIndex = 0;
                }
                else if (pageIndex + _halfCacheSizeInPages >= numberOfPages)
                {
                    // Pins the window to the end so that it still covers count pages, e.g. 20 - 5
                    // = 15.
                    startIndex = numberOfPages - count;
                }
                else
                {
                    startIndex = pageIndex - _halfCacheSizeInPages;
                }

                // The controller set is rebuilt from scratch as the new window; cached keys
                // outside it are treated as stale below.
                _cachedPagesController.Clear();

                for (int key = startIndex; key < startIndex + count; key++)
                {
                    _cachedPagesController.Add(key);
                }

                // Window pages not yet cached are queued for loading; pages already cached are
                // kept as they are, not refetched.
                foreach (int key in _cachedPagesController)
                {
                    if (!keysOfCachedPages.Contains(key))
                    {
                        pagesToLoad.Add(key);
                    }
                }

                // Evictions are collected first, because removing from _cache while enumerating
                // its Keys would throw InvalidOperationException.
                var cachedPagesToRemove = new HashSet<int>();
                foreach (int key in keysOfCachedPages)
                {
                    if (!_cachedPagesController.Contains(key))
                    {
                        cachedPagesToRemove.Add(key);
                    }
                }

                foreach (int key in cachedPagesToRemove)
                {
                    _cache.Remove(key);
                }
            }

            // Loading happens after this method's own lock block, but a caller that holds _lock
            // keeps holding it through the fetch.
            LoadPages(pagesToLoad, pageSize);

            stopwatch?.Stop();
            long elapsedMilliseconds = stopwatch?.ElapsedMilliseconds ?? 0;
            // Only fetches slower than 200 ms are logged, listing the pages that were requested.
            if (elapsedMilliseconds > 200)
            {
                string pages = String.Join(", ", pagesToLoad);
                _logger.Debug($"ExecuteCacheUpdate: The loading of the pages {pages} took {elapsedMilliseconds} ms.");
            }
        }

        private IPatientModel TryGetPatient(int index, bool respectSynchronizationContext)
        {
            int pageIndex;
            int indexInPage;
            IList<IPatientModel> patients;
            lock (_lock)
            {
                int pageSize, numberOfPages;
                bool typeIsContained = false;

                // Before any window exists, the update is forced so that the initial pages load.
                if (_lastAccessedPageIndex < 0)
                {
                    typeIsContained = true; // Ensure that the initial page(s) are loaded.
                }

                if (UsesPaging)
                {
                    pageSize = _pageSize;
                    // Same ceiling division as in ReloadCache. For example, index 123 at 50 per
                    // page is page 2, offset 23.
                    numberOfPages = _count % pageSize == 0 ? _count / pageSize : _count / pageSize + 1;
                    pageIndex = index / pageSize;
                    indexInPage = index % pageSize;

                    // With paging, this overrides the flag set above: an update runs exactly when
                    // the target page is not cached, which is also the case before the first
                    // window is built.
                    typeIsContained = !_cache.ContainsKey(pageIndex);
                }
                else
                {
                    pageSize = 0;
                    // Without paging, page 0 holds everything and the index is used directly. The
                    // update runs only while no window exists; once it does, reads use the cached
                    // page 0.
                    numberOfPages = 1; // Ensures that one page ist loaded when paging is not used.

                    pageIndex = 0;
                    indexInPage = index;
                }

                if (typeIsContained)
                {
                    _logger.Debug($"TryGetPatient {_lastAccessedPageIndex}, {index}, {pageIndex}, {_cacheSizeInPages}, {typeIsContained}");
                    // Runs while _lock is held, so the window move and the synchronous page fetch
                    // finish before any other thread reads the cache.
                    ExecuteCacheUpdate(pageIndex, pageSize, numberOfPages);
                }

                // The page can still be missing after the update, for example when the index lies
                // beyond Count; patients then stays null and the final return yields null.
                if (_cache.TryGetValue(pageIndex, out patients))
                {
                    return TryGetByIndex(patients, indexInPage);
                }
            }

            // Reached only when the page is not cached; TryGetValue has left patients null, so the
            // result is null.
            return TryGetByIndex(patients, indexInPage);
        }

        private void HandleShowDeletedDataChanged(bool showDeleted)
        {
            // The provider's own deleted setting takes precedence over the global switch.
            if (_includeDeleted != null)
            {
                return;
            }
            
            PerformLockedUpdateByReload(false);
        }

        private async Task PerformUpdateByReload(bool isTriggeredByPropertyChange)
        {
            // The count query and the cache work below run on a pool thread, without _lock held
            // around the whole sequence.
            EnableDeferredEventRaising(isTriggeredByPropertyChange);

            await Task.Run(() =>
                             {
                                 GetCount();
                                 if (isTriggeredByPropertyChange)
                                 {
                                     // Because ResetCache runs before ReloadCache,
                                     // _lastAccessedPageIndex is -1 when ReloadCache reads it, so
                                     // the rebuilt window starts at page 0.
                                     ResetCache();
                                     ReloadCache();
                                 }
                                 else
                                 {
                                     // Without a settings change, the first window is refreshed in
                                     // place: cached pages from 0 to _cacheSizeInPages - 1 stay,
                                     // and only missing ones load. The page count passed here is
                                     // the window size, not the real number of pages.
                                     ExecuteCacheUpdate(0, _pageSize, _cacheSizeInPages);
                                 }
                             });

            // Raised after the await, which resumes on the caller's SynchronizationContext when
            // there is one.
            CollectionChanged?.Invoke(this, new PatientCollectionChangedEventArgs(isTriggeredByPropertyChange, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)));
        }

        private void PerformLockedUpdateByReload(bool isTriggeredByPropertyChange)
        {
            // The whole sequence runs under _lock, so readers never see a new count together with
            // old pages. As in PerformUpdateByReload, the window is rebuilt from page 0.
            lock (_lock)
            {
                EnableDeferredEventRaising(isTriggeredByPropertyChange);

                GetCount();
                ResetCache();
                ReloadCache();
            }

            // Raised outside this method's lock, yet callers such as
            // HandlePatientModifiedNotification still hold _lock while listeners run.
            CollectionChanged?.Invoke(this, new PatientCollectionChangedEventArgs(isTriggeredByPropertyChange, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)));
        }

        private void HandleMediaMovedNotification()
        {
            // The notification itself is not read; the list is reloaded from page 0.
            PerformLockedUpdateByReload(false);
        }

        private void HandlePatientBulkSaveNotification(PatientBulkSaveNotification notification)
        {
            PerformLockedUpdateByReload(false);
        }

        private int GetPageIndexOfPatientWithPaging(Guid patientGuid)
        {
            int index = GetIndexOfPatientWithPaging(patientGuid);
            if (index >= 0)
            {
                // Example: row 157 at 50 per page is page 3; -1 passes through unchanged.
                return index / _pageSize;
            }

            return index;
        }

        private void HandlePatientCreatedNotification(Data.Dto.PatientDto patient)
        {
            // A patient already found in a cached page needs nothing more. Otherwise its position
            // is unknown locally, so the list reloads.
            if (GetIndexOfPatientInCache(patient.Guid) == -1)
            {
                PerformLockedUpdateByReload(false);
            }
        }

        #region Handle Patient notification

        /// <summary>
        /// Decides whether a modified cached patient may change position or leave the list.
        /// Nullable dates are mapped to DateTime.MinValue, so two nulls compare equal and null
        /// against a value counts as a change. A deleted flag counts only while deleted patients
        /// are hidden.
        /// </summary>
        private bool IsCacheUpdateNecessaryDueToSortingChanges(IPatientModel cachedPatient, Data.Dto.PatientDto updatedPatient)
        {
            bool performAddOrRemove = false;
            // Under either name sort, a change to either name counts, because Compare uses both
            // names as its first two keys.
            if (SortMemberPath.Equals(PatientListDefinitions.LastNamePropertyName) || SortMemberPath.Equals(PatientListDefinitions.FirstNamePropertyName))
            {
                if (!string.Equals(cachedPatient.LastName, updatedPatient.LastName)
                    || !string.Equals(cachedPatient.FirstName, updatedPatient.FirstName))
                {
                    performAddOrRemove = true;
                }
            }
            else if (SortMemberPath.Equals(PatientListDefinitions.BirthDatePropertyName))
            {
                // Remark: a null value of a nullable datetime can not be compared directly with another datetime, therefore a magic date is used.
                DateTime cachedBirth = DateTime.MinValue;
                if (cachedPatient.BirthDate != null)
                {
                    cachedBirth = (DateTime)cachedPatient.BirthDate;
                }

                DateTime updatedBirth = DateTime.MinValue;
                if (updatedPatient.BirthDate != null)
                {
                    updatedBirth = (DateTime)updatedPatient.BirthDate;
                }

                if (updatedBirth.CompareTo(cachedBirth) != 0)
                {
                    performAddOrRemove = true;
                }
            }
            else if (SortMemberPath.Equals(PatientListDefinitions.CardIdPropertyName))
            {
                if (!string.Equals(cachedPatient.CardId, updatedPatient.CardId))
                {
                    performAddOrRemove = true;
                }
            }
            else if (SortMemberPath.Equals(PatientListDefinitions.LatestMediaDatePropertyName))
            {
                // Remark: a null value of a nullable datetime can not be compared directly with another datetime, therefore a magic date is used.
                DateTime cachedLatestMedia = DateTime.MinValue;
                if (cachedPatient.LatestMediaDate != null)
                {
                    cachedLatestMedia = (DateTime)cachedPatient.LatestMediaDate;
                }

                DateTime updatedLatestMedia = DateTime.MinValue;
                if (updatedPatient.LatestMediaDate != null)
                {
                    updatedLatestMedia = (DateTime)updatedPatient.LatestMediaDate;
                }

                if (updatedLatestMedia.CompareTo(cachedLatestMedia) != 0)
                {
                    performAddOrRemove = true;
                }
            }

            // A null doctor is skipped here. With the doctor filter active, CheckFilter in
            // HandlePatientModifiedNotification has already turned such a patient away.
            if (_attendingDoctorId > 0)
            {
                if (updatedPatient.AttendingDoctorId != null)
                {
                    if ((int)updatedPatient.AttendingDoctorId != _attendingDoctorId)
                    {
                        performAddOrRemove = true;
                    }
                }
            }

            // Resolves to the same value as _includeDeleted ?? PatientFilter.ShowDeletedData.
            bool localShowDeletedData = false;
            if (_includeDeleted != null)
            {
                localShowDeletedData = (bool)_includeDeleted;
            }
            else
            {
                localShowDeletedData = PatientFilter.ShowDeletedData;
            }

            if (!localShowDeletedData && updatedPatient.IsDeleted)
            {
                performAddOrRemove = true;
            }

            return performAddOrRemove;
        }

        /// <summary>
        /// Handles a modified patient that is not in any cached page; firstPatient and lastPatient
        /// bound the cached range. Compare(x, dto) &gt; 0 means x sorts after the patient in
        /// ascending order.
        /// </summary>
        private void UpdateCacheIfNecessaryDueToSortingChanges(Data.Dto.PatientDto updatedPatientDto, IPatientModel firstPatient, IPatientModel lastPatient)
        {
            if (SortDirection == null || SortDirection == ListSortDirection.Ascending)
            {
                // The patient sorts before the first cached one, so it may belong on page 0;
                // InsertAtFirstPageInCacheIfRequired patches that only when page 0 is cached.
                if (Compare(firstPatient, updatedPatientDto) > 0)
                {
                    InsertAtFirstPageInCacheIfRequired(updatedPatientDto);
                    return;
                }

                if (Compare(lastPatient, updatedPatientDto) < 0)
                {
                    // _count / _pageSize is the page on which an item appended at index _count
                    // would fall; for example, 120 / 50 = 2. A reload happens only when the tail
                    // of the list is cached.
                    int indexOfLastPage = _count / _pageSize;

                    if (_cache.ContainsKey(indexOfLastPage))
                    {
                        PerformLockedUpdateByReload(false);
                    }

                    return;
                }
            }
            else
            {
                // Descending order mirrors the tests above, with the comparison signs reversed.
                if (Compare(firstPatient, updatedPatientDto) < 0)
                {
                    InsertAtFirstPageInCacheIfRequired(updatedPatientDto);
                    return;
                }

                // No return follows this case, so after the reload check control continues to the
                // doctor check below.
                if (Compare(lastPatient, updatedPatientDto) > 0)
                {
                    int indexOfLastPage = _count / _pageSize;

                    if (_cache.ContainsKey(indexOfLastPage))
                    {
                        PerformLockedUpdateByReload(false);
                    }
                }
            }

            // Reached when the patient sorts inside the cached range but is not cached. A patient
            // of another doctor is ignored while the doctor filter is on; otherwise the list
            // reloads to place the patient.
            if (AttendingDoctorId > 0)
            {
                if (updatedPatientDto.AttendingDoctorId != AttendingDoctorId)
                {
                    return;
                }
            }

            PerformLockedUpdateByReload(false);
        }

        /// <summary>
        /// Patches only when page 0 is cached; otherwise nothing changes. The new model comes from
        /// PatientManager.OpenPatientModel, and an Add carrying its absolute index is raised only
        /// when HandleInsertInCache placed it.
        /// </summary>
        private void InsertAtFirstPageInCacheIfRequired(Data.Dto.PatientDto updatedPatientDto)
        {
            lock (_lock)
            {
                if (_cache.ContainsKey(0))
                {
                    IPatientModel newPatientModel = PatientManager.OpenPatientModel(updatedPatientDto);
                    int index = HandleInsertInCache(newPatientModel);

                    if (index >= 0)
                    {
                        var inserted = new List<IPatientModel>(1);
                        inserted.Add(newPatientModel);

                        CollectionChanged?.Invoke(this, new PatientCollectionChangedEventArgs(false, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, inserted, index)));
                    }
                }
            }
        }

        /// <summary>
        /// Moves a cached, modified patient to its new place. Returning false asks the caller for a
        /// full reload, which happens when the new position sorts before the first cached patient
        /// while page 0 is not cached, or after the last cached patient.
        /// </summary>
        private bool SortCacheItemsDueToSortingChanges(IPatientModel updatedPatientModel, Data.Dto.PatientDto updatedPatientDto, IPatientModel firstPatient, IPatientModel lastPatient)
        {
            if (SortDirection == null || SortDirection == ListSortDirection.Ascending)
            {
                if (Compare(firstPatient, updatedPatientDto) > 0 && !_cache.ContainsKey(0))
                {
                    return false;
                }

                if (Compare(lastPatient, updatedPatientDto) < 0)
                {
                    return false;
                }
            }
            else
            {
                if (Compare(firstPatient, updatedPatientDto) < 0 && !_cache.ContainsKey(0))
                {
                    return false;
                }

                if (Compare(lastPatient, updatedPatientDto) > 0)
                {
                    return false;
                }
            }

            // The old entry is removed first; later cached pages shift up by one to close the gap.
            int indexOld = HandleDeletionInCache(updatedPatientModel);

            // Only an IPatientModelInternal can take the new DTO; any other model returns false,
            // so the caller reloads.
            IPatientModelInternal modelInternal = updatedPatientModel as IPatientModelInternal;
            if (modelInternal == null)
            {
                return false;
            }

            // The model instance is reused with the new data, so a Move event names the same
            // object that listeners already hold.
            modelInternal.Patient = updatedPatientDto;
            int indexNew = -1;

            // The IF condition makes sure that the inserted items really need to be inserted. i.e fulfil the searched doctor criteria.
            if ((modelInternal.Patient.AttendingDoctorId != null
                 && modelInternal.Patient.AttendingDoctorId == _attendingDoctorId)
                || _attendingDoctorId == 0)
            {
                // HandleInsertInCache may still return -1, for example for a deleted patient or
                // when no slot is found in the cached pages.
                indexNew = HandleInsertInCache(updatedPatientModel);
            }

            // If both indexes are present, a Move from indexOld to indexNew is raised (the event
            // constructor takes the new index before the old one), and no event at all when the
            // position is unchanged. If only removal happened, Remove is raised and Count drops by
            // one, not below zero. If only insertion happened, Add is raised and Count rises by
            // one. If neither happened, nothing is raised and true is still returned.
            if (indexOld >= 0 && indexNew >= 0)
            {
                if (indexOld == indexNew)
                {
                    return true;
                }

                var moved = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, updatedPatientModel, indexNew, indexOld);

                RaiseCollectionChanged(false, moved);
            }
            else if (indexOld >= 0)
            {
                var moved = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, updatedPatientModel, indexOld);

                if (_count > 0)
                {
                    _count--;
                }

                RaiseCollectionChanged(false, moved);
            }
            else if (indexNew >= 0)
            {
                var moved = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, updatedPatientModel, indexNew);

                _count++;

                RaiseCollectionChanged(false, moved);
            }

            return true;
        }

        /// <summary>
        /// Removes a model, found with IndexOf (that is, through its Equals), from the first cached
        /// page that holds it, and returns its absolute index or -1. Every caller in this class
        /// already holds _lock.
        /// </summary>
        private int HandleDeletionInCache(IPatientModel updatedPatientModel)
        {
            int removePosition = -1;
            if (_cache.Keys.Any())
            {
                foreach (int key in _cache.Keys)
                {
                    IList<IPatientModel> items = _cache[key];

                    int indexWithinPage = items.IndexOf(updatedPatientModel);
                    if (indexWithinPage >= 0)
                    {
                        removePosition = key * _pageSize + indexWithinPage;
                        items.Remove(updatedPatientModel);
                        break;
                    }
                }
                // The following cached pages then shift up, with page k receiving the first item
                // of page k+1. Example at 50 per page: a removal at 60 (page 1, offset 10) pulls
                // page 2's first item onto page 1, page 3's onto page 2, and so on, leaving the
                // last cached page one item shorter.
                int lastPageIndex = _cache.Keys.Max();

                if (removePosition >= 0)
                {
                    int firstPageWithIndex = removePosition / _pageSize;
                    // Reading _cache[pageIndex + 1] requires consecutive cached pages, as
                    // ExecuteCacheUpdate builds them.
                    for (int pageIndex = firstPageWithIndex; pageIndex < lastPageIndex; pageIndex++)
                    {
                        IList<IPatientModel> items = _cache[pageIndex];
                        IList<IPatientModel> next = _cache[pageIndex + 1];

                        if (next.Count > 0)
                        {
                            IPatientModel move = next[0];
                            items.Add(move);
                            next.RemoveAt(0);
                        }
                        else
                        {
                            // A following page with nothing left to give is dropped from both the
                            // cache and the window, and the loop bound shrinks accordingly.
                            _cache.Remove(pageIndex + 1);
                            _cachedPagesController.Remove(pageIndex + 1);
                            lastPageIndex = _cache.Keys.Max();
                        }
                    }
                }
            }

            return removePosition;
        }

        /// <summary>
        /// Inserts a model into the cached pages at its sort position and returns its absolute
        /// index, or -1 when no slot is found. Later cached pages then pass overflowing items
        /// forward.
        /// </summary>
        private int HandleInsertInCache(IPatientModel updatedPatientModel)
        {
            int position = -1;

            // no inserting of deleted data
            if (_includeDeleted == null || _includeDeleted.Value == false)
            {
                // Deleted models are inserted only when _includeDeleted is explicitly true; null
                // is treated as hiding them here, without consulting
                // PatientFilter.ShowDeletedData.
                if (updatedPatientModel.IsDeleted)
                {
                    return position;
                }
            }

            lock (_lock)
            {
                if (_cache.Keys.Any())
                {
                    foreach (int key in _cache.Keys)
                    {
                        int newIndex = -1;
                        IList<IPatientModel> items = _cache[key];

                        // The slot lies in front of the first cached item that sorts after the new
                        // one. For ascending or unset order, that is the first item with Compare >
                        // 0; for descending order, the first with Compare < 0. The ascending
                        // branch always ends in continue or break, so the result < 0 test is
                        // reached only in descending order.
                        for (int index = 0; index < items.Count; index++)
                        {
                            IPatientModel cachedItem = items[index];
                            int result = Compare(cachedItem, updatedPatientModel);

                            if (SortDirection == null || SortDirection == ListSortDirection.Ascending)
                            {
                                if (result <= 0)
                                {
                                    continue;
                                }

                                // A slot at index 0 is accepted only on page 0. On any other page
                                // the inner loop stops without a slot and the scan moves on to the
                                // next page. A patient sorting after every cached item is not
                                // inserted either.
                                if ((key != 0 || index != 0) && index <= 0)
                                {
                                    break;
                                }
                                newIndex = index;
                                break;
                            }

                            if (result < 0)
                            {
                                if ((key != 0 || index != 0) && index <= 0)
                                {
                                    break;
                                }
                                
                                newIndex = index;
                                break;
                            }
                        }

                        if (newIndex >= 0)
                        {
                            items.Insert(newIndex, updatedPatientModel);
                            // Example: slot 4 on page 2 at 50 per page gives 104.
                            position = key * _pageSize + newIndex;
                            break;
                        }
                    }

                    if (position >= 0)
                    {
                        int firstPageWithIndex = position / _pageSize;
                        // Walks forward from the insert page while pages are cached. A page with
                        // more than _pageSize items hands its last item to the front of the next
                        // page; for example, page 2 at 51 items passes one to page 3, which may
                        // then pass one to page 4. Past the last cached page, the item is dropped.
                        for (int pageIndex = firstPageWithIndex; _cache.Keys.Contains(pageIndex); pageIndex++)
                        {
                            if (_cache[pageIndex].Count > _pageSize)
                            {
                                IList<IPatientModel> items = _cache[pageIndex];
                                IPatientModel lastOrDefault = items[items.Count - 1];
                                items.RemoveAt(items.Count - 1);
                                IList<IPatientModel> next = _cache.Keys.Contains(pageIndex + 1) ? _cache[pageIndex + 1] : null;
                                next?.Insert(0, lastOrDefault);
                            }
                        }
                    }
                }
            }

            return position;
        }

        /// <summary>
        /// Patches the cache for one modified patient, entirely under _lock, and reloads whenever a
        /// patch is not possible.
        /// </summary>
        private void HandlePatientModifiedNotification(Data.Dto.PatientDto patient)
        {
            // The comparisons below call Equals on SortMemberPath, so nothing is patched while it
            // is null.
            if (SortMemberPath == null)
            {
                return;
            }

            if (patient.Guid != Guid.Empty)
            {
                lock (_lock)
                {
                    // A patient that no longer matches leaves the list: the list reloads if the
                    // patient is currently cached; otherwise the change is ignored.
                    if (!CheckFilter(patient))
                    {
                        if (_cache.Select(entry => entry.Value.FirstOrDefault(item => item.Guid == patient.Guid))
                                  .FirstOrDefault(item => item != null) != null)
                        {
                            PerformLockedUpdateByReload(false);
                        }
                        return;
                    }

                    SortedDictionary<int, IList<IPatientModel>>.KeyCollection cachedPagesKeys = _cache.Keys;
                    IPatientModel firstPatient = null;
                    IPatientModel lastPatient = null;
                    IPatientModel foundPatient = null;

                    // One ordered pass finds the first and last cached patients, which bound the
                    // cached range, and the cached instance of this patient.
                    foreach (int key in cachedPagesKeys)
                    {
                        foreach (IPatientModel patientModel in _cache[key])
                        {
                            if (firstPatient == null)
                            {
                                firstPatient = patientModel;
                            }

                            lastPatient = patientModel;

                            if (patientModel.Guid.Equals(patient.Guid))
                            {
                                foundPatient = patientModel;
                            }
                        }
                    }

                    // Without any cached patient there is no range to compare against.
                    if (lastPatient == null || firstPatient == null)
                    {
                        PerformLockedUpdateByReload(false);
                        return;
                    }

                    if (foundPatient != null)
                    {
                        IPatientModelInternal patientModelInternal = foundPatient as IPatientModelInternal;
                        if (patientModelInternal == null)
                        {
                            return;
                        }

                        // A change that affects sorting or membership is handled by moving the
                        // patient in place, or by a reload if that fails. Any other change only
                        // swaps the data held by the model below, with no collection event.
                        if (IsCacheUpdateNecessaryDueToSortingChanges(foundPatient, patient))
                        {
                            if (!SortCacheItemsDueToSortingChanges(foundPatient, patient, firstPatient, lastPatient))
                            {
                                PerformLockedUpdateByReload(false);
                            }

                            return;
                        }

                        // resorting not necessary just new patient data need to be set to the internal model.
                        patientModelInternal.Patient = patient;
                    }
                    else
                    {
                        // Not cached but matching the filter: the patient may have entered the
                        // list or moved into the cached range.
                        UpdateCacheIfNecessaryDueToSortingChanges(patient, firstPatient, lastPatient);
                    }
                }
            }
            else
            {
                // Without a Guid the patient cannot be matched to a cached model.
                PerformLockedUpdateByReload(false);
            }
        }

        /// <summary>
        /// Tests a DTO against the doctor filter and the search text; the deleted flag is not
        /// checked here.
        /// </summary>
        public bool CheckFilter(Data.Dto.PatientDto patientDto)
        {
            lock (_lock)
            {
                if (_attendingDoctorId > 0)
                {
                    if (patientDto.AttendingDoctorId == null)
                    {
                        return false;
                    }

                    if (patientDto.AttendingDoctorId != _attendingDoctorId)
                    {
                        return false;
                    }
                }

                // A trailing '%' is removed before matching.
                string filter = _searchText;
                if (_searchText.Length > 0 && _searchText[_searchText.Length - 1] == '%')
                {
                    filter = _searchText.Substring(0, _searchText.Length - 1);
                }

                // Date-like text matches when the birth date or the latest media date falls on the
                // same calendar day; such text never falls back to name matching.
                if (DateTime.TryParse(filter, out DateTime dateArgument))
                {
                    if (CheckFilter(patientDto.BirthDate, dateArgument))
                    {
                        return true;
                    }

                    if (CheckFilter(patientDto.LatestMediaDate, dateArgument))
                    {
                        return true;
                    }

                    return false;
                }

                // Empty text matches every patient.
                if (string.IsNullOrEmpty(filter))
                {
                    return true;
                }

                // Otherwise the text must be a case-insensitive prefix of the last name, first
                // name or card id; for example, "a12" matches card id "A1234" but not "XA12".
                if (CheckFilter(patientDto.LastName, filter))
                {
                    return true;
                }

                if (CheckFilter(patientDto.FirstName, filter))
                {
                    return true;
                }

                if (CheckFilter(patientDto.CardId, filter))
                {
                    return true;
                }

                return false;
            }
        }

        private static bool CheckFilter(string argument, string filter)
        {
            if (string.IsNullOrEmpty(argument))
            {
                return false;
            }

            // IndexOf == 0 means the filter is a prefix; a null or empty argument never matches.
            return argument.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        private static bool CheckFilter(DateTime? argument, DateTime filter)
        {
            if (argument == null)
            {
                return false;
            }

            // The time of day is ignored on both sides.
            return ((DateTime)argument).Date == filter.Date;
        }

        #endregion

        #region Handle Patient deleted/restored notification

        /// <summary>
        /// While deleted patients are shown, only the page holding the patient is refetched, and
        /// only if that page is cached, followed by a Reset. While they are hidden, the whole
        /// window is reloaded.
        /// </summary>
        private async void HandlePatientDeletedNotification(Data.Dto.PatientDto patient)
        {
            bool raiseEvent = true;
            if (_includeDeleted ?? PatientFilter.ShowDeletedData)
            {
                // The page comes from a synchronous row-number query.
                int pageIndex = GetPageIndexOfPatientWithPaging(patient.Guid);
                //  If patient is on a page where no patient was removed and if patient is on a page that is included in the cache -> refresh it.
                if (pageIndex >= 0 && _cache.ContainsKey(pageIndex))
                {
                    raiseEvent = false;
                    EnableDeferredEventRaising(false);

                    // The single page is requested through LoadPagesAsync and stored only if it is
                    // still in the window when it arrives.
                    await LoadPagesAsync(new[] { pageIndex }, _pageSize);

                    CollectionChanged?.Invoke(this, new PatientCollectionChangedEventArgs(false, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)));
                }
            }
            else
            {
                // If deleted patients should not be shown. -> no new list items may be inserted -> reload everything.
                raiseEvent = false;
                EnableDeferredEventRaising(false);
                // ReloadCache captures the last accessed page before clearing, so the rebuilt
                // window stays centred where reading last happened.
                ReloadCache();
            }

            // Count is then re-queried. Its PropertyChanged is raised only when neither branch
            // reloaded anything: deleted patients are shown, but the patient's page is not cached
            // or its row was not found.
            await GetCountAsync();

            if (raiseEvent)
            {
                RaisePropertyChanged($"{nameof(Count)}");
            }
        }

        private void HandlePatientRestoredNotification(Data.Dto.PatientDto patient)
        {
        }
        #endregion

        /// <summary>
        /// Relevant only while deleted patients are shown; otherwise the patient already left the
        /// list when it was deleted. Either way Count drops by one, not below zero; a cached patient
        /// also raises Remove.
        /// </summary>
        private void HandlePatientPermanentlyDeletedNotification(Data.Dto.PatientDto patient)
        {
            if (!(_includeDeleted ?? PatientFilter.ShowDeletedData))
            {
                return;
            }

            lock (_lock)
            {
                // TryGetCachedPatient matches by Guid. When no cached page holds the patient,
                // HandleDeletionInCache reports -1 and only Count is lowered below.
                IPatientModel patientModel = TryGetCachedPatient(patient);
                int index = HandleDeletionInCache(patientModel);
                if (index >= 0)
                {
                    if (_count > 0)
                    {
                        _count--;
                    }

                    RaiseCollectionChanged(false, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, patientModel, index));
                }
                else
                {
                    if (_count > 0)
                    {
                        _count--;
                        RaisePropertyChanged(nameof(Count));
                    }
                }
            }
        }

        /// <summary>
        /// The caller holds _lock. Matching is by Guid, and the cached instance itself is returned
        /// so that HandleDeletionInCache can find it by equality.
        /// </summary>
        private IPatientModel TryGetCachedPatient(Data.Dto.PatientDto patient)
        {
            foreach (int key in _cache.Keys)
            {
                foreach (var patientModel in _cache[key])
                {
                    if (patientModel.Guid.Equals(patient.Guid))
                    {
                        return patientModel;
                    }
                }
            }

            return null;
        }

        private void HandlePatientNotificationByAction(Data.Dto.PatientDto patient, Data.PatientManagement.Contracts.NotificationAction action)
        {
            switch (action)
            {
                case Data.PatientManagement.Contracts.NotificationAction.Created:
                    HandlePatientCreatedNotification(patient);
                    break;
                case Data.PatientManagement.Contracts.NotificationAction.Modified:
                    HandlePatientModifiedNotification(patient);
                    break;
                case Data.PatientManagement.Contracts.NotificationAction.Deleted:
                    HandlePatientDeletedNotification(patient);
                    break;
                case Data.PatientManagement.Contracts.NotificationAction.Restored:
                    break;
                case Data.PatientManagement.Contracts.NotificationAction.Permanently_Deleted:
                    HandlePatientPermanentlyDeletedNotification(patient);
                    break;
                default:
                    // An action outside the values handled above throws
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException($"The value '{action}'" +
                                                          $" for the notification action" +
                                                          $" of type '{action.GetType().FullName}'" +
                                                          $" is unknown and not supported.");
            }
        }

        private void HandlePatientNotification(Data.PatientManagement.Contracts.PatientNotification notification)
        {
            Data.Dto.PatientDto patient = notification?.Dto;
            if (patient == null)
            {
                return;
            }

            // Fine-grained patching needs both paging and a Guid; without paging, the single page
            // is simply refetched by a full reload. A null notification or a null DTO is ignored.
            if (UsesPaging && patient.Guid != Guid.Empty)
            {
                HandlePatientNotificationByAction(patient, notification.NotificationAction);
            }
            else
            {
                PerformLockedUpdateByReload(false);
            }
        }

        #endregion

        #region event invocation

        /// <summary>
        /// CallerMemberName supplies the caller's name when no name is passed; every call in this
        /// class passes one explicitly.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The bool becomes the first PatientCollectionChangedEventArgs argument; every call in
        /// this class passes false.
        /// </summary>
        private void RaiseCollectionChanged(bool selectFirstItemInList, NotifyCollectionChangedEventArgs eventArgs)
        {
            CollectionChanged?.Invoke(this, new PatientCollectionChangedEventArgs(selectFirstItemInList, eventArgs));
        }

        #endregion

        #region setter

        private void SetHalfCacheSizeInPages(int value)
        {
            if (!UsesPaging)
            {
                return;
            }

            lock (_lock)
            {
                // The value is clamped between the minimum and maximum from PatientListDefinitions
                // before the comparison, so an out-of-range value that clamps to the current one
                // changes nothing.
                value = Math.Min(PatientListDefinitions.MaximumHalfCacheSizeInPages, Math.Max(value, PatientListDefinitions.MinimumHalfCacheSizeInPages));

                if (_isDisposed || _halfCacheSizeInPages == value)
                {
                    return;
                }

                _halfCacheSizeInPages = value;
                // Example: half 3 gives a 7-page window. The new size applies from the next
                // ExecuteCacheUpdate; cached pages are not touched now.
                _cacheSizeInPages = 2 * _halfCacheSizeInPages + 1;
            }

            RaisePropertyChanged(nameof(HalfCacheSizeInPages));
        }

        private void SetPageSize(int value)
        {
            if (!UsesPaging)
            {
                return;
            }

            lock (_lock)
            {
                // Same clamping as for the cache size; cached pages keep their old size until the
                // next reload.
                value = Math.Min(PatientListDefinitions.MaximumPageSize, Math.Max(value, PatientListDefinitions.MinimumPageSize));

                if (_isDisposed || _pageSize == value)
                {
                    return;
                }

                _pageSize = value;
            }

            RaisePropertyChanged(nameof(PageSize));
        }

        /// <summary>
        /// async void, so the property setter returns at the first await; PropertyChanged follows
        /// once the reload completes.
        /// </summary>
        private async void SetSearchText(string value)
        {
            if (_isDisposed)
            {
                return;
            }

            bool newStringIsNullOrWhiteSpace = string.IsNullOrWhiteSpace(value);
            // Whitespace input counts as unchanged when the default text is already set, so
            // clearing an already empty box does not reload.
            if (_searchText == value || (newStringIsNullOrWhiteSpace && _searchText == PatientListDefinitions.DefaultSearchText))
            {
                return;
            }

            // Null or whitespace is stored as the default text.
            _searchText = newStringIsNullOrWhiteSpace ? PatientListDefinitions.DefaultSearchText : value;

            // Flagged as a settings change, so the window restarts at page 0 and listeners receive
            // the flag in the Reset.
            await PerformUpdateByReload(true);

            RaisePropertyChanged(nameof(SearchText));
        }

        /// <summary>
        /// Shared setter for the sort, doctor and deleted properties. Equals here is object.Equals,
        /// so boxed nullable values compare by value and null equals null.
        /// </summary>
        private void SetProperty<T>(ref T member, T value, [CallerMemberName] string propertyName = null)
        {
            lock (_lock)
            {
                if (_isDisposed || Equals(member, value))
                {
                    return;
                }

                member = value;
            }

            // The reload runs outside the lock. PropertyChanged is posted to the current
            // SynchronizationContext only after the reload has run to completion, and propertyName
            // is the calling setter's property, e.g. "AttendingDoctorId".
            ObservedTask.ObserveExceptions(ObservedTask.ObserveExceptions(PerformUpdateByReload(true))
                             .ContinueWith(task => RaisePropertyChanged(propertyName),
                                 CancellationToken.None,
                                 TaskContinuationOptions.OnlyOnRanToCompletion,
                                 TaskScheduler.FromCurrentSynchronizationContext()));
        }

        #endregion

        #region asynchronous methods

        /// <summary>
        /// The receiver's callbacks return at once; the actual handling runs through
        /// ObservedTask.RunObserved.
        /// </summary>
        private void HandleMediaMovedNotificationAsync(MediaMovedNotification notification)
        {
            ObservedTask.RunObserved(() => HandleMediaMovedNotification());
        }

        private void HandlePatientBulkSaveNotificationAsync(PatientBulkSaveNotification notification)
        {
            ObservedTask.RunObserved(() => HandlePatientBulkSaveNotification(notification));
        }

        private void HandlePatientNotificationAsync(Data.PatientManagement.Contracts.PatientNotification notification)
        {
            ObservedTask.RunObserved(() => HandlePatientNotification(notification));
        }

        private void HandleShowDeletedDataChangedAsync(bool showDeleted)
        {
            ObservedTask.RunObserved(() => HandleShowDeletedDataChanged(showDeleted));
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Ordering used to place a DTO relative to cached models: the sort member's field comes
        /// first, then the remaining fields as tie-breakers, ending with Key. A positive result
        /// means patientModel sorts after updatedPatient in ascending order. Strings use
        /// culture-sensitive comparison, in which null sorts before any text; an unknown sort
        /// member always yields -1.
        /// </summary>
        private int Compare(IPatientModel patientModel, Data.Dto.PatientDto updatedPatient)
        {
            if (SortMemberPath.Equals(PatientListDefinitions.LastNamePropertyName))
            {
                int result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                // Example: with equal last and first names, a model with a birth date against a
                // DTO without one gives CompareByDate 1, so the model sorts after.
                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.FirstNamePropertyName))
            {
                int result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.BirthDatePropertyName))
            {
                int result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.LatestMediaDatePropertyName))
            {
                int result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.CardIdPropertyName))
            {
                int result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            return -1;
        }

        /// <summary>
        /// Same key order as the DTO overload; HandleInsertInCache uses this one to compare cached
        /// models with the moved model. Both overloads must stay identical, or range checks and
        /// insert positions disagree.
        /// </summary>
        private int Compare(IPatientModel patientModel, IPatientModel updatedPatient)
        {
            if (SortMemberPath.Equals(PatientListDefinitions.LastNamePropertyName))
            {
                int result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.FirstNamePropertyName))
            {
                int result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.BirthDatePropertyName))
            {
                int result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.LatestMediaDatePropertyName))
            {
                int result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            if (SortMemberPath.Equals(PatientListDefinitions.CardIdPropertyName))
            {
                int result = string.Compare(patientModel.CardId, updatedPatient.CardId, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.LastName, updatedPatient.LastName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(patientModel.FirstName, updatedPatient.FirstName, StringComparison.CurrentCulture);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.BirthDate, updatedPatient.BirthDate);

                if (result != 0)
                {
                    return result;
                }

                result = CompareByDate(patientModel.LatestMediaDate, updatedPatient.LatestMediaDate);

                if (result != 0)
                {
                    return result;
                }

                return CompareByKey(patientModel.Key, updatedPatient.Key);
            }

            return -1;
        }

        /// <summary>
        /// A missing date sorts before any date; two missing dates are equal.
        /// </summary>
        private int CompareByDate(DateTime? patientModelDate, DateTime? updatedPatientDate)
        {
            if (patientModelDate != null)
            {
                if (updatedPatientDate == null)
                {
                    return 1;
                }
                else
                {
                    return DateTime.Compare((DateTime)(patientModelDate), (DateTime)(updatedPatientDate));
                }
            }
            else
            {
                if (updatedPatientDate != null)
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Final tie-breaker, so two patients with different keys never compare equal; for example,
        /// 7 against 12 gives -1.
        /// </summary>
        private int CompareByKey(int patientModelKey, int updatedPatientKey)
        {
            if (patientModelKey > updatedPatientKey)
            {
                return 1;
            }

            if (patientModelKey == updatedPatientKey)
            {
                return 0;
            }

            return -1;
        }
        #endregion
    }
}
