using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// Contract of the view of the site settings page, as the business module creates it.
    /// </summary>
    public interface ISiteSettingsConfigView : IView<ISiteSettingsConfigViewModel>
    {
    }
}
