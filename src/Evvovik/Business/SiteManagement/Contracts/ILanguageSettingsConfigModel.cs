using System.Globalization;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The settings page of the user's interface language: the model of its view.
    /// </summary>
    public interface ILanguageSettingsConfigModel
    {
        IContent Content { get; set; }

        CultureInfo SelectedUserLanguage { get; set; }
    }
}
