/*
 * Holds the currently registered patient for display and keeps it current from two events, both
 * delivered on the UI thread. A registration change replaces the patient outright. A saved event
 * replaces it only when the saved model has the same Guid as the current one. Change notification
 * fires only when the stored reference actually changes.
 */
using Evvovik.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.PatientManagement
{
    public class PatientDisplayModel : NotifyPropertyChangedBase, IPatientDisplayModel
    {
        private IPatientModel _currentPatient;

        public PatientDisplayModel(IFenterixEventAggregator eventAggregator)
        {
            // Requesting UI-thread delivery for both subscriptions means CurrentPatient and its
            // change notification are always updated on the UI thread.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(e => { CurrentPatient = e.NewValue; },
                FenterixThreadOption.UIThread);
            eventAggregator.GetEvent<PatientSavedEvent>().Subscribe(UpdateCurrentPatient, FenterixThreadOption.UIThread);
        }

        public IPatientModel CurrentPatient
        {
            get { return _currentPatient; }
            private set
            {
                // Comparison on an interface type is by reference, so re-raising the same object
                // is silent, while a new instance with the same Guid triggers a notification.
                if (value != _currentPatient)
                {
                    _currentPatient = value;
                    RaisePropertyChanged(() => CurrentPatient);
                }
            }
        }

        private void UpdateCurrentPatient(IPatientModel changedPatientModel)
        {
            // Saved events are ignored before any patient is registered and when they concern a
            // different patient, so saving someone else never switches the displayed patient.
            if (CurrentPatient != null && CurrentPatient.Guid == changedPatientModel.Guid)
            {
                CurrentPatient = changedPatientModel;
            }
        }
    }
}
