/*
 * Declares a print preview event type whose payload is a PreviewPrintWorkflowResult.
 */
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    public class PrintEvents
    {
        #region PrintPreviewEvent

        public class PrintPreviewEvent : FenterixEvent<PreviewPrintWorkflowResult>
        {
        }

        #endregion
    }
}
