/*
 * Registers this process's services in the dependency container the bootstrapper builds, so that
 * later code can resolve them by type or role. Other code resolves MediaShareResolver and
 * OutProcComServer from this container. MediaShareResolver then resolves IMediaShare from the same
 * container when it is first asked.
 */
using Evvovik.Sidexis.Business.Common.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.SidexisXGStub.RenbeDex;
using Evvovik.SidexisXGStub.RenbeDex.Contracts;

using SIDEXISNG.OptMan.SpecialNames;

using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;


namespace SIDEXISNG.OptMan
{
    /// <summary>
    /// Holder of configurations for a new instance of an <see cref="VelnoLin.FenterixBootstrapper"/>.
    /// </summary>
    public class BootstrapperOptionsManagerConfiguration : FenterixBootstrapperConfigurationBase
    {
        /// <summary>
        /// Method providing the dependent container configurations.
        /// </summary>
        /// <param name="container">Container to configure.</param>
        public override void ConfigureContainer(IFenterixContainer container)
        {
            container.Register<IMediaShare, MediaShare>();
            container.Register<MediaShareResolver>();
            container.RegisterSingletonInstance<ISidexisXGLegacySettings, SidexisXGLegacySettings>();
            container.Register<SpecialNameRepository>();
            container.Register<SpecialActionRepository>();
            container.Register<FileSystemFacade>();
            container.Register<PrinterFactory>();
            container.Register<SpecialNameHandler>();
            // The injection constructor makes the container build OptionsManager through its
            // constructor that takes a FileSystemFacade, a SpecialNameHandler and an
            // ILoggerService, in that parameter order.
            container.Register<Evvovik.OptionsManager.Contracts.IOptionsManager, OptionsManager>(new FenterixInjectionConstructor(typeof(FileSystemFacade), typeof(SpecialNameHandler), typeof(ILoggerService)));
            container.Register<OptionsManager3GClassFactory>();
            container.Register<OutProcComServer>();

            // The fluent registration exposes HipaaConfigurationModel under the
            // IHipaaConfigurationGateway role as a singleton, so every resolve of that role shares
            // one instance.
            container.Fluent(c => c.RegisterType<HipaaConfigurationModel>().SetRole<IHipaaConfigurationGateway>().Singleton());
        }
    }
}
