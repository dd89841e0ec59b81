/*
 * Drives the import patient-selection screen: from the list of per-file import statuses it derives
 * counts, grouped display items, a summary text and a suggested search text. The user then either
 * picks an existing patient from the search list or creates one in an embedded editor.
 * ImportItemStatus must be set before any derived property is read, since each of them queries it
 * directly. Choosing a patient, saving a new one or cancelling is reported by publishing an event
 * on the event aggregator. Assigning the patient list model also checks for a single search hit
 * and preselects a doctor.
 */
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.ImportModule.Comparer;
using Evvovik.ImportModule.Resources;
using Evvovik.ImportModule.Resources.Properties;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Presentation.Common;

namespace Evvovik.ImportModule.PatientAssignment
{
    public class PatientSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Public field, raised from CheckUniqueSearchResult when a newly assigned patient list
        /// holds exactly one entry; it is invoked with null event args.
        /// </summary>
        public EventHandler OnUniqueSearchResult;
        private bool _inEditMode;
        private PatientEditorViewModel _patientEditorViewModel;
        private IPatientListModel _patientListModel;
        private readonly IPatientManager _patientManager;
        private readonly IUserManager _userManager;
        private IPatientModel _selectedPatient;
        private IFenterixEventAggregator _eventAggregator;
        private IUserModel _attendingDoctorModel;
        #region Fields

        private string _patientSummaryText;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The editor view model is created once here with this instance passed in as its owner,
        /// and nothing in this class assigns it again; the three commands are wired to the private
        /// handlers below.
        /// </summary>
        public PatientSelectionViewModel(IPatientManager patientManager, IUserManager userManager, ILoggerService loggerService, IFenterixEventAggregator eventAggregator)
        {
            SelectPatientCommand = new FenterixCommand(DoSelectPatient, CanSelectPatient);
            CancelDialogCommand = new FenterixCommand(DoCancelDialog, CanCancelDialog);
            CreatePatientCommand = new FenterixCommand(DoCreatePatient, CanCreatePatient);
            _eventAggregator = eventAggregator;

            _patientManager = patientManager;
            _userManager = userManager;
            _patientEditorViewModel = new PatientEditorViewModel(this, _patientManager, userManager, loggerService);
        }

        #endregion Constructors

        #region Properties

        public IFenterixCommand CancelDialogCommand { get; private set; }

        /// <summary>
        /// True when at least one distinct imported patient has the InDatabase state.
        /// </summary>
        public bool ContainsKnownPatients
        {
            get { return PatientsInDataBase.Count >= 1; }
        }

        public IFenterixCommand CreatePatientCommand { get; private set; }

        public List<PatientImportInfo> DistinctPatients
        {
            get
            {
                // Duplicates are removed with PatientImportInfoComparer before the name filter,
                // and an entry with an empty first or last name is dropped. For example, two files
                // the comparer treats as the same named patient plus one file without a last name
                // give a single entry.
                return ImportItemStatus.Select(x => x.PatientImportInfo)
                    .Distinct(new PatientImportInfoComparer())
                    .Where(y => (y.FirstName.IsNotNullOrEmpty() && y.LastName.IsNotNullOrEmpty())).ToList();
            }
        }

        public int DistinctPatientsCount
        {
            get { return DistinctPatients?.Count ?? 0; }
        }

        public IList<ImportItemStatus> ImportItemStatus { get; set; }

        public IEnumerable<ImportItemStatusDisplayClass> ImportItemStatusGroupedByPatients
        {
            get
            {
                // Files with the Undefined state are left out here and are listed separately
                // through UnIdentifiedPatientFilePathesAsSingleString. Grouping uses the default
                // equality of PatientImportInfo, not PatientImportInfoComparer, and groups are
                // sorted by last name, then first name, then birth date.
                var patientsInDatabase = ImportItemStatus.Where(m => m.PatientState != PatientState.Undefined).
                    GroupBy(x => x.PatientImportInfo).
                    OrderBy(y => y.Key.LastName).
                    ThenBy(z => z.Key.FirstName).
                    ThenBy(l => l.Key.BirthDate);
                // One display item is yielded per group, lazily, so the whole query runs again
                // each time the sequence is enumerated.
                foreach (var displayItem in patientsInDatabase)
                {
                    // The create button is offered only when every file in the group is
                    // NotInDataBase; a single file with any other state turns it off.
                    var triggerUserCreationDisplayState = displayItem.All(n => n.PatientState == PatientState.NotInDataBase);
                    var filePathes = displayItem.Select(m => m.FileName).ToList();
                    yield return new ImportItemStatusDisplayClass(displayItem.Key, filePathes, triggerUserCreationDisplayState);
                }
            }
        }

        public bool ContainsMediaWithMissingPatientInformation
        {
            get { return ImportItemStatus.Any(m => m.PatientState == PatientState.Undefined); }
        }

        public string UnIdentifiedPatientFilePathesAsSingleString
        {
            get
            {
                var fileNames = ImportItemStatus.
                    Where(m => m.PatientState == PatientState.Undefined).
                    Select(n => n.FileName);
                // Aggregate without a seed throws on an empty sequence, so the empty case returns
                // first. Otherwise names are joined with line breaks: files a and b give a, a
                // newline, then b.
                if (!fileNames.Any())
                {
                    return string.Empty;
                }

                return fileNames.Aggregate((current, next) => current + Environment.NewLine + next);
            }
        }

        public bool InEditMode
        {
            get
            {
                return _inEditMode;
            }

            set
            {
                CompareSetRaiseProperty(ref _inEditMode, value, () => InEditMode);
            }
        }

        public bool IsSinglePatientWithDatabaseMatch
        {
            // True only if the import names exactly one distinct patient and exactly one distinct
            // InDatabase patient.
            get { return (DistinctPatients.Count == 1 && PatientsInDataBase.Count == 1); }
        }

        public string KnownPatientUsedForImport
        {
            get
            {
                // Only a single distinct patient is formatted, as "LastName, FirstName".
                var patientUsedForImport = DistinctPatients.Count == 1 ?
                    DistinctPatients.First() : default(PatientImportInfo);
                if (!patientUsedForImport.Equals(default(PatientImportInfo)))
                {
                    return $"{patientUsedForImport.LastName}, {patientUsedForImport.FirstName}";
                }
                return string.Empty;
            }
        }

        public int MediaCount
        {
            // Counts file entries, not distinct names, so repeated file names each add one.
            get { return ImportItemStatus.Select(n => n.FileName).Count(); }
        }

        public PatientEditorViewModel PatientEditorViewModel
        {
            get
            {
                return _patientEditorViewModel;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientEditorViewModel, value, () => PatientEditorViewModel);
            }
        }

        public IPatientListModel PatientListModel
        {
            get
            {
                return _patientListModel;
            }

            set
            {
                // The new list must be stored before both calls, since each of them reads the
                // field.
                CompareSetRaiseProperty(ref _patientListModel, value, () => PatientListModel);
                CheckUniqueSearchResult();
                TrySelectDefaultDoctor();
            }
        }

        /// <summary>
        /// The doctor chosen in the search control: the list shows that doctor's patients (key 0, all, for none), as the
        /// patient screen filters.
        /// </summary>
        public IUserModel AttendingDoctorModel
        {
            get => _attendingDoctorModel;
            set
            {
                _attendingDoctorModel = value;
                // A null doctor writes key 0 to the list model; PatientListModel must already be
                // assigned, because it is dereferenced here.
                PatientListModel.AttendingDoctorId = value?.Key ?? 0;
                RaisePropertyChanged(() => AttendingDoctorModel);
            }
        }

        private void TrySelectDefaultDoctor()
        {
            // Sets the list model's own doctor, not this class's AttendingDoctorModel, to the
            // first entry of its doctor list, or to null if that list is null or empty. The change
            // is announced by name, so bindings to PatientListModel read it again.
            _patientListModel.AttendingDoctorModel = _patientListModel.DoctorModelList?.FirstOrDefault();
            RaisePropertyChanged(nameof(PatientListModel));
        }

        public List<PatientImportInfo> PatientsInDataBase
        {
            get
            {
                // This list and the two below each filter by one state and remove duplicates with
                // PatientImportInfoComparer; unlike DistinctPatients, they keep entries that have
                // no names.
                return ImportItemStatus.Where(n => n.PatientState.Equals(PatientState.InDatabase)).
                Select(x => x.PatientImportInfo).Distinct(new PatientImportInfoComparer()).ToList();
            }
        }

        public List<PatientImportInfo> PatientsInDataBasePotentialDuplicate
        {
            get
            {
                return ImportItemStatus.Where(n => n.PatientState.Equals(PatientState.InDatabasePotentialDuplicate)).
                   Select(x => x.PatientImportInfo).Distinct(new PatientImportInfoComparer()).ToList();
            }
        }

        public List<PatientImportInfo> PatientsNotInDataBase
        {
            get
            {
                return ImportItemStatus.Where(n => n.PatientState.Equals(PatientState.NotInDataBase)).
                    Select(x => x.PatientImportInfo).Distinct(new PatientImportInfoComparer()).ToList();
            }
        }

        public int PatientsNotInDataBaseCount
        {
            get { return PatientsNotInDataBase?.Count ?? 0; }
        }

        public IPatientModel SelectedPatient
        {
            get
            {
                return _selectedPatient;
            }
            private set
            {
                CompareSetRaiseProperty(ref _selectedPatient, value, () => SelectedPatient);
            }
        }

        public string PatientSummaryText
        {
            get
            {
                // A zero count is shown as the Count_None resource text instead of the digit. The
                // format string receives distinct patients, total media count and new patients as
                // arguments 0, 1 and 2. The text is rebuilt on every read; the field only holds
                // the last result.
                var distinctPatients = DistinctPatientsCount == 0 ? Resources.Properties.Resources.Count_None : DistinctPatientsCount.ToString();
                var newPatients = PatientsNotInDataBaseCount == 0 ? Resources.Properties.Resources.Count_None : PatientsNotInDataBaseCount.ToString();
                _patientSummaryText = string.Format(Resources.Properties.Resources.PatientsFoundInMediaToBeImported, distinctPatients, MediaCount, newPatients);
                return _patientSummaryText;
            }
        }

        public IFenterixCommand SelectPatientCommand { get; private set; }

        public string SearchText
        {
            get
            {
                // The single patient's name is suggested when that patient is a known match or
                // when any potential duplicate exists. Example: one named patient in the
                // InDatabase state gives "Last, First", while two named patients give an empty
                // string.
                if (IsSinglePatientWithDatabaseMatch)
                {
                    return KnownPatientUsedForImport;
                }

                if ((DistinctPatients.Count == 1) && PatientsInDataBasePotentialDuplicate.Any())
                {
                    return KnownPatientUsedForImport;
                }

                return string.Empty;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears the editor and leaves edit mode without publishing any event.
        /// </summary>
        public void DoCancelEditMode()
        {
            PatientEditorViewModel.ClearPatientData();
            InEditMode = false;
        }

        internal void DoCancelDialog(object obj)
        {
            // The selected patient is cleared, then cancellation is published with the payload
            // true.
            SelectedPatient = null;
            _eventAggregator.GetEvent<CancelPatientSelectionEvent>().Publish(true);
        }

        /// <summary>
        /// A set internal card id (the editor's) wins: the external id is then blanked. Empty ids
        /// are stored as null, not as empty strings.
        /// </summary>
        internal void SavePatient(PatientInfo patientInfo, object obj, System.IO.MemoryStream patientImage)
        {
            // Examples: editor id "A1" with imported external id "E9" stores "A1" and null; an
            // empty editor id with "E9" stores null and "E9"; if both are empty, both are stored
            // as null.
            string internalCardId = string.IsNullOrEmpty(PatientEditorViewModel.InternalCardId) ? null : PatientEditorViewModel.InternalCardId;
            //External patient Id may only be used if internal card Id is unset.
            string externalCardId = internalCardId != null || string.IsNullOrEmpty(patientInfo.ExternalCardId) ? null : patientInfo.ExternalCardId;
            var editModel = _patientManager.GetOrCreateFromPatientInfo(
                new PatientInfo(patientInfo.FirstName, patientInfo.LastName, patientInfo.BirthDate, externalCardId, internalCardId));
            // Editor values for these fields are set on top of what the patient info gave.
            editModel.InsuranceNumber.Set(PatientEditorViewModel.InsuranceNumber);
            // A doctor chosen in the editor is converted to an edit model through the user
            // manager; if no doctor is chosen, the field is set to null.
            editModel.AttendingDoctor.Set(PatientEditorViewModel.AttendingDoctorModel == null ? null : _userManager.GetEditModel(PatientEditorViewModel.AttendingDoctorModel));
            editModel.Gender.Set(PatientEditorViewModel.Sex);
            // EntryDate takes the local time of this save.
            editModel.EntryDate.Set(DateTime.Now);
            editModel.BirthPlace.Set(PatientEditorViewModel.Birthplace);
            // The image, if one was chosen, is stored by CreateOrUpdate once the patient has its Guid.
            if (patientImage != null)
            {
                editModel.PatientImage.Set(patientImage);
            }
            // The stored patient becomes the selection and edit mode ends. The patient is then
            // published with the same event that DoSelectPatient uses for a choice from the list.
            IPatientModel patient = _patientManager.CreateOrUpdate(editModel);

            SelectedPatient = patient;
            InEditMode = false;
            _eventAggregator.GetEvent<PatientSelectedEvent>().Publish(patient);
        }

        private bool CanCancelDialog(object arg)
        {
            return true;
        }

        private bool CanCreatePatient(object arg)
        {
            return true;
        }

        private bool CanSelectPatient(object arg)
        {
            // Selection needs a highlighted list entry and is blocked while the editor is open;
            // PatientListModel must be assigned before the command is queried.
            return (PatientListModel.SelectedItem != null && !InEditMode);
        }

        private void CheckUniqueSearchResult()
        {
            // A null list model or a null virtual list yields a null count, which does not equal
            // 1, so no event is raised.
            if (PatientListModel?.VirtualPatientList?.Count == 1)
            {
                OnUniqueSearchResult?.Invoke(this, null);
            }
        }

        private void DoCreatePatient(object patientToPrefill)
        {
            // Any parameter that is not a PatientImportInfo, including null, clears the editor. An
            // import info prefills last name, first name and the birth date as a short date
            // string, or null when it has no birth date.
            if (!(patientToPrefill is PatientImportInfo))
            {
                PatientEditorViewModel.ClearPatientData();
            }
            else
            {
                var patientImportInfo = (PatientImportInfo)patientToPrefill;

                PatientEditorViewModel.LastName = patientImportInfo.LastName;
                PatientEditorViewModel.FirstName = patientImportInfo.FirstName;
                PatientEditorViewModel.BirthDateText = patientImportInfo.BirthDate?.ToShortDateString();
            }
            // The editor property is announced as changed even though the instance is the same
            // one.
            this.RaisePropertyChanged(nameof(PatientEditorViewModel));
            InEditMode = true;
        }

        private void DoSelectPatient(object obj)
        {
            // The backing field is written directly, so unlike SavePatient this raises no
            // SelectedPatient change notification.
            _selectedPatient = PatientListModel.SelectedItem.PatientModel;
            _eventAggregator.GetEvent<PatientSelectedEvent>().Publish(_selectedPatient);
        }

        #endregion Methods
    }
}
