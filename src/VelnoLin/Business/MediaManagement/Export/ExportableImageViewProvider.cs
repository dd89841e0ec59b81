using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Export;

namespace VelnoLin.Business.MediaManagement.Export
{
    /// <summary>
    /// Gathers the exportable views of every registered provider (the open media workspaces) for the export
    /// plug-ins; a provider's change is passed on as a change of the whole list. Views of workspaces of the same
    /// type are told apart by the instance number of their workspace, counted from 1 in registration order.
    /// </summary>
    public class ExportableImageViewProvider : IExportableImageViewProvider, IImageViewExportProviderRegistrar
    {
        private readonly List<IImageViewExportProvider> _providers = new List<IImageViewExportProvider>();

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<ExportableImageViewInfoExt> ExportableImageViewInfo
        {
            get
            {
                var instances = new Dictionary<string, int>();
                var result = new List<ExportableImageViewInfoExt>();
                foreach (var provider in _providers.ToList())
                {
                    var infos = provider.ExportableImageViewInfo?.ToList() ?? new List<ExportableImageViewInfo>();
                    foreach (var workspaceType in infos.Select(info => info.WorkspaceType ?? string.Empty).Distinct())
                        instances[workspaceType] = instances.TryGetValue(workspaceType, out var count) ? count + 1 : 1;
                    result.AddRange(infos.Select(info => new ExportableImageViewInfoExt(info, instances[info.WorkspaceType ?? string.Empty])));
                }
                return result;
            }
        }

        public void RegisterProvider(IImageViewExportProvider provider)
        {
            if (_providers.Contains(provider))
                return;
            _providers.Add(provider);
            provider.PropertyChanged += OnProviderChanged;
            RaiseChanged();
        }

        public void UnregisterProvider(IImageViewExportProvider provider)
        {
            if (!_providers.Remove(provider))
                return;
            provider.PropertyChanged -= OnProviderChanged;
            RaiseChanged();
        }

        private void OnProviderChanged(object sender, PropertyChangedEventArgs e) => RaiseChanged();

        private void RaiseChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExportableImageViewInfo)));
    }
}
