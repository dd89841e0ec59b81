using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts {
    /// <summary>
    /// Exports a whole SIG Tree to an own generic exchange format.
    /// </summary>
    public interface IGenericExporter {
        /// <summary>
        /// Export the whole SIG tree to an own generic exchange format.
        /// </summary>
        GenericImExportDto CollectGenericImExportData(IMediaBaseModelRoot[] rootMediaBaseModels);
    }
}
