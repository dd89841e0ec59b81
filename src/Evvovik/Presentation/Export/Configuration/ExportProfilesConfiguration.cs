using System;
using System.Collections.ObjectModel;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export.Configuration
{
    /// <summary>
    /// Holds the export profiles; the collection is get-only, so callers change its contents, never
    /// the instance.
    /// </summary>
    public class ExportProfilesConfiguration : IVersionableConfiguration
    {
        private readonly ObservableCollection<OutputProfile> _outputProfiles;

        public ExportProfilesConfiguration()
        {
            _outputProfiles = new ObservableCollection<OutputProfile>();
        }

        public ObservableCollection<OutputProfile> OutputProfiles
        {
            get { return _outputProfiles; }
        }

        public string TypeIdentifier
        {
            get { return "ExportProfilesConfiguration"; }
        }

        /// <summary>
        /// The profiles of a new installation, one for the folder export (2D) and one for the e-mail export, as a
        /// new profile starts: TIF (the first export format), the first report, audio, scan and volume types,
        /// anonymised, named as the settings page names new profiles.
        /// </summary>
        public static ExportProfilesConfiguration CreateDefaultConfiguration()
        {
            var configuration = new ExportProfilesConfiguration();
            foreach (var profileType in new[] { ProfileType.TwoD, ProfileType.Email })
            {
                var key = (int)profileType + 1;
                configuration.OutputProfiles.Add(new OutputProfile
                {
                    Key = key, ProfileType = profileType, ProfileName = Evvovik.Export.Resources.Properties.Resources.UndefinedOutputProfile + key,
                    ExportFormatGuid = new Guid("F6FA8943-4966-42DE-BEDC-CE0C954BDF4C"), ReportType = "*.pdf", AudioType = "*.wav", ScanType = "Dicom", VolumeType = "Dicom", Anonymize = true
                });
            }

            return configuration;
        }
    }
}
