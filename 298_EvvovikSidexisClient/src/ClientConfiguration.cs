using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Sidexis.Client
{
    /// <summary>
    /// What the client program adds to the configurations of its role and layer: the command line handler, one
    /// instance with which the modules register their commands while they initialize; once they all have, it runs
    /// the program's arguments.
    /// </summary>
    public class ClientConfiguration : FenterixBootstrapperConfigurationBase
    {
        private readonly IEnumerable<string> _commandLine;

        public ClientConfiguration(IEnumerable<string> commandLine)
        {
            _commandLine = commandLine;
        }

        public override void ConfigureContainer(QuaraRix container)
        {
            container.Fluent(c => c.RegisterType<CommandLineHandler>().SetRole<ICommandLineHandler>().SetRole<CommandLineHandler>().Singleton());
        }

        /// <summary>
        /// The bootstrapper calls this after every module has initialized.
        /// </summary>
        public override void InitializeModules(QuaraRix container)
        {
            container.Resolve<CommandLineHandler>().Execute(_commandLine);
        }
    }
}
