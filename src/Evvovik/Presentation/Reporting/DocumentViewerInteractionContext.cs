/*
 * Maps each PrintPreviewAction to a zoom or fit operation on one DocumentViewer, and to a check of
 * whether that operation is allowed right now. Two static tables keyed by the same five actions
 * hold the operations and the checks. CanInteract and Interact only look up the action and call
 * the entry with the viewer given to the constructor.
 */
using Evvovik.Business.Reporting.Contracts;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Evvovik.Presentation.Reporting
{
    internal class DocumentViewerInteractionContext : IInteractionContext<PrintPreviewAction>
    {
        /// <summary>
        /// The table is shared by all instances, and each entry takes the viewer as its argument.
        /// ActualSize sets Zoom to 100, the viewer's percentage scale.
        /// </summary>
        private static readonly IDictionary<PrintPreviewAction, System.Action<DocumentViewer>> InteractionLookUp = new Dictionary<PrintPreviewAction, System.Action<DocumentViewer>>
        {
            {
                PrintPreviewAction.FitPage, viewer =>
                {
                    // FitToMaxPagesAcross(1) is basically PDF-viewer-fit-page.
                    viewer.FitToMaxPagesAcross(1);
                }
            },
            {
                PrintPreviewAction.FitWidth, viewer => viewer.FitToWidth()
            },
            {
                PrintPreviewAction.ActualSize, viewer => viewer.Zoom = 100d
            },
            {
                PrintPreviewAction.ZoomIn, viewer => viewer.IncreaseZoom()
            },
            {
                PrintPreviewAction.ZoomOut, viewer => viewer.DecreaseZoom()
            }
        };

        /// <summary>
        /// FitPage, FitWidth and ActualSize are always allowed. ZoomIn and ZoomOut follow the
        /// viewer's CanIncreaseZoom and CanDecreaseZoom, which turn false at the viewer's zoom
        /// limits.
        /// </summary>
        private static readonly IDictionary<PrintPreviewAction, System.Func<DocumentViewer, bool>> CanInteractionLookUp = new Dictionary<PrintPreviewAction, System.Func<DocumentViewer, bool>>
        {
            {
                PrintPreviewAction.FitPage, viewer => true
            },
            {
                PrintPreviewAction.FitWidth, viewer => true
            },
            {
                PrintPreviewAction.ActualSize, viewer => true
            },
            {
                PrintPreviewAction.ZoomIn, viewer => viewer.CanIncreaseZoom
            },
            {
                PrintPreviewAction.ZoomOut, viewer => viewer.CanDecreaseZoom
            }
        };

        private DocumentViewer _documentViewer;
        
        public DocumentViewerInteractionContext(DocumentViewer documentViewer)
        {
            _documentViewer = documentViewer;
        }

        /// <inheritdoc />
        public bool CanInteract(PrintPreviewAction printPreviewAction)
        {
            // An action that is not in the table throws KeyNotFoundException from the dictionary
            // indexer.
            return CanInteractionLookUp[printPreviewAction](_documentViewer);
        }

        /// <inheritdoc />
        public void Interact(PrintPreviewAction printPreviewAction)
        {
            // The lookup runs the same way as in CanInteract, so an action missing here throws
            // KeyNotFoundException as well.
            InteractionLookUp[printPreviewAction](_documentViewer);
        }
    }
}
