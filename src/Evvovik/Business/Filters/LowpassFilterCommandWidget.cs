/*
 * Offers a command that appends one LowPassFilter to the current media frame's filter chain.
 * Readiness needs a frame with a non-null Filters collection. The enabled check asks the frame
 * whether a one-filter list could be added, and execution adds such a list.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Filters
{
    public class LowpassFilterCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        public LowpassFilterCommandWidget(WidgetCategoryModel category) : base(SidexisWidgetIds.ViewFilter_AddLowpass, category)
        {
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so Filters is read only when the base check passes.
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
            // The inner single-item list is copied into a new list before it is passed to Add.
            Context.Add(
                new List<IFenterixViewFilter>(
                    new List<IFenterixViewFilter>
                    {
                        CreateFilter()
                    })
            );
        }

        private static IFenterixViewFilter CreateFilter() 
            => new LowPassFilter();
    }
}
