/*
 * Decides whether a legacy interface may be used, based on the global legacy interface
 * configuration. The constructor stores a default configuration when none exists, then loads it
 * once and keeps it. IsEnabled reads only that loaded copy. An interface counts as enabled only
 * when it is in the enabled list and absent from the disabled list.
 */
using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.LegacyInterfaces;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Model.LegacyInterfaces
{
    public class LegacyInterfaceSecurityManager : ILegacyInterfaceSecurityManager
    {
        private readonly LegacyInterfacesConfiguration _configuration;

        public LegacyInterfaceSecurityManager(IFenterixCategorizedConfiguration fenterixConfiguration, ILoggerService loggerService)
        {
            var logger = loggerService?.GetLogger(GetType());

            // A null configuration source also takes this branch. The null-conditional calls then
            // store and load nothing, which leaves _configuration null.
            if (fenterixConfiguration == null || !fenterixConfiguration.ExistsGlobalConfigurationFor<LegacyInterfacesConfiguration>())
            {
                logger?.Debug("Creating default global configuration for LegacyInterfacesConfiguration");
                fenterixConfiguration?.StoreGlobalConfigurationFor<LegacyInterfacesConfiguration>(LegacyInterfacesConfiguration.CreateDefaultConfiguration());
            }

            _configuration = fenterixConfiguration?.LoadGlobalConfigurationFor<LegacyInterfacesConfiguration>();

            if (_configuration == null)
            {
                logger?.Error("could not load FeatureConfiguration");
                return;
            }
            
            logger?.Debug($"successfully loaded FeatureConfiguration");
        }
        
        public bool IsEnabled(Contracts.LegacyInterfaces.LegacyInterfaces legacyInterface)
        {
            if (!_configuration.EnabledInterfaces.Contains(legacyInterface))
                return false;
            
            return !_configuration.DisabledInterfaces.Contains(legacyInterface);
        }
    }
}
