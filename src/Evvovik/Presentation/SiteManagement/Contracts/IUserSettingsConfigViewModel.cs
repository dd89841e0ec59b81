/*
 * Declares a view model contract over IUserSettingsConfigModel that exposes a readable and
 * settable selected user entry.
 */
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    public interface IUserSettingsConfigViewModel : IViewModel<IUserSettingsConfigModel>
    {
        UserConfigurationItem SelectedUser { get; set; }
    }
}
