/*
 * Backs the patient list view model's construction, initialization, patient selection, scrolling,
 * refresh and reactions to list, configuration and user events. A nesting counter, guarded by a
 * lock on the initialize-complete ManualResetEvent, tracks open configure blocks. Opening the
 * first block resets the event. Closing the last one sets it, cancels the pending prepare-for-view
 * operation, applies the refresh flag and prepares the view again. WaitForInitializeCompletedAsync
 * and Dispose wait on that same event. Public methods turn ObjectDisposedException into
 * OperationCanceledException, so callers only have to handle cancellation.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts.Controllers;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Fundamentals;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ConfigurationSection.ViewModel;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Async.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Virtualization;
using VelnoLin.Tools.Weak;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        public PatientListViewModel(IPatientListDataProvider dataProvider, IUserManager userManager, IFenterixCategorizedConfiguration configurationManager, IHipaaConfigurationGateway hipaaConfigurationGateway, IFenterixEventAggregator eventAggregator)
        {
            _wdc = new WeakDelegateCollection();

            _updateSelectedPatientOperation = new AsyncSingularExecutor();

            _selectionChangeOperation = new AsyncDelayedSingularExecutor();

            _prepareForViewOperation = new AsyncDelayedSingularExecutor();

            _scrollOperation = new AsyncSingularExecutor();

            _updateSliderDataOperation = new AsyncSingularExecutor();

            // Starts unsignalled, so anything waiting for initialization blocks until
            // InitializeAsync or the closing of a configure block sets it.
            _initializeCompleteWaitHandle = new ManualResetEvent(false);

            // A new instance starts with a refresh pending, counts as hidden and applies HIPAA
            // rules until InitializeAsync says otherwise.
            _needRefresh = true;
            _isHidden = true;
            _applyHipaa = true;

            _configurationManager = configurationManager;
            _userManager = userManager;
            _eventAggregator = eventAggregator;
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _eventSubscriptions = new WeakEventSubscriptionManager(this, eventAggregator);

            _viewportSize = 64;
            ConfigurationViewModel = new PatientListConfigurationViewModel(_configurationManager);
            ApplyDataProvider(dataProvider);
        }

        /// <exception cref="OperationCanceledException"/>
        public async Task InitializeAsync(string viewClass, bool applyHipaa = true, CancellationToken cancellationToken = default)
        {
            // Passing true means that closing this block forces a refresh and a fresh
            // prepare-for-view once the HIPAA configuration is in place.
            using (ConfigureBlock(true))
            {
                SortColumn = "Name";
                SortDirection = ListSortDirection.Ascending;
                _applyHipaa = applyHipaa;

                var hipaaConfig = await _hipaaConfigurationGateway.GetHipaaConfigurationAsync(cancellationToken).ConfigureAwait(true);
                ApplyHipaaConfig(hipaaConfig);
                
                // Wakes waiters as soon as the configuration is applied; closing the outermost
                // block sets the event again.
                _ = _initializeCompleteWaitHandle.Set();
            }
        }

        /// <exception cref="OperationCanceledException"/>
        public Task<bool> WaitForInitializeCompletedAsync(int timeout = -1, CancellationToken cancellationToken = default)
        {
            try
            {
                // Locks the same object as ConfigureBlock, so the wait task is taken while no
                // block is opening or closing.
                lock (_initializeCompleteWaitHandle)
                {
                    // A default token cannot be cancelled, so the token-less overload is used; the
                    // timeout, -1 by default, is passed through unchanged.
                    return cancellationToken.CanBeCanceled
                        ? _initializeCompleteWaitHandle.GetWaitTask(timeout, cancellationToken)
                        : _initializeCompleteWaitHandle.GetWaitTask(timeout);
                }
            }
            catch (ObjectDisposedException)
            {
                throw new OperationCanceledException("Object was already disposed.");
            }
        }

        /// <summary>
        /// Try select patient
        /// </summary>
        /// <exception cref="OperationCanceledException"/>
        public async Task<bool> SelectPatientAsync(IPatientModel patient, bool force = false, bool scrollToSelection = false, CancellationToken cancellationToken = default)
        {
            // The provider's position for this patient goes straight to the index overload, which
            // decides what that position selects.
            return await SelectPatientAsync(DataProvider.IndexOf(patient), force, scrollToSelection, cancellationToken).ConfigureAwait(true);
        }

        /// <exception cref="OperationCanceledException"/>
        public async Task<bool> SelectPatientAsync(int index, bool force = false, bool scrollToSelection = false, CancellationToken cancellationToken = default)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                var tcs = new TaskCompletionSource<bool>();
                // Scrolling starts at once and runs alongside the selection instead of after it.
                var scrolling = scrollToSelection ? ScrollToSelectionAsync() : Task.CompletedTask;

                var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // The 333 ms delay decides whether the selection counts as fast or slow; the
                // linked source lets it be cancelled without touching the caller's token.
                var delayTask = Task.Delay(333, cts.Token);
                var selectionTask = ApplyPatientView(index, tcs, force);

                // If the selection finishes within 333 ms, no configure block is opened and
                // waiters are never held back. If it takes 500 ms, the delay wins and the slower
                // path runs.
                var firstDone = await Task.WhenAny(selectionTask, delayTask).ConfigureAwait(true);
                if (firstDone == selectionTask)
                {
                    if (!delayTask.IsCompleted)
                    {
                        cts.Cancel();
                        // Awaiting the cancelled delay observes its OperationCanceledException
                        // here, so it does not surface later.
                        try { await delayTask.ConfigureAwait(true); } catch (OperationCanceledException) { }
                    }
                    await Task.WhenAll(selectionTask, scrolling).ConfigureAwait(true);
                    return await selectionTask.ResultAwaiter(cancellationToken).ConfigureAwait(true);
                }

                // Slow selections hold a configure block, so the wait handle stays reset until
                // selection and scrolling finish. Closing it passes false as the refresh flag.
                using (ConfigureBlock(false))
                {
                    await selectionTask.ConfigureAwait(true);

                    var res = await selectionTask.ResultAwaiter(cancellationToken).ConfigureAwait(true);

                    await scrolling.ConfigureAwait(true);
                    return res;
                }
            }
            catch (ObjectDisposedException)
            {
                throw new OperationCanceledException("Object was already disposed.");
            }
        }

        /// <exception cref="OperationCanceledException"/>
        public async Task SelectPatientAsync(int index, int delay = 0, bool scrollToSelection = false, CancellationToken cancellationToken = default)
        {
            try
            {
                var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // With the default delay of 0 the timer may already be complete when raced, so the
                // fast branch skips cancelling it.
                var timerTask = Task.Delay(delay, cts.Token);

                // This overload always waits for the full selection, with a fresh completion
                // source and force off, before any scrolling or data loading.
                await ApplyPatientView(index, new TaskCompletionSource<bool>(), false).ConfigureAwait(true);

                Task scrolling = null;
                if (scrollToSelection)
                {
                    scrolling = ScrollToSelectionAsync();
                }

                // The viewport reload begins only after the preparable info has been reset, so it
                // works from the new selection.
                var dataTask = OnViewportChangedAsync(await ResetPreparableInfoAsync().ConfigureAwait(true));

                var firstDone = await Task.WhenAny(dataTask, timerTask).ConfigureAwait(true);

                // Both branches await the data inside ConfigureBlock(false); only the fast branch
                // also cancels and observes the timer.
                if (firstDone == dataTask)
                {
                    if (!timerTask.IsCompleted)
                    {
                        cts.Cancel();
                        try { await timerTask.ConfigureAwait(true); } catch (OperationCanceledException) { }
                    }

                    using (ConfigureBlock(false))
                    {
                        await dataTask.ConfigureAwait(true);
                    }

                    if (scrolling != null)
                    {
                        await scrolling.ConfigureAwait(true);
                    }

                    return;
                }

                {
                    // When the timer wins, it has already finished, so nothing is cancelled before
                    // waiting for the data.
                    using (ConfigureBlock(false))
                    {
                        await dataTask.ConfigureAwait(true);
                    }
                }

                if (scrolling != null)
                {
                    await scrolling.ConfigureAwait(true);
                }

                return;
            }
            catch (ObjectDisposedException)
            {
                throw new OperationCanceledException("Object was already disposed.");
            }
        }

        public async Task ScrollToSelectionAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // Holding a block with true means that, when the scroll ends, the refresh is
                // forced and the view is prepared again.
                using (ConfigureBlock(true))
                {
                    // Both scroll methods share one _scrollOperation executor; passing this as
                    // state keeps the lambda from capturing the instance.
                    await _scrollOperation.UseExecutionSpaceAsync(this, (self, ct) => self.OnScrollAsync(ct), cancellationToken).ConfigureAwait(true);
                }
            }
            catch (ObjectDisposedException)
            {
                throw new OperationCanceledException("Object was already disposed.");
            }
        }

        public async Task ScrollToTopAsync(CancellationToken cancellationToken = default)
        {
            // nothing to do, return success
            if (_preparableInfo == null) { return; }

            try
            {
                using (ConfigureBlock(true))
                {
                    await _scrollOperation.UseExecutionSpaceAsync(this, (self, ct) => self.OnScrollToTopAsync(ct), cancellationToken).ConfigureAwait(true);
                }
            }
            catch (ObjectDisposedException)
            {
                throw new OperationCanceledException("Object was already disposed.");
            }
        }

        public async Task RefreshAsync(bool background = false, bool clearCache = true, ScrollBehaviour desiredScrollBehaviour = default, CancellationToken cancellationToken = default)
        {
            try
            {
                using (ConfigureBlock(null))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // The cache is cleared by default; pass false to keep cached rows and only
                    // reload the viewport.
                    if (clearCache) { await OnClearCacheAsync(cancellationToken: cancellationToken).ConfigureAwait(true); }

                    switch (desiredScrollBehaviour)
                    {
                        // Disabled skips both the scroll and the viewport reload, so only the
                        // cache clear and the flag reset happen.
                        case ScrollBehaviour.Disabled:
                            break;
                        case ScrollBehaviour.ScrollToTop:
                            // The scroll is not awaited and the reload is async void, so
                            // RefreshAsync can return before either finishes.
                            _ = ScrollToTopAsync();
                            OnViewportChangedAsync();
                            break;
                        case ScrollBehaviour.ScrollToSelection:
                            _ = ScrollToSelectionAsync();
                            OnViewportChangedAsync();
                            break;
                        // Any value without its own case, the enum's default included, reloads the
                        // viewport without scrolling.
                        default: OnViewportChangedAsync();
                            break;
                    }

                    NeedRefresh = false;
                }
            }
            catch (ObjectDisposedException)
            {
                throw new OperationCanceledException("Object was already disposed.");
            }
        }

        public IDisposable ConfigureBlock(bool? needRefresh = default)
        {
            lock (_initializeCompleteWaitHandle)
            {
                // Only the first opener resets the event; nested opens just raise the counter.
                if (++_configuringBlockCounter is 1)
                {
                    try
                    {
                        _ = _initializeCompleteWaitHandle.Reset();
                    }
                    catch (ObjectDisposedException)
                    {
                        throw new OperationCanceledException("Object was already disposed.");
                    }
                }
            }

            return new DisposableHandle(() =>
            {
                lock (_initializeCompleteWaitHandle)
                {
                    // Using <= 0 and then forcing zero keeps an extra close from leaving the
                    // counter negative and blocking the next reset.
                    if (--_configuringBlockCounter <= 0)
                    {
                        // The flag is resolved when the block closes, not when it opens, so
                        // changes made inside the block count.
                        needRefresh ??= NeedRefresh;

                        _configuringBlockCounter = 0;
                        _ = _initializeCompleteWaitHandle.Set();

                        // Cancelling the pending prepare before starting a new one keeps a stale
                        // preparation from running after the new one.
                        _ = _prepareForViewOperation.Cancel();

                        _ = ApplyNeedRefresh(needRefresh.Value, true);
                        _ = PrepareForView(true);
                    }
                }
            });
        }

        public IDisposable FrozenViewPortBlock(bool? needRefresh = default)
        {
            // Counted with Interlocked rather than the configure lock; frozen blocks never touch
            // the wait handle.
            _ = Interlocked.Increment(ref _frozenViewPortBlockCounter);
            return new DisposableHandle(() =>
            {
                if (Interlocked.Decrement(ref _frozenViewPortBlockCounter) <= 0)
                {
                    needRefresh ??= NeedRefresh;
                    _ = ApplyNeedRefresh(needRefresh.Value);
                    // When the last frozen block closes, the list scrolls back to the selection
                    // after the refresh flag has been applied.
                    _ = ScrollToSelectionAsync();
                }
            });
        }

        public void Dispose()
        {
            // Dispose blocks while a configure block is open (InitializeAsync's too) until the last one
            // closes; with none open, as before InitializeAsync ever ran, it does not wait.
            if (IsConfiguring)
            {
                _ = _initializeCompleteWaitHandle.WaitOne();
            }
            // Disposal only releases the data provider; subscriptions and executors are left as
            // they are.
            OnDispose();
            GC.SuppressFinalize(this);
        }

        private void OnConfigurationSortChanged(object sender, PropertyChangedEventArgs args)
        {
            // A reference check: the configuration view model itself serves as the provider's sort
            // info, and the sort properties are raised only when it is swapped in.
            if (DataProvider.SortInfo != _configurationViewModel)
            {
                DataProvider.SortInfo = _configurationViewModel;
                NotifyPropertyChanged(nameof(SortColumn));
                NotifyPropertyChanged(nameof(SortDirection));
            }
        }

        private void OnVirtualCollectionUpdating(object sender, VirtualSlidingSlidingCacheCollectionUpdateEventArgs eventArgs)
        {
            // Updates that happen while configuring leave IsUpdating alone, so the busy state does
            // not flicker during setup.
            if (!IsConfiguring)
            {
                IsUpdating = true;
            }
        }

        private void OnVirtualCollectionUpdated(object sender, VirtualSlidingSlidingCacheCollectionUpdateEventArgs eventArgs)
        {
            if (!IsConfiguring)
            {
                IsUpdating = false;
                // A finished update outside configuration also clears the pending refresh.
                NeedRefresh = false;
            }
        }

        /// <summary>
        /// Being async void, any exception escapes to the synchronization context rather than to
        /// whoever raised the event.
        /// </summary>
        private async void OnPatientListViewChangedAsync(object sender, PatientListViewChangedEventArgs eventArgs)
        {
            switch (eventArgs.Reason)
            {
                case PatientListViewChangedReason.Filter:
                case PatientListViewChangedReason.Sort:

                    // Filter and sort changes mark a refresh as needed, reset the preparable info,
                    // then run a full refresh that clears the cache with default scrolling.
                    ApplyNeedRefresh(true);

                    await ResetPreparableInfoAsync(false).ConfigureAwait(true);

                    await RefreshAsync().ConfigureAwait(true);
                    break;

                // Selection changes are ignored here; selection goes through the
                // SelectPatientAsync overloads.
                case PatientListViewChangedReason.Selection:
                    break;
            }
        }

        private async void OnViewportChangedAsync()
        {
            await OnViewportChangedAsync(await ResetPreparableInfoAsync().ConfigureAwait(true)).ConfigureAwait(true);
        }

        private void OnDataViewPatientChanged(object sender, PatientListPatientChangedEventArgs eventArgs)
        {
            // Events without a patient are dropped before any id comparison.
            if (eventArgs.Patient is null) { return; }

            var patient = SelectedPatient;
            var selectedId = patient?.GetId();
            var eventId = eventArgs.Patient.GetId();

            // Only changes to the currently selected patient matter; events for any other id
            // return here.
            if (selectedId != eventId) { return; }

            switch (eventArgs.Reason)
            {
                case PatientListPatientChangedReason.NoReason:
                    // Replaces the selection with the updated instance the event carries.
                    SelectedPatient = (IPatientModel)eventArgs.Patient;
                    break;

                case PatientListPatientChangedReason.ConfirmationRequired:
                    // A patient that needs confirmation is deselected.
                    SelectedPatient = null;
                    break;
            }
        }

        public async void OnAttendingDoctorsChanged(UserListChangedEventArgs eventArgs)
        {
            // The attending-user provider's type name is passed as sender when resetting the
            // preparable info.
            await ResetPreparableInfoAsync(sender: typeof(IAttendingUserProvider).Name).ConfigureAwait(true);
        }

        public void OnHipaaConfigurationChanged(HipaaConfigurationChangedEventArgs eventArgs)
        {
            // Only the concrete PatientListConfigurationViewModel receives HIPAA updates; any
            // other configuration view model is left unchanged.
            if (_configurationViewModel is PatientListConfigurationViewModel { } configVm)
            {
                configVm.ApplyHipaaConfiguration((HipaaConfiguration)eventArgs);
            }
        }

        /// <summary>
        /// Kept as a weak delegate registered under its property name, so assigning it does not
        /// keep the target alive.
        /// </summary>
        internal ApplyFocusAsyncDelegate ApplyFocusAsync { get => this.GetRegisteredWeakDelegate<ApplyFocusAsyncDelegate>(nameof(ApplyFocusAsync)); set => this.ReplaceRegisteredWeakDelegate(value, nameof(ApplyFocusAsync)); }

        internal async Task OnShowAsync()
        {
            // Shown views are skipped. A hidden view is prepared first and refreshed only if this
            // model or its provider reports a pending refresh; a null provider counts as not
            // needing one.
            if (IsHidden)
            {
                await PrepareForView().ConfigureAwait(true);
                if (_needRefresh || (DataProvider?.NeedRefresh ?? false)) { await RefreshAsync().ConfigureAwait(true); }
            }
        }

        internal void OnHide()
        {
            // The hidden flag is set even before initialization, but OnHidden runs only after it.
            IsHidden = true;
            if (!IsInitialized) { return; }
            OnHidden();
        }

        internal void OnPatientConfirmed(IPatientModel patient)
        {
            // Each registered handler is called with its own PatientConfirmedEventArgs for the
            // same patient.
            _wdc.ForEach<EventHandler<PatientConfirmedEventArgs>>((del) => del(this, new PatientConfirmedEventArgs(patient)));
        }

        private void OnDispose()
        {
            DataProvider?.Dispose();
        }
    }
}
