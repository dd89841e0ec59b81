/*
 * Declares the import contract. One call queues files for a patient and reports an IImportResult
 * through finishedCallback. The other stores a single MediaInfo and returns a
 * StoreMTokenMediaResult of Success, Duplicate or Error.
 */
using System;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    public interface IImportWorker
    {
        void QueueForGatherAndStorage(IEnumerable<string> files, IPatientModel patientModel,
            bool deleteFilesAfterImport, bool wrapAndGoHack, Action<IImportResult> finishedCallback);

        StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel);
    }
}
