/*
 * Returns the media file exporter for a given file extension.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    public interface IExporterLocator
    {
        IMediaFileExporter GetExporter(string fileExtension);
    }
}
