/*
 * Exposes the patient selection screen to the workflow step context by forwarding the selected
 * patient, attending doctor, search text and ShowPatientSelection to a PatientManagementModel.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.PatientManagement
{
    public class PatientScreenFacade : IPatientSelectionWorkflowStepContext
    {
        /// <summary>
        /// Set only by Start; every member reads it, so Start must run before any other call.
        /// </summary>
        private PatientManagementModel _patientManagementModel;

        public void Start(PatientManagementModel patientManagementModel)
        {
            _patientManagementModel = patientManagementModel;
        }

        public IPatientModel SelectedPatient
        {
            get { return _patientManagementModel.SelectedPatient; }
        }

        public IUserModel AttendingDoctorModel
        {
            get
            {
                return _patientManagementModel.AttendingDoctorModel;
            }

            set { _patientManagementModel.AttendingDoctorModel = value; }
        }

        public string SearchText
        {
            get
            {
                return _patientManagementModel.SearchText;
            }

            set
            {
                _patientManagementModel.SearchText = value;
            }
        }

        public void ShowPatientSelection()
        {
            _patientManagementModel.ShowPatientSelection();
        }
    }
}
