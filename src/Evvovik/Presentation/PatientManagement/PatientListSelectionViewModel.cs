/*
 * Backs a patient list screen. It exposes the shared patient list model's virtual patient
 * collection, the search text, an attending-doctor filter and the patient card, and turns filter
 * changes into delayed searches. Setting SearchText or AttendingDoctorModel calls
 * DoNextSearchAction, which stops any running BackgroundWorker and starts a new one. That worker
 * waits the configured delay, gives up if cancelled, and otherwise runs DoNextSearch, which pushes
 * the normalized text and doctor key into the list model's search. The _workerIsBusy flag is
 * shared between the stop path and the worker loop, and selection changes on the model are
 * forwarded to the patient card view model.
 */
using Evvovik.Business.PatientManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.PatientManagement.Contracts;
using Evvovik.Presentation.PatientManagement.Contracts;
using Settings = VelnoLin.Presentation.PatientManagement.Properties.Settings;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Virtualization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;


namespace Evvovik.Presentation.PatientManagement
{
    public class PatientListSelectionViewModel : ViewModelBase, IPatientListSelectionViewModel
    {
        public delegate void PatientSelectionEventHandler(object sender, PatientSelectionEventArgs args);
  
        private readonly IUserManager _fenterixUserManager;

        private readonly IPatientCardViewModel _patientCardViewModel;

        private IPatientManagementModel _model;

        private bool _editorVisible = false;

        private bool _workerIsBusy;

        private BackgroundWorker _backgroundWorker;

        /// <summary>
        /// Holds the last applied search as the text followed by the doctor key, e.g. "smith7".
        /// Even an empty search with no doctor ("0") differs from this initial empty value, so the
        /// first worker pass always applies its search.
        /// </summary>
        private string _oldSearchText = string.Empty;

        private IUserModel _attendingDoctorModel;

        private IList<IUserModel> _doctorModelList;

        /// <summary>
        /// Backing field for Patients, replaced whenever a model with a patient list model is
        /// assigned.
        /// </summary>
        private VirtualReadonlyCollection<IPatientListPresentationItem, IPatientModel> _patientCollection;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="eventAggregator">IFenterixEventAggregator</param>
        /// <param name="loggerService">ILoggerService</param>
        /// <param name="mediaSessionManager">IMediaSessionManager</param>
        /// <param name="workflowManager">IWorkflowManager</param>
        /// <param name="mediaManager">IMediaManager</param>
        /// <param name="fenterixUserManager">IUserManager</param>
        /// <param name="patientManagementModel">IPatientManagementModel</param>
        /// <param name="lastMediaConfigModel">ILastMediaConfigModel</param>
        /// <param name="patientCardViewModel">PatientCardViewModel</param>
        public PatientListSelectionViewModel(
            IFenterixEventAggregator eventAggregator,
            ILoggerService loggerService, 
            IMediaSessionManager mediaSessionManager,
            IWorkflowManager workflowManager, 
            IMediaManager mediaManager,
            IUserManager fenterixUserManager,
            IPatientManagementModel patientManagementModel,
            ILastMediaConfigModel lastMediaConfigModel,
            PatientCardViewModel patientCardViewModel)
        {
            this._fenterixUserManager = fenterixUserManager;
            this._patientCardViewModel = patientCardViewModel;
            this.Model = patientManagementModel;
        }


        /// <summary>
        /// SearchButtonText
        /// </summary>
        public string SearchButtonText => BasicResources.Search;

        public IList<IUserModel> DoctorModelList
        {
            get
            {
                // The doctor list is loaded on first read and then cached for the life of this
                // instance, so later role changes are not reflected here.
                if(_doctorModelList == null)
                {
                    _doctorModelList = _fenterixUserManager.GetActiveUserModelsByRoleName(RoleNames.Doctor);
                }

                return _doctorModelList; 
            }
        }

        /// <summary>
        /// the attending doctor
        /// </summary>
        public IUserModel AttendingDoctorModel
        {
            get
            {
                return _attendingDoctorModel;
            }

            set
            {
                _attendingDoctorModel = value;

                // A null doctor is written as id 0, which DoNextSearch also uses for "no doctor",
                // so clearing the filter and never setting it end up with the same key.
                if(_attendingDoctorModel == null)
                {
                    Model.PatientListModel.AttendingDoctorId = 0;
                }
                else
                {
                    Model.PatientListModel.AttendingDoctorId = _attendingDoctorModel.Key;
                }

                // Restarts the delayed search so that the new doctor key reaches the search.
                // DoNextSearch reads AttendingDoctorModel again, so a second change made during
                // the delay is still picked up.
                DoNextSearchAction();

                RaisePropertyChanged(() => AttendingDoctorModel);
            }
        }

        /// <summary>
        /// EditorVisible
        /// </summary>
        public bool EditorVisible
        {
            get => _editorVisible;
            set
            {
                _editorVisible = value;
                RaisePropertyChanged(() => EditorVisible);
            }
        }

        /// <summary>
        /// PatientCardData
        /// </summary>
        public IPatientCardViewModel PatientCardData => _patientCardViewModel;

        /// <summary>
        /// Gets the patients
        /// </summary>
        public VirtualReadonlyCollection<IPatientListPresentationItem, IPatientModel> Patients
        {
            get { return _patientCollection; }
            private set
            {
                // A same-reference assignment raises nothing, which is why
                // PropagatePatientsPropertyChanged exists to force bindings to re-read the
                // collection.
                if (value == _patientCollection)
                    return;

                _patientCollection = value;
                this.RaisePropertyChanged(() => this.Patients);
            }
        }

        /// <summary>
        /// Gets the model
        /// </summary>
        public IPatientManagementModel Model
        {
            get { return _model; }
            set
            {
                // Reference equality stops a re-assignment of the same model from unhooking and
                // re-hooking its PropertyChanged handler.
                if (ReferenceEquals(_model, value))
                {
                    return;
                }

                // PatientListModel reads _model, so this guard checks the outgoing model and the
                // one after the assignment checks the incoming one. Unhooking first keeps an old
                // model from still driving the patient card.
                if (this.PatientListModel != null)
                {
                    _model.PropertyChanged -= PatientListModelSelectedItemChanged;
                }

                _model = value;

                if (this.PatientListModel != null)
                {
                    _model.PropertyChanged += PatientListModelSelectedItemChanged;
                    
                    // Patients only changes when the new model has a list model; otherwise the
                    // previous collection stays bound.
                    this.Patients = Model.PatientListModel.VirtualPatientList;
                }

                // The card view model follows every model change, including a null one.
                _patientCardViewModel.Model = Model;

                //update all
                this.RaisePropertyChanged(() => this.Model);
                // NewCommand and EditCommand are read through Model, so their bindings must be
                // told that they changed along with it.
                this.RaisePropertyChanged(() => this.NewCommand);
                this.RaisePropertyChanged(() => this.EditCommand);
            }
        }

        /// <summary>
        /// Gets the patient list model
        /// </summary>
        public IPatientListModel PatientListModel
        {
            get
            {
                return _model?.PatientListModel;
            }
        }
        
        public ICommand SearchCommand { get; set; }

        public ICommand NewCommand => Model.NewPatientCommand;

        public ICommand EditCommand => Model.EditPatientCommand;


        public string TokenSearchText { get; set; }

        public string SearchText
        {
            get
            {
                // A non-blank token search text takes precedence over the free text kept in the
                // list model.
                if (!String.IsNullOrWhiteSpace(TokenSearchText))
                {
                    return TokenSearchText;
                }
                // The "%" value stored in the model is shown as empty text, so the user sees a
                // blank box instead of the database wildcard.
                if (PatientListModel.SearchText == null || PatientListModel.SearchText.Equals("%"))
                {
                    return String.Empty;
                }
                return PatientListModel.SearchText;
            }
            set
            {
                // The value is compared with the model's raw SearchText, not with this getter.
                // Re-setting the same text neither writes the model nor restarts the search.
                if (value != PatientListModel.SearchText)
                {
                    PatientListModel.SearchText = value;

                    DoNextSearchAction();
                }
            }
        }

        public void DoNextSearchAction()
        {
            // Stopping first leaves at most one live worker, so rapid typing only leads to a
            // search once input pauses for the delay.
            StopSearchAction();

            if (_backgroundWorker != null)
                return;
            
            // Cancellation support is required for the CancelAsync call in StopSearchAction.
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _backgroundWorker.DoWork += WorkerDoWork;
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Re-raises the change for the current collection, which the Patients setter would not do
        /// when the reference is unchanged.
        /// </summary>
        public void PropagatePatientsPropertyChanged()
        {
            this.RaisePropertyChanged(() => this.Patients);
        }

        /// <summary>
        /// Clearing the busy flag ends the loop in DoNextSearch, since cancellation is only
        /// checked by the worker before the loop starts.
        /// </summary>
        public void StopSearchAction()
        {
            if (_backgroundWorker != null)
            {
                if (_backgroundWorker.IsBusy)
                {
                    _backgroundWorker.CancelAsync();
                }
                // Detaching the handler and dropping the reference make the next
                // DoNextSearchAction build a fresh worker. A worker that is still sleeping sees
                // CancellationPending when it wakes and returns without searching.
                _backgroundWorker.DoWork -= WorkerDoWork;
                _backgroundWorker.Dispose();
                _backgroundWorker = null;
            }
            _workerIsBusy = false; 
        }

        private void PatientListModelSelectedItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name must match what the model raises. A null selected item passes null
            // on to the card.
            if (e.PropertyName == "SelectedPatient")
            {
                _patientCardViewModel.SetTargetPatient(PatientListModel.SelectedItem?.PatientModel);
            }
        }

        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            // Setting the flag on the worker thread before the delay is what lets a
            // StopSearchAction during the delay, which clears it, end the coming loop.
            _workerIsBusy = true;
            // This delay is the window in which further edits cancel this worker and replace it.
            Thread.Sleep(Settings.Default.SearchPatientsElapseTime);
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            DoNextSearch();
        }

        private void DoNextSearch()
        {
            // Each pass applies any new text and doctor combination. A pass that finds nothing new
            // clears the flag, so a single change normally takes two passes.
            while(_workerIsBusy && SearchText != null)
            {
                // 0 stands for no doctor, matching the AttendingDoctorModel setter.
                var attendingDoctorKey = AttendingDoctorModel == null ? 0 : AttendingDoctorModel.Key;

                // The normalized text is written back through the SearchText setter, which only
                // acts when it differs from the model's text.
                SearchText = PatientListModel.Search.NormalizeSearchStringForDatabase(SearchText, true);

                // The comparison ignores case. With text "Smith" and doctor 7, the stored value is
                // "Smith7", and a next pass with "smith" and 7 matches it and stops the loop.
                if (!_oldSearchText.ToLower().Equals(SearchText.ToLower() + attendingDoctorKey))
                {
                    PatientListModel.Search.SearchText = SearchText;
                    Model.PatientListModel.AttendingDoctorId = attendingDoctorKey;
                    if (!String.IsNullOrWhiteSpace(PatientListModel.Search.TokenSearchText))
                    {
                        // When a token search is active, matching is limited to the external
                        // patient id field; otherwise the field restriction is cleared.
                        Model.PatientListModel.SearchFields = new List<string>() { "ExternalPatientId" };
                    }
                    else
                    {
                        Model.PatientListModel.SearchFields = null;
                    }
                    _oldSearchText = SearchText + attendingDoctorKey;
                }
                else
                {
                    _workerIsBusy = false;
                }
            }
        }
    }
}
