using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.Settings
{
    /// <summary>
    /// Contract of the view model PresentationSettingsConfigViewModel, as the modules and views use it.
    /// </summary>
    public interface IPresentationSettingsConfigViewModel : IViewModel<IPresentationSettingsConfigModel>
    {
    }
}
