/*
 * Registers the migration's services in the container: the blacklist provider, the file facade and
 * the migration itself, each mapped to its contract, plus the HIPAA configuration model under the
 * writer role with a singleton lifetime, so repeated resolves share one instance.
 */
using ConfigMigration.Contracts;

using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

using Evvovik.Sidexis.Business.Common.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace ConfigMigration.Bootstrapper
{
    public class BootstrapperConfigMigration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer( IFenterixContainer container )
        {
            container.Register<IBlacklistProvider, BlacklistProvider>();
            container.Register<IFileFacade, FileFacade>();

            container.Register<IConfigMigration, ConfigMigration>();

            
            container.Fluent(config => config.RegisterType<HipaaConfigurationModel>()
                                             .SetRole<IHipaaConfigurationWriter>()
                                             .Singleton());

            
        }
    }
}
