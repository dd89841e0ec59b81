namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// The registered file importers and the exporter of a file extension, in one service.
    /// </summary>
    public interface IImporterExporterLocator : IImporterLocator, IExporterLocator
    {
    }
}
