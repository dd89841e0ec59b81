/*
 * Ties the actual-size action to the base preview command, which forwards it to the interaction
 * context only when that context accepts it.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    /// <summary>
    /// Command that shows the preview at actual size.
    /// </summary>
    public class ShowActualSizeWidget : PrintPreviewWidgetBase
    {
        public ShowActualSizeWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_ShowActualSize, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction
        {
            // The base reads this on every enable check and execution.
            get { return PrintPreviewAction.ActualSize; }
        }
    }
}
