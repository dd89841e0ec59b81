/*
 * Holds the global export profiles configuration for the settings page that edits it. It also
 * supplies that page's fixed choices: profile types, report, audio, scan and volume file types,
 * and the export formats of the tif and bmp exporters. The constructor adds a profiles category to
 * the output settings section and loads the stored profiles at once. The category's Content builds
 * the editing view on demand and routes save and load back here. Saving stores the options, calls
 * the reload handler and raises a change notification. IsDefaultProfile checks a profile against
 * the station-specific defaults of the e-mail and raster exports.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export
{
    public class ExportProfilesConfigModel : NotifyPropertyChangedBase, IExportProfilesConfigModel
    {
        #region c'tors

        public ExportProfilesConfigModel(ILoggerService loggerService, ILayoutManager layoutManager,
            IFenterixCategorizedConfiguration fenterixConfiguration, ISettingsManager settingsManager,
            IImporterExporterLocator importerExporterLocator)
        {
            _fenterixConfiguration = fenterixConfiguration;
            _logger = loggerService.GetLogger(GetType());

            var tifExporter = importerExporterLocator.GetExporter(".tif");
            var bmpExporter = importerExporterLocator.GetExporter(".bmp");


            // The tif exporter's formats come first, then the bmp exporter's. Formats supported by
            // both are not merged into one entry.
            _exportFormats = tifExporter.GetSupportedFileFormats();
            _exportFormats.AddRange(bmpExporter.GetSupportedFileFormats());

            Content = new Content(() => CreateLayoutableView(layoutManager), settings => SaveConfiguration(),
                settings => LoadConfiguration());
            // The output section must already exist. The module creates it in pre-initialization,
            // before this model is resolved in initialization.
            var profilesSettingsCategory =
                settingsManager.GetSection("UiWorkspaceSelect_Output")
                    .AddCategory("ExportProfilesCategory",
                        Evvovik.Export.Resources.Properties.Resources.ExportProfilesSettingsCategoryTitle,
                        10, null, Content, null, false);
            // The options are loaded here, so ExportProfilesConfigOptions is filled before any
            // view is built from Content.
            LoadConfiguration();
        }

        #endregion

        #region functions

        /// <summary>
        /// This is exposed through the ReloadProfileListEventHandler property. Its setter replaces
        /// the whole invocation list, so assigning a handler drops any earlier one, and assigning
        /// null clears it.
        /// </summary>
        private event ReloadProfileListEventHandler _reloadProfileListEventHandler;

        #endregion

        #region fields

        private readonly IList<string> _reportTypes = new List<string>() { "*.pdf" };
        private readonly IList<string> _audioTypes = new List<string>() { "*.wav", "*.mp3" };
        private readonly IList<string> _volumeTypes = new List<string>() { "Dicom" };
        private readonly IList<string> _scanTypes = new List<string>() { "Dicom" };
        /// <summary>
        /// Only TwoD and Email profiles are offered for new or edited profiles.
        /// </summary>
        private readonly IList<ProfileType> _profileTypes = new List<ProfileType>() { ProfileType.TwoD, ProfileType.Email };
        private readonly ILogger _logger;
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;
        private readonly IList<CodecFileFormat> _exportFormats;
        private ExportProfilesConfiguration _exportProfilesConfigOptions;

        #endregion

        #region properties

        public IContent Content { get; set; }

        public ExportProfilesConfiguration ExportProfilesConfigOptions
        {
            get { return _exportProfilesConfigOptions; }
            private set
            {
                _exportProfilesConfigOptions = value;
                RaisePropertyChanged(() => ExportProfilesConfigOptions);
            }
        }

        public ReloadProfileListEventHandler ReloadProfileListEventHandler
        {
            get
            {
                return _reloadProfileListEventHandler;
            }
            set
            {
                _reloadProfileListEventHandler = value;
            }
        }

        public IList<ProfileType> ProfileTypes
        {
            get
            {
                return _profileTypes;
            }
        }

        /// <summary>
        /// List of possible export formats
        /// </summary>
        public IList<CodecFileFormat> ExportFormats
        {
            get
            {
                return _exportFormats;
            }
        }
        /// <summary>
        /// List of file types of reports
        /// </summary>
        public IList<string> ReportTypes
        {
            get
            {
                return _reportTypes;
            }
        }
        /// <summary>
        /// List of file types of audio recordings
        /// </summary>
        public IList<string> AudioTypes
        {
            get
            {
                return _audioTypes;
            }
        }

        /// <summary>
        /// List of file types of scans
        /// </summary>
        public IList<string> ScanTypes
        {
            get
            {
                return _scanTypes;
            }
        }

        /// <summary>
        /// List of file types of volumes
        /// </summary>
        public IList<string> VolumeTypes
        {
            get
            {
                return _volumeTypes;
            }
        }
        #endregion

        /// <summary>
        /// Returns true when the profile is the station-specific default of the e-mail or raster
        /// export (the raster export's, with none stored, its first 2D profile), and false otherwise.
        /// Profiles are compared by Key only.
        /// </summary>
        public bool IsDefaultProfile(Evvovik.Presentation.Export.Configuration.OutputProfile profile)
        {
            // Both station configurations are read fresh on every call. The fallback to the first
            // TwoD profile reads the stored global profiles, not the unsaved
            // ExportProfilesConfigOptions. So after a 2D profile is added or reordered in the
            // editor, the result only changes once the options are saved.
            var emailConfiguration = _fenterixConfiguration.LoadStationSpecificConfigurationFor<Evvovik.Presentation.Export.EMailExport.EMailExportConfiguration>();
            var rasterConfiguration = _fenterixConfiguration.LoadStationSpecificConfigurationFor<Evvovik.Presentation.Export.RasterImageExport.RasterImageExportConfiguration>();
            var rasterDefault = rasterConfiguration.DefaultOutputProfile ?? _fenterixConfiguration.LoadGlobalConfigurationFor<ExportProfilesConfiguration>().OutputProfiles.FirstOrDefault(p => p.ProfileType == ProfileType.TwoD);
            if(
                (
                    (emailConfiguration.DefaultOutputProfile != null)
                    &&
                    (emailConfiguration.DefaultOutputProfile.Key == profile.Key)
                )
                ||
                (
                    (rasterDefault != null)
                    &&
                    (rasterDefault.Key == profile.Key)
                )
              )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void SaveConfiguration()
        {
            // The options are stored before the handler runs, so any handler that reads the store
            // sees the values just saved.
            _fenterixConfiguration.StoreGlobalConfigurationFor(ExportProfilesConfigOptions);
            if (_reloadProfileListEventHandler != null)
            {
                _reloadProfileListEventHandler();
            }
            // Raised even though the reference did not change, so bindings read the saved object
            // again.
            RaisePropertyChanged(() => ExportProfilesConfigOptions);
        }

        private void LoadConfiguration()
        {
            // The setter replaces the in-memory object with the stored one and raises the change
            // notification. Unsaved edits to the previous object are discarded.
            ExportProfilesConfigOptions = _fenterixConfiguration.LoadGlobalConfigurationFor<ExportProfilesConfiguration>();
        }

        #region auxiliaries

        private object CreateLayoutableView(ILayoutManager layoutManager)
        {
            // This model itself is passed as the view model's model, so the view edits
            // ExportProfilesConfigOptions directly. A new view is built each time Content's
            // factory runs.
            var profilesEdit = layoutManager.CreateLayoutableView<Contracts.IExportProfilesConfigView, Contracts.IExportProfilesConfigViewModel, IExportProfilesConfigModel>(
                VelnoLin.Tools.Context.ContextCategory.Datasheet,
                this,
                null);
            profilesEdit.RegisterContextHelp(Sidexis.Business.Common.Contracts.Help.Help.HelpFilename,
                   Evvovik.Export.Resources.Properties.Resources.HelpTitle);
            return profilesEdit.View;
        }
        #endregion


    }
}
