/*
 * Backs the raster image export page in the settings dialog. The constructor adds a category to
 * the output section, which must already exist because the plugin settings module creates it
 * during pre-initialization; that category's content builds the view and saves or loads through
 * the config model. The three editable properties write straight through to the model, flag the
 * content as modified and raise change notifications. The indexer checks the export folder and
 * copies its result into the content's ValidationError, and the folder command feeds the chosen
 * path back through the ExportDirectory setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using RI = Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    /// <summary>
    ///     View model for RasterImageExportConfig
    /// </summary>
    public class RasterImageExportConfigViewModel : NotifyPropertyChangedBase, IDataErrorInfo
    {
        /// <summary>
        /// Shared with the settings host: setters raise IsModified on it and the indexer writes
        /// ValidationError to it, so both must be assigned before any property is set or validated.
        /// </summary>
        private readonly Content _content;
        /// <summary>
        /// Read once from global configuration at construction; later changes to that configuration
        /// are not seen by this instance.
        /// </summary>
        private readonly IReadOnlyCollection<OutputProfile> _profiles;
        private readonly IRasterImageExportConfigModel _rasterImageExportConfigModel;

        public RasterImageExportConfigViewModel(IRasterImageExportConfigModel rasterImageExportConfigModel,
            ISettingsManager settingsManager,
            IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            _rasterImageExportConfigModel = rasterImageExportConfigModel;
            // The lambda defers to SelectFolderDialog, which routes the result through
            // ExportDirectory so the usual modified flag and notification follow.
            this.SelectFolderCommand = new FenterixUICommand(() => this.SelectFolderDialog());

            // Construct settings content
            _content = new Content(
                 () => new RasterImageExportConfigView(this),
                 settings => _rasterImageExportConfigModel.SaveConfiguration(),
                 settings => _rasterImageExportConfigModel.LoadConfiguration()
                );

            // Create a category in the output section
            settingsManager.GetSection("UiWorkspaceSelect_Output").AddCategory("RasterImageExportCategory", RI.Resources.SettingsImage2DTitle, 50, _content);

            // Profiles
            _profiles = fenterixConfiguration.LoadGlobalConfigurationFor<ExportProfilesConfiguration>().OutputProfiles;
        }

        /// <summary>
        /// A new filtered list is built on every read, containing only raster image profiles.
        /// </summary>
        public IReadOnlyCollection<OutputProfile> ProfileList => _profiles.Where(it => it.ProfileType == ProfileType.TwoD).ToList();

        public bool IncludeRawdataFor2D
        {
            get => _rasterImageExportConfigModel.IncludeRawdataFor2D;
            // Each setter marks the settings content modified so the settings host knows there are
            // unsaved changes.
            set
            {
                _rasterImageExportConfigModel.IncludeRawdataFor2D = value;
                // The flag is set on every assignment, even when the value equals the current one,
                // so rebinding the same value still marks the page unsaved.
                _content.IsModified = true;
                RaisePropertyChanged(() => IncludeRawdataFor2D);
            }
        }

        public string ExportDirectory
        {
            get => _rasterImageExportConfigModel.ExportDirectory;
            set
            {
                _rasterImageExportConfigModel.ExportDirectory = value;
                _content.IsModified = true;
                RaisePropertyChanged(() => ExportDirectory);
            }
        }

        public OutputProfile SelectedDefaultProfile
        {
            // The getter returns whatever profile the model holds, which need not be one of the
            // filtered ProfileList entries.
            get => _rasterImageExportConfigModel.DefaultOutputProfile;
            set
            {
                _rasterImageExportConfigModel.DefaultOutputProfile = value;
                _content.IsModified = true;
                RaisePropertyChanged(() => SelectedDefaultProfile);
            }
        }

        public IFenterixUICommand SelectFolderCommand { get; private set; }

        #region IDataErrorInfo Members

        /// <summary>
        /// Whole-object errors are never reported; all validation is per column through the
        /// indexer.
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        /// This mirrors the options view validation, but it also stores the result in
        /// ValidationError so the settings host sees the error. A valid folder, or any other
        /// column, clears that error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Checks run from cheapest to most costly: a null or empty path returns
                // NotSpecified, a path that does not exist returns NotExists, and only then is
                // access probed.
                if (columnName == "ExportDirectory")
                {
                    if (string.IsNullOrEmpty(ExportDirectory))
                    {
                        _content.ValidationError = RI.Resources.ExportDirectoryNotSpecified;
                        return RI.Resources.ExportDirectoryNotSpecified;
                    }
                    if (!Directory.Exists(ExportDirectory))
                    {
                        _content.ValidationError = RI.Resources.ExportDirectoryNotExists;
                        return RI.Resources.ExportDirectoryNotExists;
                    }

                    // Check access rights
                    try
                    {
                        // Reading the ACL serves as the access probe; DirectoryNotFoundException
                        // covers a folder removed after the Exists check.
                        Directory.GetAccessControl(ExportDirectory);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        _content.ValidationError = RI.Resources.NoAccessRightsToExportDirectory;
                        return RI.Resources.NoAccessRightsToExportDirectory; // No access = no permission
                    }
                    catch (DirectoryNotFoundException)
                    {
                        _content.ValidationError = RI.Resources.ExportDirectoryNotExists;
                        return RI.Resources.ExportDirectoryNotExists;
                    }
                }

                _content.ValidationError = string.Empty;
                return string.Empty;
            }
        }

        #endregion IDataErrorInfo Members

        #region private methods

        private void SelectFolderDialog()
        {
            // For example, a saved folder that has since been deleted makes the dialog open at My
            // Computer rather than at the stale path.
            var directotyPath = !string.IsNullOrEmpty(ExportDirectory) && Directory.Exists(ExportDirectory) ? ExportDirectory : Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);

            var folderDialog = new FolderBrowserDialog
            {
                Description = RI.Resources.FolderBrowserDialogDescription,
                ShowNewFolderButton = true,
                SelectedPath = directotyPath
            };

            // A cancelled dialog or an empty path leaves the folder unchanged.
            if (folderDialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(folderDialog.SelectedPath))
            {
                return;
            }
            // Going through the property rather than the model marks the content modified and
            // raises the change that triggers revalidation of the new folder.
            ExportDirectory = folderDialog.SelectedPath;
        }

        #endregion
    }
}
