using Evvovik.Presentation.Export.Configuration;
using VelnoLin.Presentation.Common;

namespace Evvovik.Presentation.Export
{
    /// <summary>
    ///     ViewModel of an <see cref="OutputProfile" /> instance.
    /// </summary>
    public class OutputProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="outputprofile">The <see cref="OutputProfile"/> instance to store.</param>
        public OutputProfileViewModel(OutputProfile outputprofile)
        {
            // The wrapper stores no state of its own; every property reads and writes this
            // instance directly, so edits made here are edits to the profile itself.
            Model = outputprofile;
        }

        /// <summary>
        /// Gets the underlying <see cref="OutputProfile"/> instance.
        /// </summary>
        public OutputProfile Model { get; private set; }

        /// <summary>
        /// Gets or sets a unique Identifier.
        /// </summary>
        public int Key
        {
            get { return Model.Key; }
            set
            {
                Model.Key = value;
                // Raised unconditionally, even when the value is unchanged; callers that want
                // change-only notification must compare first, as the configuration view model
                // does.
                RaisePropertyChanged(() => Key);
            }
        }

         /// <summary>
        /// Gets or sets the profile name.
        /// </summary>
        public string ProfileName
        {
            get { return Model.ProfileName; }
            set
            {
                Model.ProfileName = value;
                RaisePropertyChanged(() => ProfileName);
            }
        }

        /// <summary>
        /// Gets or sets the export format guid.
        /// </summary>
        public System.Guid ExportFormatGuid
        {
            get { return Model.ExportFormatGuid; }
            set
            {
                Model.ExportFormatGuid = value;
                RaisePropertyChanged(() => ExportFormatGuid);
            }
        }

        /// <summary>
        /// Gets or sets the profile type.
        /// </summary>
        public ProfileType ProfileType
        {
            get { return Model.ProfileType; }
            set
            {
                Model.ProfileType = value;
                RaisePropertyChanged(() => ProfileType);
            }
        }

        /// <summary>
        /// Gets or sets the volume type.
        /// </summary>
        public string VolumeType
        {
            get { return Model.VolumeType; }
            set
            {
                Model.VolumeType = value;
                RaisePropertyChanged(() => VolumeType);
            }
        }

        /// <summary>
        /// Gets or sets the scan type.
        /// </summary>
        public string ScanType
        {
            get { return Model.ScanType; }
            set
            {
                Model.ScanType = value;
                RaisePropertyChanged(() => ScanType);
            }
        }

        /// <summary>
        /// Gets or sets the report type.
        /// </summary>
        public string ReportType
        {
            get { return Model.ReportType; }
            set
            {
                Model.ReportType = value;
                RaisePropertyChanged(() => ReportType);
            }
        }

        /// <summary>
        /// Gets or sets the audio type.
        /// </summary>
        public string AudioType
        {
            get { return Model.AudioType; }
            set
            {
                Model.AudioType = value;
                RaisePropertyChanged(() => AudioType);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether anonymize is stored.
        /// </summary>
        public bool Anonymize
        {
            get { return Model.Anonymize; }
            set
            {
                // This setter does not mark the configuration as modified; the configuration view
                // model sets that flag itself when it changes this value.
                Model.Anonymize = value;
                RaisePropertyChanged(() => Anonymize);
            }
        }
    }
}
