namespace VelnoLin.Presentation.PatientManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using VelnoLin.Business.PatientManagement;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Presentation.PatientManagement.Contracts;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using VelnoLin.Tools.Types;
    using VelnoLin.Tools.Virtualization;

    /// <summary>
    /// The patient list that the patient screens and the import's patient selection show, one for all of them: the
    /// patients that <see cref="Search"/> finds for the search text, the search fields and the attending doctor, paged into
    /// <see cref="VirtualPatientList"/> (this model is its data provider), and the row the user selected.
    /// </summary>
    public sealed class PatientListModel : NotifyPropertyChangedBase, IPatientListModel, IDataProvider<IPatientModel>
    {
        private readonly IUserManager _userManager;
        private readonly IUIDispatcherContext _dispatcher;
        private readonly ILoggerService _loggerService;
        private VirtualReadonlyCollection<IPatientListPresentationItem, IPatientModel> _virtualPatientList;
        private IPatientListPresentationItem _selectedItem;
        private string _searchText;
        private IList<string> _searchFields;
        private long _attendingDoctorId;

        public PatientListModel(IPatientSearch search, IUserManager userManager, IUIDispatcherContext dispatcher, ILoggerService loggerService)
        {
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
                UpdateData();
            }
        }

        public IList<string> SearchFields
        {
            get => _searchFields;
            set
            {
                if (value == _searchFields) return;
                _searchFields = value;
                UpdateData();
            }
        }

        public long AttendingDoctorId
        {
            get => _attendingDoctorId;
            set
            {
                if (value == _attendingDoctorId) return;
                _attendingDoctorId = value;
                UpdateData();
            }
        }

        /// <summary>
        /// The doctor picked for the next steps; the list is filtered by <see cref="AttendingDoctorId"/>.
        /// </summary>
        public IUserModel AttendingDoctorModel { get; set; }

        /// <summary>
        /// As the search control's doctor list takes it.
        /// </summary>
        public ObservableCollection<IUserModel> DoctorModelList => new ObservableCollection<IUserModel>(_userManager.GetActiveUserModelsByRoleName(RoleNames.Doctor));

        public int PageSize { get; set; } = PatientListDefinitions.DefaultPageSize;

        /// <summary>
        /// The list reads anew, with the patients stored since.
        /// </summary>
        public void UpdateData() => DataChanged?.Invoke(this, EventArgs.Empty);

        public int FetchCount() => Search.GetAllPatientsCountForSearchQuery(SearchFields, SearchText ?? string.Empty, (int)AttendingDoctorId);

        /// <summary>
        /// The list reads whole pages of <see cref="PageSize"/>.
        /// </summary>
        public IList<IPatientModel> FetchRange(int startPos, int count) =>
            Search.SearchMatchingPatients(SearchText ?? string.Empty, startPos / PageSize, PageSize, SearchFields, (int)AttendingDoctorId, null, null);
    }
}
