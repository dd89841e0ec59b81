using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Sidexis.Client
{
    /// <summary>
    /// What the client program adds to the configurations of its role and layer: the command line handler, one
    /// instance with which the modules register their commands and to which the start hands the arguments.
    /// </summary>
    public class ClientConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(QuaraRix container)
        {
            container.Fluent(c => c.RegisterType<CommandLineHandler>().SetRole<ICommandLineHandler>().SetRole<CommandLineHandler>().Singleton());
        }
    }
}
