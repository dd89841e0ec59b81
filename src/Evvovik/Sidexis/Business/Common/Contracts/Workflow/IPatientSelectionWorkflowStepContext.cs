using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the patient selection view
    /// </summary>
    public interface IPatientSelectionWorkflowStepContext
    {
        /// <summary>
        /// Show the patient selection screen.
        /// </summary>
        void ShowPatientSelection();

        /// <summary>
        /// Selected PatientModel available for further Workflow Steps.
        /// </summary>
        IPatientModel SelectedPatient { get; }

        /// <summary>
        /// SelectedUserModel available for further Workflow Steps.
        /// </summary>
        IUserModel AttendingDoctorModel { get; set; }

        /// <summary>
        /// Search-Text, used to search and filter in Patienttable.
        /// </summary>
        string SearchText { get; set; }
    }
}
