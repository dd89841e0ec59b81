using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The settings page of the site (name, address, logo): the model of its view.
    /// </summary>
    public interface ISiteSettingsConfigModel
    {
        IContent Content { get; set; }

        ISiteModel SiteConfiguration { get; }
    }
}
