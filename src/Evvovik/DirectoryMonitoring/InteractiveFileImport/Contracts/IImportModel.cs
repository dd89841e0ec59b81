using System.Collections.Generic;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    /// <summary>
    /// The interactive import: the gathered items are confirmed (stored) or the selection is cancelled.
    /// </summary>
    public interface IImportModel : IFileImportList
    {
        bool CanImport { get; }

        bool IsImportRunning { get; }

        bool ImportDuplicatesDefault { get; }

        bool DeleteFilesDefault { get; }

        ImportLimitConfiguration Configuration { get; }

        void CancelItemSelection();

        void ConfirmImport(IList<IMediaImportItem> itemsToImport, bool deleteFilesAfterImport, bool importDuplikates);
    }
}
