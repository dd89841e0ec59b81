/*
 * Settings model for output profiles: the profiles configuration, the lists that a profile's
 * fields are chosen from, and a check for the default profile.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Settings;
using System.ComponentModel;

namespace Evvovik.Presentation.Export.Configuration
{
    public interface IExportProfilesConfigModel : INotifyPropertyChanged
    {
        IContent Content { get; set; }
        ExportProfilesConfiguration ExportProfilesConfigOptions { get; }

        /// <summary>
        /// This is a get/set delegate property rather than an event, so subscribers combine with +=
        /// through the setter.
        /// </summary>
        ReloadProfileListEventHandler ReloadProfileListEventHandler { get; set; }

        IList<ProfileType> ProfileTypes { get; }
        IList<CodecFileFormat> ExportFormats { get; }
        IList<string> ReportTypes { get; }
        IList<string> AudioTypes { get; }
        IList<string> ScanTypes { get; }
        IList<string> VolumeTypes { get; }
        bool IsDefaultProfile(OutputProfile profile);
    }	

    public delegate void ReloadProfileListEventHandler();
}
