/*
 * Wraps the station-specific raster image export settings that are loaded from a categorized
 * configuration store. The properties read and write an in-memory copy, and changes reach the
 * store only when SaveConfiguration is called. The constructor loads the settings once. A later
 * LoadConfiguration replaces the whole object, so any unsaved edits are lost. DefaultOutputProfile
 * does not hand back the stored value directly: it resolves it against the global export-profile
 * list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public class RasterImageExportConfigModel : IRasterImageExportConfigModel
    {
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;
        private RasterImageExportConfiguration _rasterImageExportConfiguration;

        public RasterImageExportConfigModel(IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            _fenterixConfiguration = fenterixConfiguration;
            // Loading here makes sure the backing object exists before any property is read or
            // set.
            LoadConfiguration();
        }

        public string ExportDirectory
        {
            get
            {
                return _rasterImageExportConfiguration.ExportDirectory;
            }
            set
            {
                _rasterImageExportConfiguration.ExportDirectory = value;
            }
        }

        public bool IncludeRawdataFor2D
        {
            get
            {
                return _rasterImageExportConfiguration.IncludeRawdataFor2D;
            }
            set
            {
                _rasterImageExportConfiguration.IncludeRawdataFor2D = value;
            }
        }

        /// <summary>
        /// The setter stores the given profile, but the getter looks the profile up by Key in the
        /// global list. A profile whose Key is missing from that list can be set, but reading it
        /// back then throws.
        /// </summary>
        public OutputProfile DefaultOutputProfile
        {
            get
            {
                return GetDefaultOutputProfile();
            }
            set
            {
                _rasterImageExportConfiguration.DefaultOutputProfile = value;
            }
        }

        public void LoadConfiguration()
        {
            // Replaces the held object rather than updating it, so references to the old instance
            // see no later changes.
            _rasterImageExportConfiguration = _fenterixConfiguration.LoadStationSpecificConfigurationFor<RasterImageExportConfiguration>();
        }

        public void SaveConfiguration()
        {
            _fenterixConfiguration.StoreStationSpecificConfigurationFor(_rasterImageExportConfiguration);
        }

        /// <summary>
        /// With no saved default, the first TwoD profile is used; First throws when none exists,
        /// and Single throws when the saved key matches no profile or more than one.
        /// </summary>
        private OutputProfile GetDefaultOutputProfile()
        {
            // The global profile list is loaded again on every read of DefaultOutputProfile.
            ObservableCollection<OutputProfile> profiles = _fenterixConfiguration.LoadGlobalConfigurationFor<ExportProfilesConfiguration>().OutputProfiles;

            if (_rasterImageExportConfiguration.DefaultOutputProfile == null)
            {
                return profiles.First(p => p.ProfileType == ProfileType.TwoD);
            }
            return profiles.Single(p => p.Key == _rasterImageExportConfiguration.DefaultOutputProfile.Key);
        }
    }
}
