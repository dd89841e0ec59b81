using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;
using System;

namespace Evvovik.ImportModule.PatientAssignment
{
    /// <summary>
    /// Holds a <see cref="PatientImportInfo" />-Object, that was determined during import
    /// and display status information for the UI. It holds all information to display
    /// the status view on the import start screen.
    /// </summary>
    public class ImportItemStatusDisplayClass
    {
        private bool _canTriggerUserCreation;
        private IList<string> _filePathes;
        private PatientImportInfo _patientImportInfo;

        /// <summary>
        /// filePathes may be null; FilePathesCount then yields 0 and FilePathesAsSingleString
        /// yields null.
        /// </summary>
        public ImportItemStatusDisplayClass(PatientImportInfo patientImportInfo, IList<string> filePathes, bool canTriggerUserCreation)
        {
            _patientImportInfo = patientImportInfo;
            _canTriggerUserCreation = canTriggerUserCreation;
            _filePathes = filePathes;
        }
        /// <summary>
        /// wether to display the button to trigger patient 
        /// creation or not.
        /// </summary>
        public bool CanTriggerUserCreation
        {
            get { return _canTriggerUserCreation; }
        }

        /// <summary>
        /// All file pathes(multiple ones if deefault-names have been assigned) 
        /// used for import of the ' Evvovik.ImportModule.PatientAssignment.PatientSelectionViewModel.PatientImportInfo'
        /// </summary>
        public IList<string> FilePathes
        {
            get { return _filePathes; }
        }

        /// <summary>
        /// Joins the paths with line breaks, e.g. "a.jpg" and "b.jpg" give "a.jpg\r\nb.jpg".
        /// Aggregate without a seed throws on an empty, non-null list, so callers must pass at
        /// least one path or null.
        /// </summary>
        public string FilePathesAsSingleString
        {
            get { return _filePathes?.Aggregate((current, next) => current + Environment.NewLine + next); }
        }
        /// <summary>
        /// count showing the number of files covered by the linked PatientImportInfo object.
        /// </summary>
        public int FilePathesCount
        {
            get { return _filePathes?.Count ?? 0; }
        }

        /// <summary>
        /// class holding all collected information about the patient.
        /// </summary>
        public PatientImportInfo PatientImportInfo
        {
            get { return _patientImportInfo; }
        }
    }
}
