using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.Business.Import
{
    /// <summary>
    /// An import item without a screen: the gathered media info with its patient and duplication state.
    /// </summary>
    public class MediaImportItemSlim : IMediaImportItem
    {
        public MediaImportItemSlim(MediaInfo mediaInfo)
        {
            MediaInfo = mediaInfo;
        }

        public MediaInfo MediaInfo { get; }

        public IPatientModel AssignedPatient { get; set; }

        public MediaDuplicationType MediaDuplicationType { get; set; }

        public bool IsSelfContained { get; set; }
    }
}
