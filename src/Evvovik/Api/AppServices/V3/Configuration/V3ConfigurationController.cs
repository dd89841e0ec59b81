/*
 * Answers GET v3/configuration by loading the global site configuration and reporting which dental
 * chart notation clients should display.
 */
using System.Web.Http;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using Evvovik.Api.AppServices.V3.Types.Configuration;

namespace Evvovik.Api.AppServices.V3.Configuration
{
    [RoutePrefix("v3/configuration")]
    public class V3ConfigurationController : ApiController
    {
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;

        public V3ConfigurationController(IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            _fenterixConfiguration = fenterixConfiguration;
        }

        [HttpGet, Route(""), ActionName("GetConfiguration")]
        public SiteConfigurationInfo Get()
        {
            // The configuration is loaded again on every request.
            var configurations = _fenterixConfiguration.LoadGlobalConfigurationFor<SiteConfigurationModel>();

            // The only choice is IsAda: true gives Ada, and any other value falls back to Fdi.
            return new SiteConfigurationInfo()
            {
                DisplayDentalChart = configurations.IsAda ? DentalChart.Ada : DentalChart.Fdi,
            };
        }
    }
}
