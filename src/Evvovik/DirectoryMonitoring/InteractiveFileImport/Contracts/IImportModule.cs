/*
 * Contract for a module that supplies one file filter and turns a named file stream into import
 * items, with cancellation.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface IImportModule
    {
        string GetFileImportFilter();

        IList<IMediaImportItem> GatherImportItems(CancellationToken token, string filename, Stream stream);
    }
}
