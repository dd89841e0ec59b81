using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.MediaStorage
{
    /// <summary>
    /// The importers and exporters of the two locators in one service.
    /// </summary>
    public class ImporterExporterLocator : IImporterExporterLocator
    {
        private readonly IImporterLocator _importerLocator;
        private readonly IExporterLocator _exporterLocator;

        public ImporterExporterLocator(IImporterLocator importerLocator, IExporterLocator exporterLocator)
        {
            _importerLocator = importerLocator;
            _exporterLocator = exporterLocator;
        }

        public IEnumerable<IMediaFileImporter> Importers => _importerLocator.Importers;

        public IMediaFileExporter GetExporter(string fileExtension) => _exporterLocator.GetExporter(fileExtension);
    }
}
