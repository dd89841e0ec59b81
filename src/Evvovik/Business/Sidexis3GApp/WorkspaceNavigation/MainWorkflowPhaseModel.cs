/*
 * Converts each active-workflow change from the workflow manager into one of the main phases. It
 * stores the phase in ActiveMainWorkflowPhase and raises ActiveMainWorkflowPhaseRefreshed. The
 * subscription is made in the constructor, so changes are tracked from construction on.
 * ActiveMainWorkflowPhase stays null until the first step that maps to a phase. A step that
 * matches no branch leaves the phase unchanged and raises no event.
 */
using System;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.Sidexis3GApp.WorkspaceNavigation
{
    public class MainWorkflowPhaseModel : IMainWorkflowPhaseModel, IMainWorkflowPhaseControl
    {
        public MainWorkflowPhaseModel(IWorkflowManager workflowManager)
        {
            workflowManager.ActiveWorkflowChanged += WorkflowManagerOnActiveWorkflowChanged;
        }

        public event Action<MainWorkflowPhases> ActiveMainWorkflowPhaseRefreshed;

        public MainWorkflowPhases? ActiveMainWorkflowPhase { get; private set; }

        private void WorkflowManagerOnActiveWorkflowChanged(ActiveWorkflowChangedEvent activeWorkflowChangedEvent)
        {
            // The first matching type test wins. IPlanAndTreatWorkflowStep is tested as an
            // interface, so any step that implements it maps to plan-and-treat unless an earlier
            // branch matched.
            if (activeWorkflowChangedEvent.ActiveWorkflowStep is HomeWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.HOME_PHASE);
            }
            else if (activeWorkflowChangedEvent.ActiveWorkflowStep is PatientSelectionWorkflowStep ||
                     activeWorkflowChangedEvent.ActiveWorkflowStep is MediaSelectionWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.PATIENTS_PHASE);
            }
            else if (activeWorkflowChangedEvent.ActiveWorkflowStep is DeviceSelectionWorkflowStep ||
                     activeWorkflowChangedEvent.ActiveWorkflowStep is IndicationWorkflowStep ||
                     activeWorkflowChangedEvent.ActiveWorkflowStep is FmxContinueOrRetakeDeviceSelectionWorkflowStep ||
                     activeWorkflowChangedEvent.ActiveWorkflowStep is FmxContinueOrRetakeAcquisitionWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.EXPOSURE_PHASE);
            }
            else if (activeWorkflowChangedEvent.ActiveWorkflowStep is ExaminationWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.EXAMINATION_PHASE);
            }
            else if (activeWorkflowChangedEvent.ActiveWorkflowStep is IPlanAndTreatWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.PLAN_AND_TREAT_PHASE);
            }
            else if (activeWorkflowChangedEvent.ActiveWorkflowStep is OutputOverviewWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.OUTPUT_PHASE);
            }
        }

        private void ActivateMainWorkflowPhase(MainWorkflowPhases phase)
        {
            ActiveMainWorkflowPhase = phase;
            // Raised on every mapped step, even when the phase is unchanged, so listeners get a
            // refresh each time.
            ActiveMainWorkflowPhaseRefreshed?.Invoke(phase);
        }
    }
}
