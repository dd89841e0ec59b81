using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// One medium found for import: what the importer gathered, the patient it is assigned to and the result of the
    /// duplicate check.
    /// </summary>
    public interface IMediaImportItem
    {
        MediaInfo MediaInfo { get; }

        /// <summary>
        /// Null while no patient is assigned; the import then uses the patient of the media info.
        /// </summary>
        IPatientModel AssignedPatient { get; set; }

        MediaDuplicationType MediaDuplicationType { get; set; }

        /// <summary>
        /// True when the item is the whole file (one medium of it), so the file may be deleted after the import.
        /// </summary>
        bool IsSelfContained { get; }
    }
}
