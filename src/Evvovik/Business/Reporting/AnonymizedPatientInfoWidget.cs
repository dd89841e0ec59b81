/*
 * Adds a toggle widget to the print preview that turns anonymization of patient info on or off.
 * The state is read from and written to the IPrintMediaModel context.
 */
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
   public class AnonymizedPatientInfoWidget : ToggleCommandWidgetModelBase<IPrintMediaModel>
   {
      public AnonymizedPatientInfoWidget(WidgetCategoryModel category)
         : base(SidexisWidgetIds.PrintPreview_AnonymizePatientInfo, category)
      {
      }

      public override bool IsChecked
      {
         // The toggle shows unchecked when there is no context.
         get { return Context.GetValueOrDefault(i => i.IsPatientInfoAnonymized, false); }
      }

      protected override bool CanExecuteCommand()
      {
         return true;
      }

      protected override void ExecuteCommand()
      {
         // In PrintMediaModel, the IsPatientInfoAnonymized setter re-renders the preview.
         // UpdateWidgetCommand is invoked afterwards so the toggle re-reads IsChecked from the
         // changed model.
         Context.InvokeOnInstanceIfNotNull(i => i.IsPatientInfoAnonymized = !i.IsPatientInfoAnonymized);
         UpdateWidgetCommand.InvokeIfNotNull();
      }
   }
}
