using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// Contract of the view of the user settings page, as the business module creates it.
    /// </summary>
    public interface IUserSettingsConfigView : IView<IUserSettingsConfigViewModel>
    {
    }
}
