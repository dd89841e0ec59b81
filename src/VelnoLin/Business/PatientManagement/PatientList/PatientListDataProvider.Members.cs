using System;
using System.Globalization;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    /// <summary>
    /// The state of the patient list that the other pieces of this class work on: the filter and sort that make up the
    /// query, the cached window of patients (<see cref="_data"/> from <see cref="_dataIndex"/>), the count and the slider
    /// data of the query, and the patient events that keep the cache in step.
    /// </summary>
    public sealed partial class PatientListDataProvider
    {
        private static readonly FilterInfo DEFAULT_FILTER_INFO;
        private static readonly SortInfo DEFAULT_SORT_INFO;

        private readonly object _internalDataAccessLocker = new object();
        private readonly IPatientCompactDataService _patientCompactDataService;
        private readonly IPatientModelFactory _modelFactory;
        private readonly WeakEventSubscriptionManager _subscriptions;
        private readonly LocaleInfo _localeInfo;

        private FilterInfo _filterInfo = DEFAULT_FILTER_INFO;
        private SortInfo _sortInfo = DEFAULT_SORT_INFO;
        private IQueryList _query;
        private IPatientModel[] _data = new IPatientModel[0];
        private int _dataIndex;
        private int? _count;
        private PatientSliderData[] _sliderData;
        private bool _subscribed;
        private int _disposedCounter;

        private EventHandler<PatientListPatientChangedEventArgs> patientChanged;
        private EventHandler<PatientListViewChangedEventArgs> viewChanged;

        public PatientListDataProvider(IPatientCompactDataService patientCompactDataService, IPatientModelFactory modelFactory, IFenterixEventAggregator eventAggregator)
        {
            _patientCompactDataService = patientCompactDataService;
            _modelFactory = modelFactory;
            _subscriptions = new WeakEventSubscriptionManager(this, eventAggregator);
            var culture = CultureInfo.CurrentCulture;
            _localeInfo = new LocaleInfo
            {
                DatabaseDateTimeFormat = CultureInfo.InvariantCulture.DateTimeFormat,
                DatabaseCompareInfo = culture.CompareInfo,
                DatabaseCompareOptions = CompareOptions.IgnoreCase,
                LocalCulture = culture
            };
            _query = PatientListDataProviderUtilities.BuildQuery(_filterInfo, _sortInfo);
        }

        public event EventHandler<FilterInfoChangedEventArgs> FilterChanged;

        public event EventHandler<SortInfoChangedEventArgs> SortChanged;

        public event EventHandler<PatientListPatientChangedEventArgs> PatientChanged
        {
            add => patientChanged += value;
            remove => patientChanged -= value;
        }

        public event EventHandler<PatientListViewChangedEventArgs> ViewChanged
        {
            add => viewChanged += value;
            remove => viewChanged -= value;
        }

        /// <summary>
        /// A new filter makes a new query: the cache, count and slider data of the old one are dropped.
        /// </summary>
        public FilterInfo FilterInfo
        {
            get => _filterInfo;
            set
            {
                var oldValue = _filterInfo;
                ApplyQuery(value, _sortInfo);
                FilterChanged?.Invoke(this, new FilterInfoChangedEventArgs(value, oldValue));
                viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.FilterChanged, value));
            }
        }

        private void ApplySortInfo(SortInfo sortInfo)
        {
            var oldValue = _sortInfo;
            ApplyQuery(_filterInfo, sortInfo);
            SortChanged?.Invoke(this, new SortInfoChangedEventArgs(sortInfo, oldValue));
            viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.SortChanged, sortInfo));
        }

        private void ApplyQuery(FilterInfo filterInfo, SortInfo sortInfo)
        {
            lock (_internalDataAccessLocker)
            {
                _filterInfo = filterInfo;
                _sortInfo = sortInfo;
                _query = PatientListDataProviderUtilities.BuildQuery(filterInfo, sortInfo);
                _dataIndex = 0;
                InternalClearCache(true);
            }
        }

        private static string GetSortColumn(SortInfo sortInfo) => sortInfo.Column;

        private void OnPatientCreated(PatientCreatedEventArgs args)
        {
            var createdModel = args.CreatedModel;
            var eventArgs = new PatientListPatientChangedEventArgs(createdModel, PatientListPatientChangedReason.Added);
            patientChanged?.Invoke(this, eventArgs);

            if (SmartApplyAdd(createdModel))
            {
                viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.ItemAdded, eventArgs));
            }
        }

        private void OnPatientUpdated(PatientUpdatedEventArgs args)
        {
            var newModel = args.NewModel;
            var oldModel = args.OldModel;
            var eventArgs = new PatientListPatientChangedEventArgs(newModel, PatientListPatientChangedReason.Modified);
            patientChanged?.Invoke(this, eventArgs);

            if (oldModel == null ? SmartApplyAdd(newModel) : SmartApplyModify(newModel, oldModel))
            {
                viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.ItemModified, eventArgs));
            }
        }

        private struct RequestRange
        {
            public int requestedFrom;
            public int requestedTo;
        }
    }
}
