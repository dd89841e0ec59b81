/*
 * Print-preview command that asks the interaction context to zoom out, enabled only while that
 * context allows the ZoomOut action.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class ZoomOutWidget : PrintPreviewWidgetBase
    {
        public ZoomOutWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_ZoomOut, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction
        {
            get { return PrintPreviewAction.ZoomOut; }
        }
    }
}
