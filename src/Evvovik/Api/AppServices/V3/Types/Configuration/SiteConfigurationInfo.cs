namespace Evvovik.Api.AppServices.V3.Types.Configuration
{
    /// <summary>
    /// The site settings that V3 clients read.
    /// </summary>
    public class SiteConfigurationInfo
    {
        public DentalChart DisplayDentalChart { get; set; }
    }
}
