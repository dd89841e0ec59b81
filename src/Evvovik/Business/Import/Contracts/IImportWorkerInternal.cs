using System;
using System.Collections.Generic;
using System.Threading;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// The import worker as the import screens use it: gathering the items of files, and storing the items that the
    /// user confirmed.
    /// </summary>
    public interface IImportWorkerInternal
    {
        List<IMediaImportItem> GatherAllImportItems(IList<IStreamProvider> streamProviders, bool combinePackages, CancellationToken cancellationToken);

        void QueueForStorage(IList<IMediaImportItem> mediaImportItems, bool deleteFilesAfterImport, bool importDuplicates, Action<IImportResult> finishedCallback);

        void QueueForStorage(IList<IMediaImportItem> mediaImportItems, Guid patientId, bool deleteFilesAfterImport, bool importDuplicates, Action<IImportResult> finishedCallback);
    }
}
