/*
 * Workflow phases numbered from 1, so a default value of 0 matches no named phase.
 */
namespace VelnoLin.Business.Model.Contracts.Workflow
{
    public enum MainWorkflowPhases
    {
        HOME_PHASE = 1,
        PATIENTS_PHASE = 2,
        EXAMINATION_PHASE = 3,
        OUTPUT_PHASE = 4,
        EXPOSURE_PHASE = 5,
        PLAN_AND_TREAT_PHASE = 6
    }
}
