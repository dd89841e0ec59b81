using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Step that makes the payload's patient the registered (open) one, or, with
    /// <see cref="RegisterPatientPayload.NoPatient"/>, closes the registered patient. The calls
    /// without payload close it too. The registration manager decides whether the change is
    /// allowed.
    /// </summary>
    public class PatientRegistrationWorkflowStep : IWorkflowStep<RegisterPatientPayload>
    {
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IPatientManager _patientManager;

        public PatientRegistrationWorkflowStep(IPatientRegistrationManager patientRegistrationManager, IPatientManager patientManager)
        {
            _patientRegistrationManager = patientRegistrationManager;
            _patientManager = patientManager;
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return CanPerform(RegisterPatientPayload.NoPatient);
        }

        /// <summary>
        /// False for a patient that does not exist or is deleted.
        /// </summary>
        public bool CanPerform(RegisterPatientPayload input)
        {
            IPatientModel patient;
            return TryGetPatient(input, out patient) && _patientRegistrationManager.CanRegisterPatient(patient);
        }

        public void Perform()
        {
            Perform(RegisterPatientPayload.NoPatient);
        }

        public void Perform(RegisterPatientPayload input)
        {
            IPatientModel patient;
            if (!TryGetPatient(input, out patient))
            {
                throw new CannotPerformWorkflowStepException("The patient " + input.PatientGuid + " to register does not exist.");
            }
            _patientRegistrationManager.RegisterPatient(patient);
        }

        public void OnTerminated()
        {
        }

        /// <summary>
        /// Null for no patient; the registered patient's own model when the payload names it, so
        /// registering it again changes nothing.
        /// </summary>
        private bool TryGetPatient(RegisterPatientPayload input, out IPatientModel patient)
        {
            patient = null;
            if (input == null || !input.PatientGuid.HasValue)
            {
                return true;
            }
            var registered = _patientRegistrationManager.RegisteredPatient;
            patient = registered != null && registered.Guid == input.PatientGuid.Value
                ? registered
                : _patientManager.TryGetPatient(input.PatientGuid.Value, false);
            return patient != null;
        }
    }
}
