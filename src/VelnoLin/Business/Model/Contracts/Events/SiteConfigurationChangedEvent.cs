using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Is sent when a site manager has changed the configurations of a site.
    /// </summary>
    public class SiteConfigurationChangedEvent : FenterixEvent<ConfigurationChangedArgs>
    {
    }
}
