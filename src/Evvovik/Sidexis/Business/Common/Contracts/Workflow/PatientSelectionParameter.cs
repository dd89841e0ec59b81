namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// The payload of <see cref="PatientSelectionWorkflowStep"/>. It carries no options; callers pass
    /// null, and the patient search opens as it was left.
    /// </summary>
    public sealed class PatientSelectionParameter
    {
        private PatientSelectionParameter()
        {
        }
    }
}
