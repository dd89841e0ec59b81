/*
 * Pairs one imported file name with the patient data read from that file and the database match
 * state found for it. All three values are fixed at construction and exposed read-only, and
 * PatientSelectionViewModel filters and groups lists of these items by state and by patient.
 */
using Evvovik.ImportModule.Resources;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.ImportModule.Comparer;

namespace Evvovik.ImportModule.PatientAssignment
{
    /// <summary>
    /// Represents a single import item that is managed within 
    /// the PatientSelectionScreenStatusView.
    /// </summary>
    public class ImportItemStatus
    {
        private PatientImportInfo _patientImportInfo;
        private string _fileName;
        private PatientState _patientState;

        /// <summary>
        /// No argument is checked, so a null patient info or file name is kept as given.
        /// </summary>
        public ImportItemStatus(PatientImportInfo patientImportInfo, string fileName, PatientState patientState)
        {
            _patientImportInfo = patientImportInfo;
            _fileName = fileName;
            _patientState = patientState;
        }

        public PatientImportInfo PatientImportInfo
        {
            get
            {
                return _patientImportInfo;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        public PatientState PatientState
        {
            get { return _patientState; }
        }
    }
}
