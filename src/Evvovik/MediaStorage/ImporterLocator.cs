using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.MediaStorage
{
    /// <summary>
    /// The file importers registered in the container, in their order of registration.
    /// </summary>
    public class ImporterLocator : IImporterLocator
    {
        public ImporterLocator(IEnumerable<IMediaFileImporter> importers)
        {
            Importers = importers.ToList();
        }

        public IEnumerable<IMediaFileImporter> Importers { get; }
    }
}
