/*
 * Email export contract: CanExport reports availability, and ExportItems exports a given payload.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IEMailExportWorker
    {
        void ExportItems(EMailExportPayload exportPayload);

        bool CanExport();
    }
}
