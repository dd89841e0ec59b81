using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// Contract of the view of the language settings page, as the business module creates it.
    /// </summary>
    public interface ILanguageSettingsConfigView : IView<ILanguageSettingsConfigViewModel>
    {
    }
}
