/*
 * Offers a command that appends one ReliefFilter to the current media frame's filter chain. The
 * frame must pass base readiness and expose a non-null Filters collection. Whether the command is
 * enabled is left to the frame's CanAdd on a one-filter list, and execution hands an equivalent
 * list to Add.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Filters
{
    public class ReliefCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        public ReliefCommandWidget(WidgetCategoryModel category) : base(SidexisWidgetIds.ViewFilter_AddRelief, category)
        {
        }

        /// <summary>
        /// Frames without a Filters collection are treated as not ready for this command.
        /// </summary>
        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            return base.IsReadyForContext(context) && context.Filters != null;
        }

        protected override bool CanExecuteCommand()
        {
            var list = new List<IFenterixViewFilter> { CreateFilter() };

            return Context.CanAdd(list);
        }

        protected override void ExecuteCommand()
        {
            Context.Add(
                new List<IFenterixViewFilter>
                {
                    CreateFilter()
                }
            );
        }

        private static IFenterixViewFilter CreateFilter() 
            => new ReliefFilter();
    }
}
