/*
 * Contract for a pluggable importer of one media type. It offers file dialog filters, checks a
 * file and its stream before import, and gathers items with progress and cancellation.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface IFileImportPlugin
    {
        IFenterixContainer Container { set; }

        string ImportMediaTypeName { get; }

        string[] GetFileImportFilters();

        bool CanImport(string filename, Stream s);

        List<IMediaImportItem> GatherMedia(string filePath, Stream s, IProgressSequence progressPublisher, CancellationToken token);
    }
}
