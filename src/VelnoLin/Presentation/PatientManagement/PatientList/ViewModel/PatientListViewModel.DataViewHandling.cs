using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.Filters;
using VelnoLin.Presentation.PatientManagement.PatientList.View;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Virtualization;
using VelnoLin.Tools.Weak;

// ReSharper disable ExplicitCallerInfoArgument

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
  /// <summary>
  /// View model of the patient list.
  /// </summary>
  public sealed partial class PatientListViewModel
    : IPatientListViewModel
  {
    /// <summary>
    /// Called when one or more of the view filters has been changed in the data view.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="eventArgs">The event arguments.</param>
    private void OnDataViewFilterChanged(object sender, FilterInfoChangedEventArgs eventArgs)
    {
      // Filter-bound properties are raised again so bindings read the new filter state from the
      // provider.
      NotifyPropertyChanged(nameof(SearchText));
      NotifyPropertyChanged(nameof(DeletedFlag));
      NotifyPropertyChanged(nameof(AttendingDoctor));

      // Forwards the event to weakly held subscribers of the same delegate type, with this view
      // model as sender instead of the provider.
      _wdc.ForEach<EventHandler<FilterInfoChangedEventArgs>>(@delegate => @delegate(this, eventArgs));
    }

    /// <summary>
    /// Called when the sort description has been changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="eventArgs">The event arguments.</param>
    private void OnDataViewSortChanged(object sender, SortInfoChangedEventArgs eventArgs)
    {
      // Sort-bound properties are raised again so bindings read the new sort state.
      NotifyPropertyChanged(nameof(SortColumn));
      NotifyPropertyChanged(nameof(SortDirection));

      // Forwards the event to weakly held subscribers, with this view model as sender.
      _wdc.ForEach<EventHandler<SortInfoChangedEventArgs>>(@delegate => @delegate(this, eventArgs));
    }

    /// <summary>
    /// Ensures that the available slider data is shown as long as the view is in portrait mode.
    /// </summary>
    internal async void EnsureSliderDataAsync()
    {
      await this.AcquireSliderDataOperationAsync();
      // With no configuration view model the view is treated as portrait.
      var viewMode = ConfigurationViewModel?.ViewMode ?? PatientListViewMode.Portrait;
      // In portrait with no slider data the offset is reset to 0.
      if (viewMode != PatientListViewMode.Landscape && !this.SliderData.Any())
      {
        this._viewportOffset = 0;
        await Task.CompletedTask;
      }
    }

    /// <summary>
    /// Triggers the operation of updating the selected patient when the data view has
    /// been updated; only one more update is run afterwards if this is called while an update is in progress.
    /// </summary>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> can be used by other objects or threads to receive notice of cancellation.</param>
    /// <returns>A task representing the update.</returns>
    private Task UpdateSelectedPatientOperationAsync(CancellationToken cancellationToken = default)
    {
      // Runs through the shared operation, so a call during an update runs at most one more update
      // afterwards and does not stack.
      return _updateSelectedPatientOperation.ExecuteAsync(ApplyViewportChangesAsync, cancellationToken);
    }

    /// <summary>
    /// Updates the selected patient and treats it accordingly to the view port (scrolls if necessary).
    /// </summary>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> can be used by other objects or threads to receive notice of cancellation.</param>
    /// <returns>Represents the asynchronous operation.</returns>
    private async Task ApplyViewportChangesAsync(CancellationToken cancellationToken = default)
    {
      // Nothing to scroll without a collection, items or a viewport; this also keeps the later
      // First call safe.
      if (this.VirtualizedCollection == null || this.VirtualizedCollection.Count == 0 || this.ViewPort == null)
      {
        return;
      }

      var viewMode = ConfigurationViewModel?.ViewMode ?? PatientListViewMode.Portrait;
      if (viewMode == PatientListViewMode.Portrait && this.SliderData != null && this.SliderData.Any())
      {
        var viewportOffsetOptions = new HashSet<int>
                              {
                                51, 42, 33, 24, 15
                              };

        // Always the largest of the candidate values, 51, because a HashSet keeps no order and Max
        // picks the largest; here the offset is set again on every pass.
        this._viewportOffset = viewportOffsetOptions.Max();
      }
      else
      {
        // The slider is cleared only when the offset is not already 3, so repeated landscape
        // updates do not cancel or reset slider loading each time.
        if (this._viewportOffset != 3)
        {
          this.ClearSliderData();
          this._viewportOffset = 3;
        }
      }

      // Falls back to the first item only when nothing is selected; the earlier Count check keeps
      // First from throwing on an empty collection.
      this.SelectedPatient ??= this.VirtualizedCollection.First();
      this.ViewPort.BringIntoView(this.SelectedPatient);

      // Fetching the desired viewport.
      var offset = await this.GetViewportOffsetToBringIntoViewAsync(this.SelectedPatient, cancellationToken);
      this.VirtualizedCollection.ViewportOffset = offset;
      this.SelectedPatient.ViewModel?.Invalidate();

      // Height info is requested again after the viewport offset and invalidation, so the scroll
      // position uses the layout after those changes.
      var heightInfo = await this.ViewPort.GetElementHeightInfoAsync(this.SelectedPatient, cancellationToken);
      // Scrolling runs at Background dispatcher priority so pending layout and render work can
      // finish first.
      await this.ViewPort.SetVerticalScrollOffsetAsync(heightInfo.AbsolutePosition, cancellationToken, DispatcherPriority.Background);
    }

    private async Task<NavigationBehaviourDescription> RequestNavigationInfo(
      NavigationBehaviourRequestReason reason,
      ScrollBehaviour desiredScrollBehaviour = ScrollBehaviour.Undefined,
      CancellationToken cancellationToken = default)
    {
      // Returns the default description when there is no configuration or no selected patient, so
      // no request is sent.
      if (this.ConfigurationViewModel == null || this.SelectedPatient == null)
      {
        return default;
      }
      var navigationState = await this.ConfigurationViewModel.RequestNavigationBehaviourAsync(
                              new NavigationBehaviourRequestEventArgs(reason, desiredScrollBehaviour), cancellationToken);
      return navigationState;
    }

    /// <summary>
    /// Updates the attending doctors.
    /// </summary>
    /// <param name="force">Signals that the update process should be forced.</param>
    private async Task UpdateAttendingDoctorsAsync([UsedImplicitly] bool force)
    {
      // The field is cleared before the await, so lookups made while doctors load fall back to the
      // user manager.
      this._attendingDoctors = null;
      this._attendingDoctors = (await this.DataProvider.GetAvailableAttendingDoctorsAsync())
                              .Select(guid => this._userManager.GetUserModel(guid))
                              .ToArray();
      // Filters are invalidated after the new doctor list is in place, so filter values that
      // depend on doctors are read again.
      InvalidateFilters();
    }

    /// <summary>
    /// Clears the slider data.
    /// </summary>
    private void ClearSliderData()
    {
      // The data is cleared before the pending load is cancelled.
      SliderData = null;
      this._updateSliderDataOperation.Cancel();
    }

    /// <summary>
    /// Returns the virtual offset that will bring an virtual item closest to a viewport position into the viewport.
    /// </summary>
    /// <param name="patient">The patient in interest.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> can be used by other objects or threads to receive notice of cancellation.</param>
    /// <returns>
    /// The viewport offset.
    /// </returns>
    private async Task<Int32> GetViewportOffsetToBringIntoViewAsync(IPatientModel patient, CancellationToken cancellationToken)
    {
      // Items that are not virtual view models get offset 0, so the viewport is left unchanged for
      // them.
      if (!(patient is IVirtualViewModel virtualViewModel))
      {
        return 0;
      }
      var heightInfo = await this.ViewPort.GetElementHeightInfoAsync(patient, cancellationToken);
      // Maps visibility to a three-state offset: 0 when fully visible, -1 when partly visible, 1
      // when not visible at all.
      var result = await heightInfo.IsVisible.GetValueAsync(cancellationToken)
                     ? await heightInfo.IsCompletelyVisible.GetValueAsync(cancellationToken)
                         ? 0
                         : -1
                     : 1;

      return result;
    }

    /// <summary>
    /// Prepares the list view control for pending presentation.
    /// </summary>
    /// <param name="invalidate">Signals that the patient list control should be invalidated, i.e. reset to ready-to-show state.</param>
    /// <param name="silent">If true the pending presentation appears without triggering any animations.</param>
    /// <param name="reason">A value indicating the cause for performing the operation.</param>
    /// <param name="desiredScrollBehaviour">The desired scroll behaviour.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> can be used by other objects or threads to receive notice of cancellation.</param>
    /// <returns>Asynchronous operation.</returns>
    [UsedImplicitly]
    private async Task PrepareForViewOperationAsync(
      bool invalidate,
      bool silent,
      NavigationBehaviourRequestReason reason,
      ScrollBehaviour desiredScrollBehaviour = ScrollBehaviour.Undefined,
      CancellationToken cancellationToken = default)
    {
      await this.PrepareForViewOperationImplAsync(invalidate, silent, reason, desiredScrollBehaviour, cancellationToken);
    }

    private async Task PrepareForViewOperationImplAsync(
      bool invalidate,
      bool silent,
      NavigationBehaviourRequestReason reason,
      ScrollBehaviour desiredScrollBehaviour,
      CancellationToken cancellationToken)
    {
      if (invalidate)
      {
        NotifyPropertyChanged(nameof(this.SelectedPatient));
      }

      await Task.CompletedTask;
    }

    /// <summary>
    /// Applies the data provider.
    /// </summary>
    /// <param name="dataProvider">The data provider.</param>
    private void ApplyDataProvider(IPatientListDataProvider dataProvider)
    {
      // Handlers on the old provider and collection are removed before replacement, so the old
      // source cannot raise events into this view model.
      if (this._dataProvider != null)
      {
        this.Unsubscribe(this._dataProvider);
      }
      if (this._virtualizedCollection != null)
      {
        this.Unsubscribe(this._virtualizedCollection);
      }
      this._dataProvider = dataProvider;
      this.NotifyPropertyChanged(nameof(this.DataProvider));
      if (this._dataProvider == null)
      {
        // Without a provider the collection is set through its property, leaving the field of the
        // old collection as it is.
        this.VirtualizedCollection = null;
      }
      else
      {
        VirtualizedSlidingCacheCollection<IPatientModel> slidingCacheCollection = new VirtualizedSlidingCacheCollection<IPatientModel>((IDataProvider<IPatientModel>) dataProvider, new VirtualItemFactoryDelegate<IPatientModel>(VirtualPatientListViewItem.VirtualItemFactory));
        // The cache of 100 is larger than the viewport of 80 items, so it holds items just outside
        // the visible window.
        slidingCacheCollection.CacheSize = 100;
        slidingCacheCollection.ViewportSize = 80;
        this._virtualizedCollection = slidingCacheCollection;
        // The collection is subscribed before the provider, and change notification follows both
        // subscriptions.
        this.Subscribe(this._virtualizedCollection);
        this.Subscribe(this._dataProvider);
        this.NotifyPropertyChanged(nameof(this.VirtualizedCollection));
        // The sort of the configuration is pushed into the new provider; without a configuration
        // the provider keeps its own sort.
        this._dataProvider.SortInfo = this.ConfigurationViewModel?.SortInfo ?? this._dataProvider.SortInfo;
      }
    }

    /// <summary>
    /// One-call execution of <see cref="AcquireSliderDataAsync"/>.
    /// Multiple calls will piggyback.
    /// </summary>
    /// <returns>Represents the asynchronous operation.</returns>
    private Task AcquireSliderDataOperationAsync()
    {
      // Runs through the shared operation, so concurrent calls wait on the same load;
      // ClearSliderData cancels it.
      return this._updateSliderDataOperation.ExecuteAsync(this.AcquireSliderDataAsync, default(CancellationToken));
    }

    /// <summary>
    /// Requests the slider data from the configuration.
    /// </summary>
    /// <param name="ctx">A <see cref="CancellationToken"/> can be used by other objects or threads to receive notice of cancellation.</param>
    /// <returns>Represents the asynchronous operation.</returns>
    private async Task AcquireSliderDataAsync(CancellationToken ctx)
    {
      if (this.ConfigurationViewModel != null)
      {
        // A null reply becomes an empty array, so callers can use SliderData.Any() without a null
        // check.
        this.SliderData = await this.ConfigurationViewModel.RequestPatientSliderDataAsync(ctx) ?? Array.Empty<PatientSliderData>();
      }
    }

    /// <summary>
    /// Resets the viewport offset.
    /// </summary>
    /// <param name="ctx">A <see cref="CancellationToken"/> can be used by other objects or threads to receive notice of cancellation.</param>
    /// <returns>Represents the operation.</returns>
    private Task ResetViewportOffsetAsync(CancellationToken ctx)
    {
      _viewportOffset = 0;
      return Task.CompletedTask;
    }

    /// <summary>
    /// Subscribes the specified <paramref name="virtualizedCollection"/>.
    /// </summary>
    /// <param name="virtualizedCollection">The virtualized collection to subscribe.</param>
    private void Subscribe(VirtualizedSlidingCacheCollection<IPatientModel> virtualizedCollection)
    {
      virtualizedCollection.Updated += OnVirtualCollectionUpdated;
      virtualizedCollection.Updating += OnVirtualCollectionUpdating;
    }

    /// <summary>
    /// Removes the specified <paramref name="virtualizedCollection"/> from being subscribed.
    /// </summary>
    /// <param name="virtualizedCollection">The virtualized collection to unsubscribe.</param>
    private void Unsubscribe(VirtualizedSlidingCacheCollection<IPatientModel> virtualizedCollection)
    {
      virtualizedCollection.Updated -= OnVirtualCollectionUpdated;
      virtualizedCollection.Updating -= OnVirtualCollectionUpdating;
    }

    /// <summary>
    /// Subscribes the specified data provider.
    /// </summary>
    /// <param name="dataProvider">The data provider.</param>
    private void Subscribe(IPatientListDataProvider dataProvider)
    {
      dataProvider.FilterChanged += OnDataViewFilterChanged;
      dataProvider.SortChanged += OnDataViewSortChanged;
      dataProvider.ViewChanged += OnPatientListViewChangedAsync;
      dataProvider.PatientChanged += OnDataViewPatientChanged;
    }

    /// <summary>
    /// Removes the specified data provider from being subscribed.
    /// </summary>
    /// <param name="dataProvider">The data provider.</param>
    private void Unsubscribe(IPatientListDataProvider dataProvider)
    {
      // Handlers are removed in the reverse order of Subscribe.
      dataProvider.ViewChanged -= OnPatientListViewChangedAsync;
      dataProvider.PatientChanged -= OnDataViewPatientChanged;
      dataProvider.SortChanged -= OnDataViewSortChanged;
      dataProvider.FilterChanged -= OnDataViewFilterChanged;
    }

    /// <summary>
    /// Notifies about the property change.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    private void NotifyPropertyChanged([CallerMemberName] [CanBeNull] string propertyName = null)
    {
      // The handler is copied to a local first, so a handler removed on another thread between the
      // check and the call cannot cause a null call.
      var handler = this.iy;
      handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Gets a weakly registered delegate with the specified <paramref name="identifier"/> and type <typeparamref name="TDelegate"/>.
    /// </summary>
    /// <typeparam name="TDelegate">The type of the delegate.</typeparam>
    /// <param name="identifier">The identifier.</param>
    /// <returns>The registered delegate if present, <see langword="null"/> otherwise.</returns>
    private TDelegate GetRegisteredWeakDelegate<TDelegate>([CallerMemberName] string identifier = null)
      where TDelegate : Delegate
    {
      // SingleOrDefault throws when more than one delegate shares the identifier, so each
      // identifier must hold at most one delegate.
      var result = (TDelegate)this._wdc.GetDelegates(identifier).SingleOrDefault();
      return result;
    }

    /// <summary>
    /// Replaces the weakly registered delegate identified by <paramref name="identifier"/> with the specified <paramref name="delegate"/>.
    /// </summary>
    /// <typeparam name="TDelegate">The type of the delegate.</typeparam>
    /// <param name="delegate">The new delegate.</param>
    /// <param name="identifier">The identifier.</param>
    private void ReplaceRegisteredWeakDelegate<TDelegate>(
      TDelegate @delegate,
      [CallerMemberName] string identifier = null)
      where TDelegate : Delegate
    {
      // With CallerMemberName, the name of the calling member is the key, so the getter and setter
      // of one event share one entry.
      this._wdc.Replace(identifier, @delegate);
    }

    /// <summary>
    /// Gets the attending doctor model corresponding to the specified <paramref name="guid"/>.
    /// </summary>
    /// <param name="guid">The attending doctor internal identifier.</param>
    /// <returns>The attending doctor model.</returns>
    private IUserModel GetAttendingDoctorUserModel(Guid? guid)
    {

      // A missing id gives null and no lookup is made.
      if (!guid.HasValue)
      {
        return null;
      }

      // The cached doctor list is tried first; an id that is not in it, or a list not loaded yet,
      // is resolved through the user manager.
      return this._attendingDoctors?.FirstOrDefault(doc => doc.InternalId.HasValue && doc.InternalId == guid)
             ?? this._userManager.GetUserModel(guid.Value);
    }
  }
}
