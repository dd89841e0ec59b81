/*
 * Backs the patient management screen by joining a patient list view model and a patient editor
 * view model around one patient management model. The constructor assigns both child view models
 * before the model, so that the Model setter can pass the same model to each and copy its
 * media-selection and acquisition commands. A media-moved notification refreshes the list data
 * through the UI dispatcher. A patient registration change to no patient clears the list
 * selection. Scroll up/down events from the event receiver move the ListView selection by one row
 * while RegisterEventHandlers is in effect.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Presentation.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Exposes the model of patient management scenario to the UI.
    /// </summary>
    /// <remarks>Ready to extend with more informations</remarks>
    public class PatientManagementViewModel : ViewModelBase, IPatientManagementViewModel
    {
        private IPatientManagementModel _model;

        private ICommand _openMediaSelectionPhaseCommand;

        private IPatientListSelectionViewModel _patientListViewModel;

        private IPatientEditorViewModel _patientEditViewModel;

        private ICommand _openAcquisitionPhaseCommand;

        private ListView _patientListView;

        /// <summary>
        /// Source of the scroll up/down events, hooked and unhooked by RegisterEventHandlers and
        /// UnregisterEventHandlers.
        /// </summary>
        private readonly IPatientManagementEventReceiver _patientManagementEventReceiver;

        private readonly IUIDispatcherContext _dispatcherContext;
        
        private readonly INotificationClient _notificationClient;

        public PatientManagementViewModel(IPatientManagementModel model, IPatientEditorViewModel editModel,
                                          IPatientListSelectionViewModel displayModel, 
                                          IPatientManagementEventReceiver patientManagementEventReceiver, IFenterixEventAggregator eventAggregator,
                                          IUIDispatcherContext dispatcherContext, INotificationClient notificationClient )
        {
            _patientManagementEventReceiver = patientManagementEventReceiver;
            _dispatcherContext = dispatcherContext;
            _notificationClient = notificationClient;
            this.PatientListViewModel = displayModel; 
            this.PatientEditViewModel = editModel;
            this.Model = model;
            
            // The refresh goes through the dispatcher context's Invoke instead of running directly
            // in the notification callback.
            _notificationClient.RegisterFor<MediaMovedNotification>(
                n => _dispatcherContext.Invoke(RefreshPatientList));

            // The UIThread option delivers OnPatientChanged on the UI thread, which it needs
            // because it touches the ListView.
            eventAggregator.GetEvent<VelnoLin.Business.PatientManagement.Contracts.PatientRegistrationChangedEvent>()
                .Subscribe(OnPatientChanged, VelnoLin.Tools.Extensions.Events.Contracts.FenterixThreadOption.UIThread, false);
            
        }

        private void OnPatientChanged(
            VelnoLin.Tools.EventArguments.FenterixValueChangedEventArgs<VelnoLin.Business.PatientManagement.Contracts.IPatientModel> obj)
        {
            // Only a change to no patient clears the selection, and only when a view has been
            // attached. Switching to another patient leaves the selection alone.
            if (obj.NewValue == null && PatientListView != null)
            {
                PatientListView.SelectedItem = null;
            }
        }

        public IPatientListSelectionViewModel PatientListViewModel
        {
            get { return _patientListViewModel; }
            private set { CompareSetRaiseProperty(ref _patientListViewModel, value, () => PatientListViewModel); }
        }

        public ICommand OpenMediaSelectionPhaseCommand
        {
            get { return _openMediaSelectionPhaseCommand; }
            set { CompareSetRaiseProperty(ref _openMediaSelectionPhaseCommand, value, () => OpenMediaSelectionPhaseCommand); }
        }

        public ICommand OpenAcquisitionPhaseCommand
        {
            get { return _openAcquisitionPhaseCommand; }
            set { CompareSetRaiseProperty(ref _openAcquisitionPhaseCommand, value, () => OpenAcquisitionPhaseCommand); }
        }

        public IPatientEditorViewModel PatientEditViewModel
        {
            get { return _patientEditViewModel; }
            private set { CompareSetRaiseProperty(ref _patientEditViewModel, value, () => PatientEditViewModel); }
        }

        /// <summary>
        /// The explicit interface property routes to the private setter, so outside callers can
        /// replace the model only through the interface.
        /// </summary>
        IPatientManagementModel IViewModel<IPatientManagementModel>.Model
        {
            get { return Model; }
            set { Model = value; }
        }
        public IPatientManagementModel Model
        {
            get
            {
                return _model;
            }
            private set
            {
                // On interface-typed operands == compares references, so re-assigning the same
                // model skips the propagation below.
                if (_model == value)
                {
                    return;
                }
                _model = value;

                if (PatientEditViewModel != null)
                {
                    PatientEditViewModel.Model = value;
                }

                if (PatientListViewModel != null)
                {
                    PatientListViewModel.Model = value;
                }

                // The commands are copied through their setters, so bindings see them change; they
                // must be re-read for every new model.
                OpenMediaSelectionPhaseCommand = Model.OpenMediaSelectionPhaseCommand;
                OpenAcquisitionPhaseCommand = Model.OpenAcquisitionPhaseCommand;


                //update all
                RaisePropertyChanged(() => Model);

            }
        }
        
        /// <summary>
        /// Set from outside and raises no change notification. The scroll handlers read the field
        /// directly and need it set before any scroll event arrives.
        /// </summary>
        public ListView PatientListView
        {
            get
            {
                return this._patientListView;
            }
            set
            {
                _patientListView = value;
            }
        }

        /// <summary>
        /// Must be paired with UnregisterEventHandlers. Calling this twice subscribes each handler
        /// twice, so one event would move the selection by two rows.
        /// </summary>
        public void RegisterEventHandlers()
        {
            _patientManagementEventReceiver.PatientListScrollUpEvent += OnPatientListScrollUpEvent;
            _patientManagementEventReceiver.PatientListScrollDownEvent += OnPatientListScrollDownEvent;
        }

        public void UnregisterEventHandlers()
        {
            _patientManagementEventReceiver.PatientListScrollUpEvent -= OnPatientListScrollUpEvent;
            _patientManagementEventReceiver.PatientListScrollDownEvent -= OnPatientListScrollDownEvent;
        }

        private void OnPatientListScrollUpEvent()
        {
            // With no selection the index is -1, which gives -2 and is clamped to 0. At row 0 the
            // selection stays on row 0.
            int selIndex = _patientListView.SelectedIndex - 1;

            if (selIndex < 0)
            {
                selIndex = 0;
            }

            _patientListView.SelectedIndex = selIndex;
        }

        private void OnPatientListScrollDownEvent()
        {
            int selIndex = _patientListView.SelectedIndex + 1;

            // With 5 items at index 4, 5 is clamped back to 4. With an empty list the result is
            // -1, which leaves nothing selected.
            if (selIndex >= _patientListView.Items.Count)
            {
                selIndex = _patientListView.Items.Count - 1;
            }

            _patientListView.SelectedIndex = selIndex;
        }

        private void RefreshPatientList()
        {
            // Reloads the data of the list model owned by the list view model rather than
            // rebuilding any view.
            PatientListViewModel.PatientListModel.UpdateData();
        }
    }
}
