/*
 * Workflow step that passes an e-mail export payload to the export worker. It can run only when
 * the worker can export and the payload has at least one item. The parameterless Perform is
 * rejected, and the step can always be terminated.
 */
using System.Linq;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class EMailExportWorkflowStep : IWorkflowStep<EMailExportPayload>
    {
        private readonly IEMailExportWorker _emailExportWorker;

        public EMailExportWorkflowStep(IEMailExportWorker emailExportWorker)
        {
            _emailExportWorker = emailExportWorker;
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return _emailExportWorker.CanExport();
        }

        public void Perform()
        {
            throw new FenterixNotSupportedException("It's not supported to call EMailExportWorkflowStep without payload.");
        }

        public void OnTerminated()
        {
        }

        public bool CanPerform(EMailExportPayload emailExportPayload)
        {
            // The payload must not be null, and an empty ExportItems makes the step unavailable
            // even when the worker is ready.
            return _emailExportWorker.CanExport() && emailExportPayload.ExportItems.Any();
        }

        public void Perform(EMailExportPayload emailExportPayload)
        {
            _emailExportWorker.ExportItems(emailExportPayload);
        }
    }
}
