using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// The importer that reads an STL file as a CAD/CAM case, resolvable under its own role beside the general
    /// file importers.
    /// </summary>
    public interface IStlToCadCamCaseImporter : IMediaFileImporter
    {
    }
}
