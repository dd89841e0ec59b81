/*
 * Settings model for the e-mail export that exposes its own configuration and the shared profiles
 * configuration. EMailExportModel hooks LoadProfileList to the profiles model's reload handler.
 */
using VelnoLin.Shell.Contracts.Settings;
using System.ComponentModel;
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    public interface IEMailExportConfigModel : INotifyPropertyChanged
    {
        IContent Content { get; set; }
        EMailExportConfiguration EMailExportConfigOptions { get; }
        ExportProfilesConfiguration ExportProfilesConfigOptions { get; }

        void LoadProfileList();
    }	
}
