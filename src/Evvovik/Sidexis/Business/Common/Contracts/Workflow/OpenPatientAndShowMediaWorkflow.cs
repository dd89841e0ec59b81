/*
 * Opens the patient that owns a set of media and then displays those media, as two steps run
 * through the workflow manager. `CanExecute` requires a non-empty set in which all media carry the
 * same non-null patient GUID. Both the registration step and the display precheck must allow it.
 * `Execute` runs on the UI dispatcher and checks again before performing registration and then
 * display. Registration comes first because the display step compares the media with the current
 * patient.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class OpenPatientAndShowMediaWorkflow
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;


        public OpenPatientAndShowMediaWorkflow(IWorkflowManager workflowManager, IUIDispatcherContext uiDispatcherContext)
        {
            _uiDispatcherContext = uiDispatcherContext;
            _workflowManager = workflowManager;
        }

        public bool CanExecute(DisplayPayload displayPayload)
        {
            if (!displayPayload.MediaToDisplay.Any())
            {
                return false;
            }
            // Only the first media's patient is read here; the check below then compares all the
            // others against it.
            if (!displayPayload.MediaToDisplay.First().Info.PatientGuid.HasValue)
            {
                return false;
            }
            var patientGuid = displayPayload.MediaToDisplay.First().Info.PatientGuid.Value;
            // A media with no patient compares as unequal to `patientGuid`. Media with patients
            // [p1, null] or [p1, p2] therefore return false.
            if (displayPayload.MediaToDisplay.Any(m => m.Info.PatientGuid != patientGuid))
            {
                return false;
            }

            var patientRegistrationCouldPerform = _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(patientGuid));
            // Registration has not happened yet, so the static check is used, which needs no
            // current patient.
            var displayCouldPerform = DisplayMediaWorkflowStep.CouldPerform(displayPayload);
            return patientRegistrationCouldPerform && displayCouldPerform;
        }


        public void Execute(DisplayPayload displayPayload)
        {
            _uiDispatcherContext.Invoke(() =>
            {
                // Checked again on the UI thread, because the state may have changed since the
                // caller's own check.
                if (!CanExecute(displayPayload)) { return; }
                var patientGuid = displayPayload.MediaToDisplay.First().Info.PatientGuid.Value;
                _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(patientGuid));
                // The display step does its work on a background thread, so `Execute` can return
                // before the media appear.
                _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayPayload>(displayPayload);
            });
        }
    }
}
