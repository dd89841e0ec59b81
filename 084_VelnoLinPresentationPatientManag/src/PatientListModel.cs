namespace VelnoLin.Presentation.PatientManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VelnoLin.Business.PatientManagement;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts.PatientList;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Presentation.PatientManagement.Contracts;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using VelnoLin.Tools.Types;
    using VelnoLin.Tools.Virtualization;

    /// <summary>
    /// The patient list that the patient screens and the import's patient selection show, one for all of them: the
    /// patients of the patient list data provider that match the search text and the attending doctor, paged into
    /// <see cref="VirtualPatientList"/> (this model is its data provider), and the row the user selected.
    /// </summary>
    public sealed class PatientListModel : NotifyPropertyChangedBase, IPatientListModel, IDataProvider<IPatientModel>
    {
        private readonly IPatientListDataProvider _dataProvider;
        private readonly IUserManager _userManager;
        private readonly IUIDispatcherContext _dispatcher;
        private readonly ILoggerService _loggerService;
        private VirtualReadonlyCollection<IPatientListPresentationItem, IPatientModel> _virtualPatientList;
        private IPatientListPresentationItem _selectedItem;
        private string _searchText;
        private long _attendingDoctorId;

        public PatientListModel(IPatientListDataProvider dataProvider, IPatientSearch search, IUserManager userManager, IUIDispatcherContext dispatcher, ILoggerService loggerService)
        {
            _dataProvider = dataProvider;
            Search = search;
            _userManager = userManager;
            _dispatcher = dispatcher;
            _loggerService = loggerService;
        }

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Raised when the list is to be read anew: the search changed, or <see cref="UpdateData"/> was called.
        /// </summary>
        public event EventHandler DataChanged;

        public IPatientListPresentationItem SelectedItem
        {
            get => _selectedItem;
            set => CompareSetRaiseProperty(ref _selectedItem, value, () => SelectedItem, () => SelectedItemChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Created at its first read, which the screens make on the UI thread: the collection keeps that thread's context
        /// for the pages it loads.
        /// </summary>
        public VirtualReadonlyCollection<IPatientListPresentationItem, IPatientModel> VirtualPatientList =>
            _virtualPatientList ??= new VirtualReadonlyCollection<IPatientListPresentationItem, IPatientModel>(
                new PatientListPresentationItemFactory(_dispatcher, _loggerService).Create(0), this);

        public IPatientSearch Search { get; }

        /// <summary>
        /// As the user typed it, or as the patient screen hands it on, normalized for the database by
        /// <see cref="IPatientSearch.NormalizeSearchStringForDatabase"/> (the wild cards % and _, a trailing %).
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (value == _searchText) return;
                _searchText = value;
                ApplyFilter();
            }
        }

        /// <summary>
        /// The data provider looks for the search text in its own fields: last name, first name and card id (the external
        /// patient id among them).
        /// </summary>
        public IList<string> SearchFields { get; set; }

        public long AttendingDoctorId
        {
            get => _attendingDoctorId;
            set
            {
                if (value == _attendingDoctorId) return;
                _attendingDoctorId = value;
                ApplyFilter();
            }
        }

        /// <summary>
        /// The doctor picked for the next steps; the list is filtered by <see cref="AttendingDoctorId"/>.
        /// </summary>
        public IUserModel AttendingDoctorModel { get; set; }

        public IEnumerable<IUserModel> DoctorModelList => _userManager.GetActiveUserModelsByRoleName(RoleNames.Doctor);

        public int PageSize { get; set; } = PatientListDefinitions.DefaultPageSize;

        /// <summary>
        /// Drops what the data provider holds, so that the list reads the patients stored since.
        /// </summary>
        public void UpdateData()
        {
            _dataProvider.ClearCache();
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The data provider cancels a read whose search has been replaced meanwhile; the list, told by
        /// <see cref="DataChanged"/>, reads anew and drops what the replaced read returns (none here).
        /// </summary>
        public int FetchCount()
        {
            try
            {
                return _dataProvider.GetCountAsync().WaitAndUnwrapException();
            }
            catch (OperationCanceledException)
            {
                return 0;
            }
        }

        public IList<IPatientModel> FetchRange(int startPos, int count)
        {
            try
            {
                return _dataProvider.GetRangeAsync(startPos, count).WaitAndUnwrapException().ToList();
            }
            catch (OperationCanceledException)
            {
                return new List<IPatientModel>();
            }
        }

        private void ApplyFilter()
        {
            // The data provider parses the user's form of the text (the wild cards * and ?) and adds the trailing % itself.
            var text = (SearchText ?? string.Empty).TrimEnd('%').Replace('%', '*').Replace('_', '?');
            var doctor = AttendingDoctorId > 0 ? _userManager.GetUserModel((int)AttendingDoctorId) : null;
            _dataProvider.FilterInfo = _dataProvider.ParseSearchText(text, doctor, false);
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
