/*
 * Drives patient registration through the workflow manager and layout manager. Each registration
 * entry point first asks whether the registration step may run with a payload carrying the
 * patient's Guid, and only then performs it. After that it advances to media selection for the
 * timeline, or to device selection for the exposure phase, if that step is allowed. The Guid and
 * int overloads look up the patient and register the display view before delegating to the
 * IPatientModel overload.
 */
using Evvovik.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Presentation.PatientManagement.Contracts;

namespace Evvovik.Business.PatientManagement
{
    public class PatientManagement : IPatientManagement
    {
        private readonly IPatientManager _patientManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IWorkflowManager _workflowManager;

        public PatientManagement(IPatientManager patientManager, ILayoutManager layoutManager, IWorkflowManager workflowManager)
        {
            _patientManager = patientManager;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
        }

        public void RegisterPatientAndShowTimeline(System.Guid patientGuid, IPatientDisplayModel patientDisplayModel)
        {
            // The looked-up model is passed straight to the IPatientModel overload, which reads
            // its Guid for the workflow payload.
            var patientModel = _patientManager.TryGetPatient(patientGuid, false);
            RegisterPatientDisplayView(patientDisplayModel);
            RegisterPatientAndShowTimeline(patientModel);
        }

        public void RegisterPatientAndShowTimeline(int patientId, IPatientDisplayModel patientDisplayModel)
        {
            var patientModel = _patientManager.TryGetPatient(patientId, false);
            RegisterPatientDisplayView(patientDisplayModel);
            RegisterPatientAndShowTimeline(patientModel);
        }

        public void RegisterPatientDisplayView(IPatientDisplayModel displayModel)
        {

            // The view is created only when the workflow allows a registration step with the
            // NoPatient payload; otherwise nothing is registered and no error is raised.
            if (_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
                            RegisterPatientPayload.NoPatient))
            {
                // The view is created under the PatientManagement context with the supplied
                // display model, then handed to TryRegisterView.
                var layoutableView = _layoutManager.CreateLayoutableView<IPatientDisplayView, IPatientDisplayViewModel, IPatientDisplayModel>(ContextCategory.PatientManagement, displayModel, null);
                _layoutManager.TryRegisterView(layoutableView);
            }
        }

        public void RegisterPatientAndShowTimeline(IPatientModel patient)
        {
            RegisterPatientPayload registerPatientPayload = new RegisterPatientPayload(patient.Guid);

            // If registration is refused, nothing is performed and no follow-up step is attempted.
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(registerPatientPayload))
            {
                return;
            }

            _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
                registerPatientPayload);

            // The media selection step is checked only after registration has been performed; if
            // it is refused, the patient stays registered but the timeline step does not run.
            if (_workflowManager.CanPerformWorkflowStep<MediaSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<MediaSelectionWorkflowStep>();
            }
        }

        public void RegisterAndShowExposurePhase(IPatientModel patient)
        {
            // This mirrors the timeline path, but builds separate payload instances for the check
            // and the perform call, each carrying the same Guid.
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
                new RegisterPatientPayload(patient.Guid)))
            {
                return;
            }

            _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
                new RegisterPatientPayload(patient.Guid));

            // Device selection follows registration only when allowed; otherwise registration
            // remains in effect on its own.
            if (_workflowManager.CanPerformWorkflowStep<DeviceSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
            }
        }
    }
}
