/*
 * Exposes one data filter to the view: its name, its parameter metadata, and two commands that
 * forward to the filter's ConfigureExternally and Apply. Everything is read once in the
 * constructor, so the two visibilities do not follow later changes to the filter.
 */
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public class DataFilterViewModel : ViewModelBase
    {
        public DataFilterViewModel(IFenterixDataFilter dataFilter)
        {
            Name                         = dataFilter.FilterParameters.Name();
            MetaType                     = dataFilter.FilterParameters;
            ConfigureExternallyVisibility = dataFilter.CanConfigureExternally ? Visibility.Visible : Visibility.Collapsed;
            // Apply is shown only if at least one runtime parameter is settable; with no
            // parameters, or only read-only ones, Any returns false and the button collapses.
            ApplyVisibility              = dataFilter.FilterParameters.GetRuntimeParametersOfType<IRuntimeParameter>().Any(it => it.CanSet) ? Visibility.Visible : Visibility.Collapsed;
            // Both commands ignore their command parameter.
            ConfigureExternallyCommand   = new FenterixUICommand(o => dataFilter.ConfigureExternally());
            ApplyCommand                 = new FenterixUICommand(o => dataFilter.Apply());
        }

        public Visibility ConfigureExternallyVisibility { get; private set; }

        public IFenterixUICommand ConfigureExternallyCommand { get; private set; }

        public Visibility ApplyVisibility { get; private set; }

        public IFenterixUICommand ApplyCommand { get; private set; }

        public string Name { get; private set; }

        public MetaType MetaType { get; private set;}

    }
}
