using VelnoLin.Tools.Extensions.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    /// <summary>
    /// Provides access to events triggered after config states are stored or updated.
    /// </summary>
    public class ConfigurationSaveEvents
    {
        /// <summary>
        /// Is triggered when the order modul config is saved.
        /// </summary>
        public class OrderConfigModelSaveEvent : FenterixEvent<object>
        {

        }

        /// <summary>
        /// Is triggered when the order production modul config is saved.
        /// </summary>
        public class OrderProductionConfigModelSaveEvent : FenterixEvent<object>
        {

        }

        /// <summary>
        /// Is triggered when the HIPAA configuration is changed.
        /// </summary>
        public class HipaaConfigurationChangedEvent : FenterixEvent<IHipaaConfiguration>
        {

        }
    }
}
