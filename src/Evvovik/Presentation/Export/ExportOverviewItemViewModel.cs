/*
 * Wraps one export plugin for the overview list. Its command calls the plugin's ShowExport and is
 * enabled only while the plugin reports IsEnabled, checked each time the command is queried.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.Presentation.Export
{
    public class ExportOverviewItemViewModel : ViewModelBase
    {
        #region c'tors

        public ExportOverviewItemViewModel(IExportPlugin exportPlugin)
        {
            ExportPlugin = exportPlugin;

            ExportCommand = new FenterixUICommand(cmd => exportPlugin.ShowExport(), cmd => exportPlugin.IsEnabled);
        }

        #endregion

        #region properties

        public IFenterixUICommand ExportCommand
        {
            get; private set;
        }

        public IExportPlugin ExportPlugin
        {
            get; private set;
        }


        #endregion
    }
}
