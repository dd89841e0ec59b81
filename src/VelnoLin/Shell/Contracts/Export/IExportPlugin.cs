using System;
using System.ComponentModel;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// Plug-in shown as an export entry; property changes are raised so the entry can update its
    /// enabled state and texts.
    /// </summary>
    public interface IExportPlugin : INotifyPropertyChanged
    {
        string Heading { get; }

        string Description { get; }

        Uri ExportIcon { get; }

        string ToolTip { get; }
        
        /// <summary>
        /// Bindings rely on PropertyChanged to refresh this value.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// ShowExport and CancelExport are called as a pair to open and close the export UI.
        /// </summary>
        void ShowExport();
        void CancelExport();

        /// <summary>
        /// Raises PropertyChanged for IsEnabled, so that it is read anew.
        /// </summary>
        void Refresh();
    }
}
