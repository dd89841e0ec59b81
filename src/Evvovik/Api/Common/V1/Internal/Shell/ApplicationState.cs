/*
 * Exposes the patient manager's current patient as an API summary, or null when no patient is
 * current.
 */
using VelnoLin.Business.PatientManagement.Contracts;

using Evvovik.Api.Common.V1.DomainModel;
using Evvovik.Api.Common.V1.Internal.DomainModel;
using Evvovik.Api.Common.V1.Shell;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class ApplicationState : IApplicationState
    {
        private readonly IPatientManager _patientManager;

        public ApplicationState(IPatientManager patientManager)
        {
            _patientManager = patientManager;
        }

        /// <summary>
        /// A new summary is built on every call, so two calls return distinct objects over the
        /// current patient model.
        /// </summary>
        public IPatientSummary TryGetCurrentPatient()
        {
            var patient = _patientManager.CurrentPatientModel;
            return patient == null ? null : new PatientSummary(patient);
        }
    }
}
