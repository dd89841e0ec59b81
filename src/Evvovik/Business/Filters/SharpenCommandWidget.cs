/*
 * Offers a command that appends one UnsharpFilter to the current media frame's filter chain, built
 * with default-constructed UnsharpFilterParameters. Readiness needs a non-null Filters collection.
 * The enabled check asks the frame's CanAdd about a one-filter list, and execution adds such a
 * list.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Filters
{
    public class SharpenCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        public SharpenCommandWidget(WidgetCategoryModel category) : base(
            SidexisWidgetIds.ViewFilter_AddSharpen,
            category)
        {
        }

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
                new List<IFenterixViewFilter>(
                    new List<IFenterixViewFilter>
                    {
                        CreateFilter()
                    })
            );
        }

        /// <summary>
        /// Each call builds new parameters as well as a new filter, so no parameter object is
        /// shared between added filters.
        /// </summary>
        private static IFenterixViewFilter CreateFilter() => new UnsharpFilter(new UnsharpFilterParameters());
    }

    /// <summary>
    /// The values are set explicitly, so reordering the members leaves KT1 at 0 and KT2 at 1.
    /// </summary>
    internal enum KernelType
    {
        KT1 = 0,
        KT2 = 1
    }
}
