/*
 * Contract for a worker that exports the items in a RasterImageExportPayload.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IRasterImageExportWorker
    {
        void ExportItems(RasterImageExportPayload exportPayload);
    }
}
