/*
 * Exposes the set of available media file importers.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    public interface IImporterLocator
    {
        IEnumerable<IMediaFileImporter> Importers { get; }
    }
}
