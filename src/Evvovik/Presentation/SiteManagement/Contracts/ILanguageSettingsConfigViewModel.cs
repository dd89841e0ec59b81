using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// Contract of the view model of the language settings page.
    /// </summary>
    public interface ILanguageSettingsConfigViewModel : IViewModel<ILanguageSettingsConfigModel>
    {
    }
}
