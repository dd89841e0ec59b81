/*
 * Lists the available export plugins for the overview page. Each plugin from an injected supplier
 * is wrapped in an ExportOverviewItemViewModel, and Refresh tells bindings to read that list
 * again.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.Presentation.Export
{
    /// <summary>
    ///     View model of the overview page collecting <see cref="IExportPlugin" />s.
    /// </summary>
    public class ExportViewModel : ViewModelBase
    {
        private readonly System.Func<IEnumerable<IExportPlugin>> _getExportPluginsFunc;

        public ExportViewModel(System.Func<IEnumerable<IExportPlugin>> getExportPluginsFunc)
        {
            _getExportPluginsFunc = getExportPluginsFunc;
        }

        public IEnumerable<ExportOverviewItemViewModel> ExportPlugins
        {
            get
            {
                // Every read calls the supplier again and builds new item view models. The list
                // therefore shows the plugins present at that moment, and items are never reused
                // between reads.
                return
                    _getExportPluginsFunc().Select(it => new ExportOverviewItemViewModel(it)).ToList();
            }
        }

        public void Refresh()
        {
            RaisePropertyChanged(() => ExportPlugins);
        }
    }
}
