using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.Settings
{
    /// <summary>
    /// Contract of the view of the presentation settings page, as the business module creates it.
    /// </summary>
    public interface IPresentationSettingsConfigView : IView<IPresentationSettingsConfigViewModel>
    {
    }
}
