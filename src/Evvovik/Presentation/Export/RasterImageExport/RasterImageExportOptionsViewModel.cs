/*
 * Exposes the export directory and anonymize flag of a shared raster export model to the options
 * view. It validates the chosen directory and lets the user pick one in a folder dialog. Both
 * properties read and write the model directly. A property-change listener turns model changes
 * into notifications from this view model, so changes made anywhere on the model reach the
 * bindings. Validation runs through IDataErrorInfo and reports errors only for ExportDirectory.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using RI = Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    /// <summary>
    ///     ViewModel for RasterImageExportOptionsView
    /// </summary>
    public class RasterImageExportOptionsViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly IRasterImageExportModel _rasterImageExportModel;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

        public RasterImageExportOptionsViewModel(IRasterImageExportModel model, INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            _rasterImageExportModel = model;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;

            ChooseExportDirectoryCommand = new FenterixUICommand((() => ChooseExportDirectory()));

            // Forwarding is needed because the getters only pass through to the model. Without it,
            // a directory set through the dialog or elsewhere would not refresh the view.
            _notifyPropertyChangedListener.Attach(_rasterImageExportModel, i => i.ExportDirectory, () => RaisePropertyChanged(() => ExportDirectory));
            _notifyPropertyChangedListener.Attach(_rasterImageExportModel, i => i.Anonymize, () => RaisePropertyChanged(() => Anonymize));
        }

        public IFenterixUICommand ChooseExportDirectoryCommand { get; private set; }

        public string ExportDirectory
        {
            get => _rasterImageExportModel.ExportDirectory;
            set => _rasterImageExportModel.ExportDirectory = value;
        }

        public bool Anonymize
        {
            get => _rasterImageExportModel.Anonymize;
            set => _rasterImageExportModel.Anonymize = value;
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// An empty string means there is no object-level error; all messages are reported per
        /// property.
        /// </summary>
        public string Error => string.Empty;

        public string this[string columnName]
        {
            get
            {
                // Checks run in order and the first failure wins: empty path, then missing
                // directory, then access. For example, the path of a deleted folder returns the
                // not-exists message before any access check.
                if (columnName == "ExportDirectory")
                {
                    if (string.IsNullOrEmpty(ExportDirectory))
                    {
                        return RI.Resources.ExportDirectoryNotSpecified;
                    }
                    if (!Directory.Exists(ExportDirectory))
                    {
                        return RI.Resources.ExportDirectoryNotExists;
                    }

                    // Check access rights
                    try
                    {
                        // Reading the access control list serves as the permission probe. Only the
                        // two caught exceptions become messages; any other exception leaves this
                        // indexer.
                        Directory.GetAccessControl(ExportDirectory);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RI.Resources.NoAccessRightsToExportDirectory; // No access = no permission
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // Covers the directory disappearing between the Exists check and the
                        // access probe.
                        return RI.Resources.ExportDirectoryNotExists;
                    }
                }

                // Any other column, or a directory that passes every check, reports no error.
                return string.Empty;
            }
        }

        #endregion IDataErrorInfo Members

        #region private methods

        private void ChooseExportDirectory()
        {
            // The dialog starts at the current directory only if it is set and still exists;
            // otherwise it falls back to the MyComputer special folder.
            var directotyPath = !string.IsNullOrEmpty(ExportDirectory) && Directory.Exists(ExportDirectory) ? ExportDirectory : Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);

            var folderDialog = new FolderBrowserDialog
            {
                Description = RI.Resources.ChooseExportFolderMessage,
                ShowNewFolderButton = true,
                SelectedPath = directotyPath
            };

            // The model is changed only when the user confirms with OK and a non-empty path comes
            // back, so cancelling keeps the previous directory.
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(folderDialog.SelectedPath))
                {
                    ExportDirectory = folderDialog.SelectedPath;
                }
            }
        }

        #endregion
    }
}
