using System.Linq;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// The file export step requires a payload. The payload-less Perform throws.
    /// </summary>
    public class RasterImageExportWorkfowStep : IWorkflowStep<RasterImageExportPayload>
    {
        private readonly IRasterImageExportWorker _rasterImageExportWorker;

        public RasterImageExportWorkfowStep(IRasterImageExportWorker rasterImageExportWorker)
        {
            _rasterImageExportWorker = rasterImageExportWorker;
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return true;
        }

        public void Perform()
        {
            throw new FenterixNotSupportedException("It's not supported to call RasterImageExportWorkfowStep without payload.");
        }

        public void OnTerminated()
        {
        }

        /// <summary>
        /// Needs at least one item and a file format. The folder is not checked: the worker writes
        /// into the temp folder when it does not exist.
        /// </summary>
        public bool CanPerform(RasterImageExportPayload rasterImageExportPayload)
        {
            return rasterImageExportPayload.CodecFileFormat != null && rasterImageExportPayload.ExportItems.Any();
        }

        public void Perform(RasterImageExportPayload rasterImageExportPayload)
        {
            _rasterImageExportWorker.ExportItems(rasterImageExportPayload);
        }
    }
}
