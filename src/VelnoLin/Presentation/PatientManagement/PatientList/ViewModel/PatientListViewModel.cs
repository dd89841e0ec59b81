/*
 * Keeps the state behind a patient list view: a viewport offset and size, a virtualized sliding
 * cache of patient models, the current selection, and filter and sort settings held by a data
 * provider. Viewport changes start an asynchronous reload unless the viewport is frozen. Selection
 * changes are sent to subscribers kept in a delegate collection. Filter and sort setters rebuild
 * the provider's FilterInfo or SortInfo from the new value plus the current values of the other
 * settings. Sort changes are also pushed into the configuration view model, whose own SortInfo
 * changes are watched in return.
 */
#region Using Directives ------------------------
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Extensions;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Factories;
using VelnoLin.Tools.Helpers;
using VelnoLin.Tools.Logger;
using VelnoLin.Tools.Virtualization;
using VelnoLin.Tools.Weak;
using Category = VelnoLin.Tools.Logger.Category;
using VelnoLin.Fundamentals.Extensions.UI;
using VelnoLin.Tools.Async.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Linq;
using VelnoLin.Business.Contracts.Common;
using VelnoLin.Resources.Serialization;
using VelnoLin.Resources.Serialization.Contracts;
using VelnoLin.Resources;
using VelnoLin.Resources.Data.Wrapper;
#endregion

// ReSharper disable once CheckNamespace
namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    /// <summary>
    /// Provides the ViewModel for the PatientList View
    /// </summary>
    public sealed partial class PatientListViewModel : PatientManagement.Contracts.PatientList.ViewModel.IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        #region Fields --------------------------  
        /// <summary>
        /// Stores the SelectionChanged, PatientConfirmed, FilterChanged and SortChanged
        /// subscribers; the SelectedPatient setter picks out handlers of one type with ForEach.
        /// </summary>
        private readonly WeakDelegateCollection _wdc;
        private readonly AsyncSingularExecutor _updateSelectedPatientOperation;
        /// <summary>
        /// Cancelled by the SelectedPatient setter whenever it is not idle.
        /// </summary>
        private readonly AsyncDelayedSingularExecutor _selectionChangeOperation;
        private readonly AsyncDelayedSingularExecutor _prepareForViewOperation;
        private readonly AsyncSingularExecutor _scrollOperation;
        private readonly AsyncSingularExecutor _updateSliderDataOperation;        
        private readonly ManualResetEvent _initializeCompleteWaitHandle;
        private readonly IFenterixCategorizedConfiguration _configurationManager;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IUserManager _userManager;
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private readonly WeakEventSubscriptionManager _eventSubscriptions;

        private bool _needRefresh;
        private bool _isHidden;
        private bool _applyHipaa;
        private VirtualizedSlidingCacheCollection<IPatientModel> _virtualizedCollection;
        private IPatientListDataProvider _dataProvider;
        private int _viewportOffset;
        private int _viewportSize;
        /// <summary>
        /// Counter rather than flag: IsConfiguring reads true whenever it is above zero.
        /// </summary>
        private int _configuringBlockCounter;
        /// <summary>
        /// IsFrozenViewPort reads true whenever this is above zero; while it is, ViewportOffset
        /// ignores new values and ViewportSize skips the reload.
        /// </summary>
        private int _frozenViewPortBlockCounter;
        private IEnumerable<IUserModel> _attendingDoctors;
        private IPatientModel _selectedPatient;
        private bool _isUpdating;
        private PatientListConfigurationViewModel _configurationViewModel;
        private PatientSliderData[] _sliderData;
        private bool _isInitialized;
        private ThreadDecoupledObservableCollection<PatientListAttendingDoctorCollectionItemViewModel> _attendingDoctors2;
        #endregion

        #region Props, INotifyPropertyChanged Impl ----
        public bool IsConfiguring => _configuringBlockCounter > 0;
       
        public bool IsFrozenViewPort => _frozenViewPortBlockCounter > 0;
        public bool IsInitialized
        {
            get => _isInitialized;
            private set
            {
                _isInitialized = value;
                NotifyPropertyChanged(nameof(IsInitialized));
            }
        }
        public bool IsUpdating
        {
            get => _isUpdating;
            private set
            {
                _isUpdating = value;
                NotifyPropertyChanged(nameof(IsUpdating));
            }
        }
        public bool IsHidden
        {
            get => _isHidden;
            private set { _isHidden = value; NotifyPropertyChanged("IsHidden"); }
        }

        public IPatientModel SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                var newValue = value;
                // The cancel runs before the equality check, so assigning the patient already
                // selected still cancels a pending selection change.
                if (!_selectionChangeOperation.IsIdle)
                    _selectionChangeOperation.Cancel();
                // Captured before assignment so the event args can carry both the old and the new
                // patient.
                var previous = _selectedPatient;
                if (HelperEx.EqualsEx(_selectedPatient, newValue)) return;                
                _selectedPatient = newValue;
                NotifyPropertyChanged(nameof(SelectedPatient));
                // Each handler gets its own args instance, raised after PropertyChanged so
                // bindings already show the new patient.
                _wdc.ForEach<EventHandler<SelectedPatientChangedEventArgs>>(eh => eh.Invoke(this, new SelectedPatientChangedEventArgs(previous, newValue)));
            }
        }
        public IPatientListDataProvider DataProvider => _dataProvider;

        public ThreadDecoupledObservableCollection<PatientListAttendingDoctorCollectionItemViewModel> AttendingDoctors
        {
            get => _attendingDoctors2;
            private set => _attendingDoctors2 = value;
        }

        public int ViewportOffset
        {
            get => _viewportOffset; 
            set 
            {
                if (_viewportOffset == value) return;
                // When frozen, the value is dropped but PropertyChanged is still raised, so a
                // bound view re-reads and snaps back; e.g. stored offset 10, view sets 25, offset
                // stays 10 and the view is told to show 10 again.
                if (IsFrozenViewPort)
                {
                    NotifyPropertyChanged(nameof(ViewportOffset));
                    return;
                }
                // Negative offsets are ignored without notification; the frozen check comes first,
                // so a frozen viewport notifies even for a negative value.
                if (value < 0) return;
                _viewportOffset = value;
                NotifyPropertyChanged(nameof(ViewportOffset));
                // Started without awaiting, so the setter returns before the reload finishes.
                OnViewportChangedAsync();
            }
        }
        public int ViewportSize 
        { 
            get => _viewportSize;
            set
            {
                // Unlike the offset, the size is stored even when frozen and has no lower bound
                // check; only the reload is skipped.
                if (_viewportSize == value) return;
                _viewportSize = value;
                if (!IsFrozenViewPort)
                    OnViewportChangedAsync();
                NotifyPropertyChanged(nameof(ViewportSize));
            }
        }

        public VirtualizedSlidingCacheCollection<IPatientModel> VirtualizedCollection
        {
            get => _virtualizedCollection; private set
            {
                // Reference comparison, so assigning the same collection instance raises no
                // notification.
                if (ReferenceEquals(_virtualizedCollection, value)) return;
                _virtualizedCollection = value; NotifyPropertyChanged(nameof(VirtualizedCollection));
            }
        }

        public bool NeedRefresh
        {
            get => _needRefresh;
            set
            {
                if (_needRefresh == value) return;
                _needRefresh = value;
                NotifyPropertyChanged("NeedRefresh");
            }
        }

        public PatientListConfigurationViewModel ConfigurationViewModel
        {
            get => _configurationViewModel;
            private set
            {
                if (ReferenceEquals(_configurationViewModel, value)) return;
                // The old instance's subscription is removed before the swap, so
                // OnConfigurationSortChanged no longer fires for a configuration that is no longer
                // current; only SortInfo changes are watched.
                if(_configurationViewModel != null)
                    PropertyChangedEventManager.RemoveHandler(_configurationViewModel, OnConfigurationSortChanged, nameof(_configurationViewModel.SortInfo));
                _configurationViewModel = value;
                if (_configurationViewModel != null)
                    PropertyChangedEventManager.AddHandler(_configurationViewModel, OnConfigurationSortChanged, nameof(_configurationViewModel.SortInfo));
                NotifyPropertyChanged(nameof(ConfigurationViewModel));
            }
        }

        public bool? DeletedFlag
        {
            get => DataProvider.FilterInfo?.DeletedFlag;
            set
            {
                // Each filter setter rebuilds the whole FilterInfo through ParseSearchText,
                // passing the other two current values so they survive; e.g. with text "abc" and
                // doctor G, setting this to true calls ParseSearchText("abc", model for G, true).
                if (DataProvider.FilterInfo?.DeletedFlag != value)
                    DataProvider.FilterInfo = DataProvider.ParseSearchText(SearchText, GetAttendingDoctorUserModel(AttendingDoctor), value);
            }
        }

        public Guid? AttendingDoctor
        {
            // Reads as null when there is no provider, no filter or no doctor.
            get => DataProvider?.FilterInfo?.AttendingDoctor?.Guid;
            set
            {
                // Compares by Guid, then turns the Guid back into a user model for
                // ParseSearchText.
                if (DataProvider.FilterInfo?.AttendingDoctor?.Guid != value)
                    DataProvider.FilterInfo = DataProvider.ParseSearchText(SearchText, GetAttendingDoctorUserModel(value), DeletedFlag);
            }
        }

        public string SearchText
        {
            get => DataProvider?.FilterInfo?.SearchText;
            set
            {
                // Equal text returns early; otherwise the doctor and deleted flag are carried over
                // from the current filter.
                if (DataProvider.FilterInfo?.SearchText == value) return;
                DataProvider.FilterInfo = DataProvider.ParseSearchText(value, GetAttendingDoctorUserModel(AttendingDoctor), DeletedFlag);
            }
        }

        public string SortColumn
        {
            // Falls back to an empty string when there is no provider, and SortDirection falls
            // back to Ascending.
            get => DataProvider?.SortInfo.PropertyName ?? string.Empty;
            set
            {
                if (DataProvider.SortInfo.PropertyName == value) return;
                // Keeps the current direction and replaces only the column, then mirrors the
                // result into the configuration view model so both hold the same SortInfo.
                DataProvider.SortInfo = new SortInfo(value, DataProvider.SortInfo.Direction);
                ConfigurationViewModel.ApplySortInfo(DataProvider.SortInfo);
            }
        }

        public ListSortDirection SortDirection
        {
            get => DataProvider?.SortInfo.Direction ?? ListSortDirection.Ascending;
            set
            {
                if (DataProvider.SortInfo.Direction == value) return;
                // Keeps the current column and replaces only the direction, then mirrors it into
                // the configuration view model just like SortColumn.
                DataProvider.SortInfo = new SortInfo(DataProvider.SortInfo.PropertyName, value);
                ConfigurationViewModel.ApplySortInfo(DataProvider.SortInfo);
            }
        }
        #region public PatientSliderData[] SliderData {get;set;}
        public PatientSliderData[] SliderData
        {
            get => _sliderData;
            set
            {
                // Array reference comparison: a new array with the same contents still raises the
                // notification.
                if (_sliderData == value) return;
                _sliderData = value;
                NotifyPropertyChanged(nameof(SliderData));
            }
        }
        #endregion
        #endregion

        #region Public Methodes ------------------------

        public NavigationBehaviourRequestAsyncDelegate RequestNavigationBehaviourAsync
        {
            // Stored through the weak delegate registration extension keyed by delegate type;
            // assigning replaces any delegate registered earlier.
            get => this.GetRegisteredWeakDelegate<NavigationBehaviourRequestAsyncDelegate>();
            set => this.ReplaceRegisteredWeakDelegate(value);
        }
        public AcquireContextMenuCallbackAsyncDelegate AcquireContextMenuCallbackAsync
        {
            get => this.GetRegisteredWeakDelegate<AcquireContextMenuCallbackAsyncDelegate>();
            set => this.ReplaceRegisteredWeakDelegate(value);
        }

        /// <summary>
        /// Read from the configuration view model each time; it depends on ConfigurationViewModel
        /// being set.
        /// </summary>
        public string ViewClass => ConfigurationViewModel.PatientListViewClass;

        #endregion

        #region INotifyPropertyChanged Impl
        #pragma warning disable 67
        public event PropertyChangedEventHandler PropertyChanged;
        #pragma warning restore 67
        #endregion

        #region Events of IPatientSelectionService Impl

        #region IWeakDelegateContainer Impl
        /// <summary>
        /// Subscriptions go into _wdc rather than a delegate field; removing a handler goes through
        /// the same collection.
        /// </summary>
        public event EventHandler<SelectedPatientChangedEventArgs> SelectionChanged
        {
            add => _wdc.Add(value);
            remove => _wdc.Remove(value);
        }

        public event EventHandler<PatientConfirmedEventArgs> PatientConfirmed
        {
            add => _wdc.Add(value);
            remove => _wdc.Remove(value);
        }

        public event EventHandler<FilterInfoChangedEventArgs> FilterChanged
        {
            add => _wdc.Add(value);
            remove => _wdc.Remove(value);
        }

        public event EventHandler<SortInfoChangedEventArgs> SortChanged
        {
            add => _wdc.Add(value);
            remove => _wdc.Remove(value);
        }
        #endregion
        #endregion
    }
}
