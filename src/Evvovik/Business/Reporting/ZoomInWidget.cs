/*
 * Print-preview command that asks the interaction context to zoom in, enabled only while that
 * context allows the ZoomIn action.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class ZoomInWidget : PrintPreviewWidgetBase
    {
        public ZoomInWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_ZoomIn, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction
        {
            get { return PrintPreviewAction.ZoomIn; }
        }
    }
}
