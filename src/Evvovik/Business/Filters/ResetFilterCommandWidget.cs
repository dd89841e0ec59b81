/*
 * Offers a command that restores the current media frame's default filter chain. It is enabled
 * only when a frame is set and its chain differs from the default, and execution hands the reset
 * to the frame.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Filters
{
    public class ResetFilterCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        public ResetFilterCommandWidget(WidgetCategoryModel category) : base(
            SidexisWidgetIds.ViewFilter_Reset,
            category)
        {
        }

        protected override bool CanExecuteCommand()
        {
            // Without a frame the command stays disabled instead of failing on the property read.
            return Context != null && Context.FilterChainDiffersFromDefault;
        }

        protected override void ExecuteCommand()
        {
            Context.SetFilterChainToDefault();
        }
    }
}
