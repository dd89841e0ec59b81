/*
 * Reports the patient currently open in the patient manager as an API summary, or null when none
 * is open. Each call wraps the manager's model in a new PatientSummary.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Internal.DomainModel;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class ApplicationState : IApplicationState
    {
        private readonly IPatientManager _patientManager;

        public ApplicationState(IPatientManager patientManager)
        {
            _patientManager = patientManager;
        }

        public IPatientSummary TryGetCurrentPatient()
        {
            var currentPatientModel = _patientManager.CurrentPatientModel;

            return currentPatientModel == null ? null : new PatientSummary(currentPatientModel);
        }
    }
}
