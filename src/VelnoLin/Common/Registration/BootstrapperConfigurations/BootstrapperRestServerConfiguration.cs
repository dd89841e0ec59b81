/*
 * Adds one step to the shared bootstrapper start-up for the REST server: after the base
 * initialization runs, it resolves the external metadata repository from the container.
 */
using VelnoLin.Business.Model.ExternalMetaData;
using VelnoLin.Common.Registration.Extensions;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.ServiceDiscovery;
using Owin;
using VelnoLin.Services.NotificationService.Legacy;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.Notifications.Contract;
using Mono.Cecil;
using VelnoLin.Data.Management.NHibernate;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    public class BootstrapperRestServerConfiguration : FenterixBootstrapperConfigurationBase, IFenterixServerBootstrapperConfiguration
    {
        public override void InitializeComponents(IFenterixContainer container)
        {
            // Base initialization runs first, so anything it sets up is in place before the
            // repository is resolved below.
            base.InitializeComponents(container);

            // The resolved instance is discarded, so the call matters only for what happens when
            // the container builds it.
            container.Resolve<ExternalMetadataRepository>();
        }

        public void Configure(IAppBuilder appBuilder, IFenterixContainer container)
        {}
    }
}
