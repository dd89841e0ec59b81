/*
 * Adds a print preview widget that asks for the fit-to-width action; the rest of its behaviour
 * comes from PrintPreviewWidgetBase.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
   public class FitToWidthWidget : PrintPreviewWidgetBase
   {
      public FitToWidthWidget(WidgetCategoryModel category)
         : base(SidexisWidgetIds.PrintPreview_FitToWidth, category)
      {
      }

      public override PrintPreviewAction PrintPreviewAction
      {
         get { return PrintPreviewAction.FitWidth; }
      }
   }
}
