/*
 * Writes and reads the HIPAA visibility settings through the categorized configuration store.
 * SaveHipaaConfiguration builds a new HipaaConfiguration from five flags, stores it as global
 * configuration and then publishes it on HipaaConfigurationChangedEvent. GetHipaaConfiguration
 * reads through the station-specific loader, so the scope it reads from is not the one
 * SaveHipaaConfiguration writes to.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using static Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents;

namespace Evvovik.Sidexis.Business.Common.Configuration.PatientManagement
{
    [ExportFenterixObject]
    public class HipaaConfigurationModel : IHipaaConfigurationGateway, IHipaaConfigurationWriter
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;
        private readonly IFenterixEventAggregator _eventAggregator;

        public HipaaConfigurationModel(IFenterixCategorizedConfiguration categorizedConfiguration, IFenterixEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _categorizedConfiguration = categorizedConfiguration;
        }

        public void SaveHipaaConfiguration(bool showCardId, bool showLastName, bool showFirstName, bool showBirthDate, bool showPatientImage)
        {
            var hipaaConfiguration = new HipaaConfiguration
                                     {
                                         ShowCardId = showCardId,
                                         ShowLastName = showLastName,
                                         ShowFirstName = showFirstName,
                                         ShowBirthDate = showBirthDate,
                                         ShowPatientImage = showPatientImage
                                     };

            // Storing comes before publishing, so a subscriber that reloads configuration when the
            // event arrives finds the new values already stored.
            _categorizedConfiguration.StoreGlobalConfigurationFor(hipaaConfiguration);

            // Subscribers receive the same instance that was just stored, not a copy.
            _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Publish(hipaaConfiguration);
        }

        public IHipaaConfiguration GetHipaaConfiguration()
        {
            // The concrete HipaaConfiguration type selects what is loaded; the result is returned
            // through the IHipaaConfiguration interface.
            return _categorizedConfiguration.LoadStationSpecificConfigurationFor<HipaaConfiguration>();
        }
    }
}
