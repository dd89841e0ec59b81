/*
 * Ties the fit-to-whole-page preview action to a fixed widget id and passes both to the shared
 * print preview widget base.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
   /// <summary>
   /// Zooms the preview so a whole page is visible.
   /// </summary>
   public class FitToWholePageWidget : PrintPreviewWidgetBase
   {
      /// <summary>
      /// Only the category varies between instances; the widget id is fixed.
      /// </summary>
      public FitToWholePageWidget(WidgetCategoryModel category)
         : base(SidexisWidgetIds.PrintPreview_FitToWholePage, category)
      {
      }

      public override PrintPreviewAction PrintPreviewAction
      {
         // Constant, so every instance reports FitPage.
         get { return PrintPreviewAction.FitPage; }
      }
   }
}
