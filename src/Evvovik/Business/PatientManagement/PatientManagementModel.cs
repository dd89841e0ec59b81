/*
 * Backs the patient selection screen. It tracks the selected patient and the current (registered)
 * patient, runs the editor for new and existing patients, and offers commands to register, create,
 * edit, delete and undelete patients. Selection comes from the patient list model, whose
 * selected-item event re-wires the item's property watch and refreshes the edit command. Opening
 * the editor disables the workflow and attaches this model as a patient-closing stakeholder until
 * the editor closes, and IsInEditState blocks the other commands meanwhile. Saving either creates
 * a patient and moves on to exposure, or saves an edit under a lock after checking that the stored
 * record has not changed since editing began. Server notifications about patients reload the list
 * through a timeout runner and the UI dispatcher.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.PatientManagement;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using static Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

#endregion

namespace Evvovik.Business.PatientManagement
{
    public class PatientManagementModel : NotifyPropertyChangedBase, IPatientManagementModel, IClosable
    {
        #region member

        private readonly ILockManager _lockManager;
        private readonly IPatientManager _patientManager;
        private readonly IPatientDataService _patientDataService;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILayoutManager _layoutManager;
        private readonly IPatientManagement _patientManagement;
        private readonly IWorkflowManager _workflowManager;
        private ILogger _logger;
        private LayoutableView _patientManagementView;
        /// <summary>
        /// Working copy shown in the editor: a fresh PatientData for a new patient or a clone of
        /// the selected patient. It is null when no editor is open.
        /// </summary>
        private IPatientModel _editPatient;
        /// <summary>
        /// Patient registered in the workflow. It is set from PatientRegistrationChangedEvent and
        /// by a save that edits that same patient.
        /// </summary>
        private IPatientModel _currentPatient;
        /// <summary>
        /// Row currently selected in the list, and the only item whose PropertyChanged this model
        /// listens to.
        /// </summary>
        private IPatientListPresentationItem _selectedPatientItem;
        /// <summary>
        /// Gates the New, Edit, Delete and Undelete commands. Only OpenPatientEditor and
        /// ClosePatientEditor change it.
        /// </summary>
        private bool _isInEditState;
        /// <summary>
        /// Copy of the selected patient taken when editing starts, published as the old value in
        /// PatientUpdatedEvent.
        /// </summary>
        private IPatientModel _editedPatient;
        /// <summary>
        /// Selected model that an edit started from; a successful save gives it the saved record.
        /// </summary>
        private IPatientModel _selectedPatientInEdit;
        /// <summary>
        /// Holds the edited record's field values as they were when editing started, so a save can
        /// detect changes made elsewhere.
        /// </summary>
        private VelnoLin.Tools.Comparer<PatientDto> _editPatientComparer;
        /// <summary>
        /// Shared by both notification handlers; each run calls UpdatePatients.
        /// </summary>
        private TimeoutRunner _patienUpdateRunner;
        private readonly IPatientClosable _patientClosable;
        private readonly PatientListPresentationItemFactory _patientListItemFactory;
        private readonly IUserManager _userManager;

        #endregion member

        #region Construction

        /// <summary>
        /// Creates the list item factory, the update runner and all commands, and subscribes to
        /// list selection, patient notifications and registration changes. The runner is created
        /// before the notification handlers that call it.
        /// </summary>
        public PatientManagementModel(ILayoutManager layoutManager,
                                      IPatientManagement patientManagement,
                                      IFenterixEventAggregator eventAggregator,
                                      ILoggerService loggerService,
                                      IPatientManager patientManager,
                                      IPatientListModel patientListModel,
                                      ILockManager lockManager,
                                      INotificationClient notificationClient,
                                      IPatientDataService patientDataService,
                                      IWorkflowManager workflowManager,
                                      IPatientClosable patientClosable,
                                      TimeoutRunnerFactory timeoutRunnerFactory,
                                      IUIDispatcherContext dispatcherContext,
                                      IUserManager userManager)
        {
            _userManager = userManager;
            _patientListItemFactory = new PatientListPresentationItemFactory(dispatcherContext, loggerService);
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
            _patientManagement = patientManagement;
            _eventAggregator = eventAggregator;
            _patientManager = patientManager;
            _patientDataService = patientDataService;
            _lockManager = lockManager;
            _patientClosable = patientClosable;
            _logger = loggerService.GetLogger(GetType());


            _patienUpdateRunner = timeoutRunnerFactory.Create(UpdatePatients, 3000, -1);
            PatientListModel = patientListModel;

            // Runs on each selection change in the list. The old item's watch is removed first, so
            // only the selected item reports name changes; then SelectedPatient is raised for
            // bindings.
            PatientListModel.SelectedItemChanged += (sender, args) =>
            {
                if (_selectedPatientItem != null) _selectedPatientItem.PropertyChanged -= SelectedPatientItemPropertyChanged;

                _selectedPatientItem = PatientListModel.SelectedItem;
                RaisePropertyChanged(() => SelectedPatient);

                // Application.Current is null when no WPF application runs, so the edit command's
                // can-execute refresh is skipped then. Otherwise the refresh is invoked
                // synchronously on the UI dispatcher.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(() => { if (EditPatientCommand != null) EditPatientCommand.RaiseCanExecuteChanged(); });
                }

                if (_selectedPatientItem != null) _selectedPatientItem.PropertyChanged += SelectedPatientItemPropertyChanged;
            };

            // Single-patient and bulk-save notifications only trigger the runner; the list is
            // reloaded in UpdatePatients, and the notification content is not used.
            notificationClient.RegisterFor<VelnoLin.Data.Notifications.Dto.V1.Patients.PatientNotification>(n => { _patienUpdateRunner.Run(false); });
            notificationClient.RegisterFor<PatientBulkSaveNotification>(n => { _patienUpdateRunner.Run(false); });

            // Delivered on the UI thread, so changes to CurrentPatient are raised there.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>()
                            .Subscribe(OnPatientRegistrationChanged, FenterixThreadOption.UIThread, true);

            // All four registering commands share CanRegisterPatient. OpenMediaSelectionPhase
            // registers and shows the timeline, and OpenAcquisitionPhase registers and shows the
            // exposure phase.
            RegisterAndShowTimelineCommand = new FenterixUICommand(e => OnRegisterAndShowTimelineCommand(SelectedPatient),
                                                              e => CanRegisterPatient(SelectedPatient));

            RegisterAndGotoNextStepCommand = new FenterixUICommand(e => OnRegisterAndGotoNextStepCommand(SelectedPatient),
                                                              e => CanRegisterPatient(SelectedPatient));

            OpenMediaSelectionPhaseCommand = new FenterixUICommand(e =>
                                                              {
                                                                  _patientManagement.RegisterPatientAndShowTimeline(SelectedPatient);
                                                              }, e => CanRegisterPatient(SelectedPatient));

            EditPatientCommand = new FenterixUICommand(x => OnEditPatientCommand(),
                                                  x => CanDoEditPatientCommand());

            OpenAcquisitionPhaseCommand = new FenterixUICommand(e =>
                                                           {
                                                               _patientManagement.RegisterAndShowExposurePhase(SelectedPatient);
                                                           }, e => CanRegisterPatient(SelectedPatient));

            NewPatientCommand = new FenterixUICommand(x => OnNewPatientCommand(),
                                                 x => CanDoNewPatientCommand());

            // Delete is offered only for a selected patient not yet deleted, and Undelete only for
            // a deleted one. Both require the editor to be closed and the patient manager to
            // agree; the reasons it returns are discarded.
            DeletePatientCommand = new FenterixUICommand(x => _patientManager.DeletePatient(SelectedPatient),
                                                    x => !IsInEditState && SelectedPatient != null && !SelectedPatient.IsDeleted && _patientManager.CanDelete(SelectedPatient, out _));

            UndeletePatientCommand = new FenterixUICommand(x => _patientManager.UndeletePatient(SelectedPatient),
                                                      x => !IsInEditState && SelectedPatient != null && SelectedPatient.IsDeleted && _patientManager.CanUndelete(SelectedPatient, out _));
        }

        #endregion Construction

        #region public Methods

        /// <summary>
        /// The list model holds the attending doctor and search text; these properties only forward
        /// to it, and PatientScreenFacade reaches them through here.
        /// </summary>
        public IUserModel AttendingDoctorModel
        {
            get { return PatientListModel.AttendingDoctorModel; }

            set { PatientListModel.AttendingDoctorModel = value; }
        }

        public string SearchText
        {
            get
            {
                return PatientListModel.SearchText;
            }
            set
            {
                PatientListModel.SearchText = value;
            }
        }

        /// <summary>
        /// Registers the lazily created view with the layout manager on each call. It then gives
        /// the view its initial focus when the view implements IPatientManagementView.
        /// </summary>
        public void ShowPatientSelection()
        {
            _layoutManager.RegisterView(PatientManagementView);
            var patientManagementView = PatientManagementView.View as IPatientManagementView;
            if (patientManagementView != null)
                patientManagementView.SetInitalFocus();
        }


        #endregion public Methods

        #region public properties

        public IFenterixUICommand OpenMediaSelectionPhaseCommand { get; private set; }
        public IFenterixUICommand OpenAcquisitionPhaseCommand { get; private set; }
        public IFenterixUICommand RegisterAndShowTimelineCommand { get; private set; }
        public IFenterixUICommand RegisterAndGotoNextStepCommand { get; private set; }
        public IFenterixUICommand NewPatientCommand { get; private set; }
        public IFenterixUICommand EditPatientCommand { get; private set; }
        public IFenterixUICommand DeletePatientCommand { get; private set; }
        public IFenterixUICommand UndeletePatientCommand { get; private set; }

        public IPatientModel EditPatient
        {
            get { return _editPatient; }
            private set { CompareSetRaiseProperty(ref _editPatient, value, () => EditPatient); }
        }

        /// <summary>
        /// Compares references, so assigning the same model again raises nothing.
        /// </summary>
        public IPatientModel CurrentPatient
        {
            get { return _currentPatient; }
            private set
            {
                if (_currentPatient == value) return;
                _currentPatient = value;
                RaisePropertyChanged(() => CurrentPatient);
            }
        }

        public IPatientSearch Search => PatientListModel.Search;

        public IPatientListModel PatientListModel { get; private set; }

        public string SortFieldHeaderName { get; set; }

        public int AttendingDoctorId { get; set; }

        /// <summary>
        /// Reads through the selected list item, so it is null whenever nothing is selected.
        /// </summary>
        public IPatientModel SelectedPatient
        {
            get { return _selectedPatientItem == null ? null : _selectedPatientItem.PatientModel; }
            set
            {
                // The list selects a row that holds the given patient; null clears the selection.
                if (Equals(SelectedPatient, value)) return;
                // The static Equals call above treats two nulls as equal, so clearing an empty
                // selection or reselecting an equal patient does nothing.
                IPatientListPresentationItem item = null;
                if (value != null)
                {
                    // The selection becomes a new factory item with the patient attached, not a
                    // row looked up in the list.
                    item = GetNewPatientListModel();
                    ((IDataListPresentationItem<IPatientModel>)item).AttachData(value);
                }
                PatientListModel.SelectedItem = item;
            }
        }

        public bool IsInEditState
        {
            get { return _isInEditState; }
            private set
            {
                CompareSetRaiseProperty(ref _isInEditState, value, () => IsInEditState);
            }
        }

        #endregion public properties

        #region private properties

        /// <summary>
        /// Created on first use, with this model as the view's model and context help registered at
        /// that time; later calls return the same view.
        /// </summary>
        private LayoutableView PatientManagementView
        {
            get
            {
                if (_patientManagementView == null)
                {
                    _patientManagementView = _layoutManager.CreateLayoutableView<IPatientManagementView, IPatientManagementViewModel, IPatientManagementModel>(ContextCategory.PatientView, this, null);
                    _patientManagementView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
                }
                return _patientManagementView;
            }
        }

        #endregion private properties

        #region Commands tooling

        /// <summary>
        /// Discards the working copy without saving, so the stored patient and the selected model
        /// stay unchanged.
        /// </summary>
        public void CancelPatientEdit()
        {
            ClosePatientEditor();
            EditPatient = null;
        }

        /// <summary>
        /// The editor copy's Guid picks the path: Guid.Empty creates a patient, and any other value
        /// saves an edit of a stored one. Except for the create path and a failed lock, every path
        /// ends at the close below.
        /// </summary>
        public void SavePatient()
        {
            try
            {
                var editPatientGuid = EditPatient.Guid;
                if (editPatientGuid == Guid.Empty)
                {
                    // Example: ExternalPatientId "  " gives useInternalCardId true, so the
                    // internal card id becomes the card id with isCardIdExternal false, and the
                    // external id is cleared afterwards. ExternalPatientId "A1" becomes the card
                    // id and is marked external.
                    var useInternalCardId = string.IsNullOrWhiteSpace(EditPatient.ExternalPatientId);
                    var patientInfo = new PatientInfo(
                        firstName: EditPatient.FirstName,
                        lastName: EditPatient.LastName,
                        birthDate: EditPatient.BirthDate,
                        cardId: !useInternalCardId ? EditPatient.ExternalPatientId : EditPatient.InternalCardId,
                        isCardIdExternal: !useInternalCardId);

                    // The created patient is stored before the remaining fields are copied, so
                    // those fields reach the record only through the following SavePatientModel
                    // call.
                    var newPatient = CreatePatientModel(patientInfo); // to set the gernerated properties and values
                    if (useInternalCardId)
                        newPatient.ExternalPatientId = string.Empty;
                    newPatient.InternalCardId = EditPatient.InternalCardId;
                    newPatient.InsuranceNumber = EditPatient.InsuranceNumber;
                    newPatient.AttendingDoctorModel = EditPatient.AttendingDoctorModel;
                    newPatient.Sex = EditPatient.Sex;
                    newPatient.EntryDate = EditPatient.EntryDate;
                    newPatient.Birthplace = EditPatient.Birthplace;
                    // empty ids are stored as null
                    if (string.IsNullOrEmpty(newPatient.InternalCardId))
                        newPatient.InternalCardId = null;
                    if (string.IsNullOrEmpty(newPatient.ExternalPatientId))
                        newPatient.ExternalPatientId = null;

                    // The image goes in a second save after the first, and only when the editor
                    // has one.
                    SavePatientModel(newPatient);

                    if (EditPatient.PatientImage != null)
                    {
                        newPatient.PatientImage = EditPatient.PatientImage;
                        SavePatientModel(newPatient);
                    }

                    // Closed here because the return below skips the close at the end of the
                    // method. The PatientCreatedEvent then carries the editor's copy, not
                    // newPatient.
                    ClosePatientEditor();

                    _eventAggregator.GetEvent<CommonEvents.PatientCreatedEvent>().Publish(EditPatient);
                    EditPatient = null;

                    // The new patient is registered and the workflow goes straight to the exposure
                    // phase.
                    _patientManagement.RegisterAndShowExposurePhase(newPatient);
                    return;
                }
                else
                {
                    // lock, check loaced object, save if no changes, unlock
                    var locks = _lockManager.LockResource(editPatientGuid).ToList();
                    // No lock means the patient is held elsewhere. A message is shown, and the
                    // method returns with the editor still open and the edits kept.
                    if (!locks.Any())
                    {
                        _eventAggregator.GetEvent<ConfirmMessageEvent>().
                            Publish(new ConfirmMessage(
                                Resources.PatientCurrentlyEdited));
                        return;
                    }

                    // Set inside the locked action and read after the locks are released, so the
                    // message is published outside the lock.
                    var showCompareFailedMessage = false;
                    _lockManager.InvokeInSafeLock(editPatientGuid, () =>
                                                                    {
                                                                        // Reloads the stored record under the lock. If the
                                                                        // record is missing, the throw ends in the general
                                                                        // catch below, which logs and shows the save error.
                                                                        var editedPatientDto = _patientDataService.GetByGuid(editPatientGuid);
                                                                        if (editedPatientDto == null)
                                                                            throw new FenterixElementNotFoundException(Resources.PatientNotFound + editPatientGuid);

                                                                        // Compares the fields captured when editing began
                                                                        // with the stored record. Any difference, such as a
                                                                        // last name changed at another station, skips the
                                                                        // save and sets the flag.
                                                                        if (!_editPatientComparer.CompareToFrozen(editedPatientDto))
                                                                        {
                                                                            showCompareFailedMessage = true;
                                                                            return;
                                                                        }
                                                                        // After saving, the selected model gets the saved
                                                                        // record so the list reflects the edit.
                                                                        SavePatientModel(EditPatient);
                                                                        ((IPatientModelInternal)_selectedPatientInEdit).Patient = ((IPatientModelInternal)EditPatient).Patient;
                                                                        // When the edited patient is the workflow's current
                                                                        // patient, its fields are copied onto the manager's
                                                                        // current model so the open patient shows the saved
                                                                        // values.
                                                                        if (_patientManager.CurrentPatientModel != null &&
                                                                            editPatientGuid == _patientManager.CurrentPatientModel.Guid)
                                                                        {
                                                                            CurrentPatient = EditPatient;
                                                                            _patientManager.CurrentPatientModel.LastName = CurrentPatient.LastName;
                                                                            _patientManager.CurrentPatientModel.FirstName = CurrentPatient.FirstName;
                                                                            _patientManager.CurrentPatientModel.InsuranceNumber = CurrentPatient.InsuranceNumber;
                                                                            _patientManager.CurrentPatientModel.InternalCardId = CurrentPatient.InternalCardId;
                                                                            _patientManager.CurrentPatientModel.LatestMediaDate = CurrentPatient.LatestMediaDate;
                                                                            _patientManager.CurrentPatientModel.BirthDate = CurrentPatient.BirthDate;
                                                                            _patientManager.CurrentPatientModel.Birthplace = CurrentPatient.Birthplace;
                                                                            _patientManager.CurrentPatientModel.AttendingDoctorModel = CurrentPatient.AttendingDoctorModel;
                                                                            _patientManager.CurrentPatientModel.EntryDate = CurrentPatient.EntryDate;
                                                                            _patientManager.CurrentPatientModel.Sex = CurrentPatient.Sex;
                                                                            _patientManager.CurrentPatientModel.PatientImage = CurrentPatient.PatientImage;
                                                                        }

                                                                        // The old value is the snapshot from
                                                                        // OnEditPatientCommand; the new value is the saved
                                                                        // editor copy.
                                                                        _eventAggregator.GetEvent<PatientUpdatedEvent>().
                                                                            Publish(new UpdatedPatient(_editedPatient, EditPatient));
                                                                    });

                    _lockManager.ReleaseLocks(locks);
                    // A refused save still reaches the close at the end, so the edits are
                    // discarded after the message.
                    if (showCompareFailedMessage)
                    {
                        _eventAggregator.GetEvent<ConfirmMessageEvent>().
                            Publish(new ConfirmMessage(Resources.PatientEditedAtAnotherStation));
                    }
                }
            }
            catch (FenterixDuplicateDataException duplicateException)
            {
                // A duplicate is reported with the exception's own message and is not logged.
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(duplicateException.Message));
            }
            catch (Exception ex)
            {
                _logger.Error("Couldn't save patient.", ex);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().
                            Publish(new ConfirmMessage(
                                Resources.SaveExceptionMessage));
            }

            // Reached after an edit save, a refused edit, or any exception, including one thrown
            // in the create path.
            ClosePatientEditor();
            EditPatient = null;
        }

        /// <summary>
        /// Stores a new patient with the given names, birth date and card id, so that it has its generated key and Guid;
        /// the patient manager creates patients through edit models.
        /// </summary>
        private IPatientModel CreatePatientModel(PatientInfo patientInfo)
        {
            var editModel = _patientManager.GetEditModel(null);
            editModel.FirstName.Set(patientInfo.FirstName);
            editModel.LastName.Set(patientInfo.LastName);
            editModel.BirthDate.Set(patientInfo.BirthDate);
            editModel.CardId.Set(patientInfo.CardId);
            editModel.IsCardIdExternal.Set(patientInfo.IsCardIdExternal);
            // The duplicate check runs before CreateOrUpdate, so a duplicate throws before
            // anything is stored.
            ThrowIfDuplicate(editModel);
            return _patientManager.CreateOrUpdate(editModel);
        }

        /// <summary>
        /// Saves the fields of the given patient model over its stored record through an edit model of that record.
        /// </summary>
        private void SavePatientModel(IPatientModel patient)
        {
            // The same check runs before every update. Names or card ids that collide with another
            // patient throw FenterixDuplicateDataException, which SavePatient reports.
            var editModel = _patientManager.GetEditModelOverStoredRecord(_userManager, patient);
            ThrowIfDuplicate(editModel);
            _patientManager.CreateOrUpdate(editModel);
        }

        /// <summary>
        /// The patient manager's check refuses a duplicate patient, or a card id that another holds: the save tells it as the duplicate.
        /// </summary>
        private void ThrowIfDuplicate(IPatientEditModel editModel)
        {
            // Only the two duplicate impediments throw. If CanCreateOrUpdate refuses for any other
            // reason, the caller still goes on to CreateOrUpdate.
            if (!_patientManager.CanCreateOrUpdate(editModel, out var impediments) && (impediments.Contains(BasicPatientManagementImpediments.PatientDuplicated) || impediments.Contains(BasicPatientManagementImpediments.PatientCardIdNotUnique)))
                throw new FenterixDuplicateDataException(Resources.PatientWithSameDataAlreadyExists);
        }

        /// <summary>
        /// Returns an item with no patient attached; SelectedPatient's setter attaches the patient
        /// itself.
        /// </summary>
        public IPatientListPresentationItem GetNewPatientListModel()
        {
            return _patientListItemFactory.Create(0);
        }

        /// <summary>
        /// Only FirstName changes on the selected item re-raise SelectedPatient, and not when the
        /// new first name is empty.
        /// </summary>
        private void SelectedPatientItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "FirstName")
                return;
            if (!String.IsNullOrEmpty(SelectedPatient.FirstName))
            {
                RaisePropertyChanged(() => SelectedPatient);
            }
        }

        private bool CanDoNewPatientCommand()
        {
            return !IsInEditState;
        }

        /// <summary>
        /// The editor opens first, which disables the workflow. The new copy has no birth date and
        /// the current date and time as entry date.
        /// </summary>
        private void OnNewPatientCommand()
        {
            OpenPatientEditor();
            EditPatient = new PatientData
            {
                BirthDate = null,
                EntryDate = DateTime.Now
            };
        }

        /// <summary>
        /// The NoPatient payload is passed whatever the argument is; the patient is only checked
        /// for null.
        /// </summary>
        private bool CanRegisterPatient(object patient)
        {
            return patient != null &&
                _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);
        }

        private void OnEditPatientCommand()
        {
            OpenPatientEditor();
            // The editor works on a copy of the selected model, so a cancelled or refused edit leaves the selected
            // patient as stored; a save sets the saved record on the selected model.
            _selectedPatientInEdit = SelectedPatient;
            EditPatient = ((IPatientModelInternal)SelectedPatient).Clone();
            // The copy is taken before any edit, as the "old" value for PatientUpdatedEvent.
            _editedPatient = PatientData.FromPatientModel(SelectedPatient);
            // Nine fields are compared. Others, such as the image and the external id, are not, so
            // changes to them elsewhere do not block a save.
            _editPatientComparer = new VelnoLin.Tools.Comparer<PatientDto>(i => i.AttendingDoctorId,
                                                            i => i.BirthDate,
                                                            i => i.Birthplace,
                                                            i => i.EntryDate,
                                                            i => i.FirstName,
                                                            i => i.InsuranceNumber,
                                                            i => i.InternalCardId,
                                                            i => i.LastName,
                                                            i => i.Sex);

            // Captured from the clone's underlying record before any edit, so it matches what was
            // stored when editing began.
            _editPatientComparer.Freeze(((IPatientModelInternal)EditPatient).Patient);
        }

        /// <summary>
        /// Patients with a non-blank external id cannot be edited here; a whitespace-only external
        /// id counts as none.
        /// </summary>
        private bool CanDoEditPatientCommand()
        {
            return !IsInEditState && SelectedPatient != null && string.IsNullOrWhiteSpace(SelectedPatient.ExternalPatientId);
        }

        private void OnPatientRegistrationChanged(FenterixValueChangedEventArgs<IPatientModel> e)
        {
            CurrentPatient = e.NewValue;
        }

        private void OnRegisterAndShowTimelineCommand(object patient)
        {
            _patientManagement.RegisterPatientAndShowTimeline((IPatientModel)patient);
        }

        /// <summary>
        /// Example: a patient with a latest media date goes to the timeline, and one whose
        /// LatestMediaDate is null goes to the exposure phase.
        /// </summary>
        private void OnRegisterAndGotoNextStepCommand(object patient)
        {
            if (((IPatientModel)patient).LatestMediaDate.HasValue)
                _patientManagement.RegisterPatientAndShowTimeline((IPatientModel)patient);
            else
                _patientManagement.RegisterAndShowExposurePhase((IPatientModel)patient);
        }

        /// <summary>
        /// Both editor methods return early when already in the target state, so repeated calls do
        /// not enable or disable the workflow, or attach or detach the stakeholder, a second time.
        /// </summary>
        private void ClosePatientEditor()
        {
            if (!IsInEditState)
                return;
            _workflowManager.EnableWorkflow();
            if (_patientClosable != null)
                _patientClosable.DetachPatientClosingStakeholder(this);
            IsInEditState = false;
        }

        private void OpenPatientEditor()
        {
            if (IsInEditState)
                return;
            _workflowManager.DisableWorkflow();
            if (_patientClosable != null)
                _patientClosable.AttachPatientClosingStakeholder(this);
            IsInEditState = true;
        }

        /// <summary>
        /// Called by the update runner. BeginInvoke queues the list reload on the UI dispatcher
        /// without waiting for it.
        /// </summary>
        private void UpdatePatients()
        {
            new UIDispatcherContext().BeginInvoke(() => PatientListModel.UpdateData());
        }
        #endregion Commands tooling

        #region PatientboundComponent Members
        /// <summary>
        /// One shared objection instance with an empty message.
        /// </summary>
        private readonly QueryObjection _inEditModeResponse = new QueryObjection(string.Empty);

        /// <summary>
        /// Answers each close query with the shared objection, wrapped as a sequence.
        /// </summary>
        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _inEditModeResponse.AsEnumerable();
        }

        public void OnClosing() { }

        public void OnClosed() { }

        #endregion
    }
}
