/*
 * Adapts an API export configuration to the shell's export plugin contract. Initialize must run
 * before any other member, since the names, icon, ShowExport and Refresh all read the stored
 * configuration; the export itself is delegated to the configuration's Execute callback.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Export;
using Evvovik.Api.Common.V2.Export;

namespace Evvovik.Api.Common.V2.Internal.Export
{
    internal class WrappingExportPlugin : IExportPlugin
    {
        private readonly IPatientManager _patientManager;
        private ExportConfiguration _exportConfiguration;
        private bool _isEnabled;

        public WrappingExportPlugin(IPatientManager patientManager)
        {
            _patientManager = patientManager;
        }

        internal void Initialize(ExportConfiguration exportConfiguration)
        {
            _exportConfiguration = exportConfiguration;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public void ShowExport()
        {
            _exportConfiguration.Execute.Invoke();
        }

        public void Refresh()
        {
            var currentPatientModel = _patientManager.CurrentPatientModel;
            // Short-circuit order matters: CanExecute is invoked only when a patient is current,
            // and with no patient the export is always disabled.
            IsEnabled = currentPatientModel != null && _exportConfiguration.CanExecute.Invoke();
        }

        public void CancelExport()
        {
        }

        public string Name => _exportConfiguration.Name;

        public string Heading => _exportConfiguration.Heading;

        public string Description => _exportConfiguration.Description;

        /// <summary>
        /// A new Uri is built on each read, so the resource key must be an absolute URI string or
        /// the getter throws UriFormatException.
        /// </summary>
        public Uri ExportIcon => new Uri(_exportConfiguration.ExportIconResourceKey);

        public string ToolTip => _exportConfiguration.ToolTip;

        public bool IsEnabled
        {
            get => _isEnabled;
            private set
            {
                _isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }
    }
}
