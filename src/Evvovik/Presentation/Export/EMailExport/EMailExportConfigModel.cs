/*
 * Holds the station-specific e-mail export settings together with the global list of export
 * profiles, reading both through the injected categorized configuration as soon as the model is
 * constructed. LoadConfiguration reads the station settings first, because LoadProfileList needs
 * them to resolve the default profile against the freshly loaded profile list. Both properties
 * raise change notifications when replaced, so listeners on PropertyChanged pick up every reload
 * or save.
 */
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportConfigModel : NotifyPropertyChangedBase, IEMailExportConfigModel
    {
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;
        private ExportProfilesConfiguration _exportProfilesConfigOptions;
        private EMailExportConfiguration _emailExportConfiguration;

        public EMailExportConfigModel(IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            _fenterixConfiguration = fenterixConfiguration;
            // Loading in the constructor means both option properties are populated before any
            // caller can read them.
            LoadConfiguration();
        }

        #region IContent Content

        public IContent Content { get; set; }
        
        #endregion

        #region EMailExportConfiguration EMailExportConfigOptions
        /// <summary>
        /// The current configuration
        /// </summary>
        public EMailExportConfiguration EMailExportConfigOptions
        {
            get { return _emailExportConfiguration; }
            private set
             {
                 _emailExportConfiguration = value;
                 RaisePropertyChanged(()=> EMailExportConfigOptions);
             }
        }

        #endregion

        #region ExportProfilesConfiguration ExportProfilesConfigOptions
        public ExportProfilesConfiguration ExportProfilesConfigOptions 
        {
            get { return _exportProfilesConfigOptions; }
            private set 
            { 
                _exportProfilesConfigOptions = value;
                RaisePropertyChanged(()=>ExportProfilesConfigOptions);
            }
        }

        #endregion

        /// <summary>
        /// Stores the current configuration to disk.
        /// </summary>
        public void SaveConfiguration()
        {
            _fenterixConfiguration.StoreStationSpecificConfigurationFor(EMailExportConfigOptions);
            // The stored object is unchanged, but listeners are told again so they refresh after a
            // save.
            RaisePropertyChanged(() => EMailExportConfigOptions);
        }

        /// <summary>
        /// Loads the configurtion from disk.
        /// </summary>
        public void LoadConfiguration()
        {
            EMailExportConfigOptions = _fenterixConfiguration.LoadStationSpecificConfigurationFor<EMailExportConfiguration>();
            LoadProfileList();
        }

        public void LoadProfileList()
        {
            ExportProfilesConfigOptions = _fenterixConfiguration.LoadGlobalConfigurationFor<ExportProfilesConfiguration>();
            // With no default yet, one is chosen from the profile list; with an existing default,
            // it is re-resolved from the list.
            if(EMailExportConfigOptions.DefaultOutputProfile == null)
            {
                if(ExportProfilesConfigOptions.OutputProfiles.Count > 0)
                {
                    // Single needs exactly one profile of type Email; with none or several it
                    // throws, even though the list is not empty.
                    EMailExportConfigOptions.DefaultOutputProfile = ExportProfilesConfigOptions.OutputProfiles.Single(p => p.ProfileType == ProfileType.Email);
                    // The chosen default is written back at once, so the next load finds it
                    // already set.
                    SaveConfiguration();
                }
            }
            else
            {
                // The stored default is replaced by the instance in OutputProfiles that has the
                // same Key, so the default is the very object held in the list. Single throws if
                // no profile, or more than one, has that key.
                EMailExportConfigOptions.DefaultOutputProfile =
                    ExportProfilesConfigOptions.OutputProfiles.Single(p => p.Key == EMailExportConfigOptions.DefaultOutputProfile.Key);
            }
            // An empty property name means, by the INotifyPropertyChanged convention, that every
            // property may have changed.
            RaisePropertyChanged(string.Empty);            
        }
    }
}
