/*
 * Presents one filter-chain element in the browser: its name, an active toggle, a remove command
 * and an optional custom UI supplied by the filter itself.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;
using System;
using System.Linq;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public class ViewFilterViewModel : ViewModelBase
    {
        internal ViewFilterViewModel(IFilterChainElement filter, Action remove)
        {
            Filter = filter;
            RemoveCommand = new FenterixUICommand(o => remove());
            // The custom UI is requested once, at construction; it is null when the filter
            // supplies none.
            CustomFilterView = filter.Filter.TryCreateCustomFilterUi();
            // Computed once at construction: true if a custom view exists or the filter has at
            // least one runtime parameter; later changes are not reflected.
            HasFilterParametersOrCustomView = CustomFilterView != null || filter.Filter.FilterParameters.GetRuntimeParametersOfType<IRuntimeParameter>().Any();
        }

        public IFilterChainElement Filter { get; }
        public IFenterixUICommand RemoveCommand { get; private set; }

        public string FilterName
        {
            get { return Filter.Filter.FilterParameters.Name(); }
        }

        public object CustomFilterView { get; }

        public bool IsActive
        {
            get { return Filter.IsActive; }
            // Writes straight to the chain element; no change notification is raised here.
            set { Filter.IsActive = value; }
        }

        public bool HasFilterParametersOrCustomView { get; }
    }
}
