using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin.Services.Host
{
    /// <summary>
    /// The server's bootstrapper runs in the Server execution context: the API configuration loads the facade stubs of
    /// that context and the module catalog the server-role modules. The server's other facade stubs name other contexts;
    /// after the modules, this loads the stubs of each of those contexts as the API configuration loads the stubs of its
    /// own, into the same container.
    /// </summary>
    public sealed class ServerExecutionContextsConfiguration : FenterixBootstrapperConfigurationBase
    {
        private readonly ModuleExecutionContext[] _contexts;

        public ServerExecutionContextsConfiguration(params ModuleExecutionContext[] contexts) => _contexts = contexts;

        public override void InitializeModules(QuaraRix container)
        {
            var server = container.Resolve<IExecutionContext>();
            foreach (var context in _contexts)
            {
                container.RegisterSingletonInstance<IExecutionContext>(new OtherExecutionContext(context, server.ModuleFilter));
                new BootstrapperApiConfiguration().InitializeModules(container);
            }

            container.RegisterSingletonInstance(server);
        }

        private sealed class OtherExecutionContext : IExecutionContext
        {
            public OtherExecutionContext(ModuleExecutionContext executionContext, ModuleFilter moduleFilter)
            {
                ExecutionContext = executionContext;
                ModuleFilter = moduleFilter;
            }

            public ModuleExecutionContext ExecutionContext { get; }

            public ModuleFilter ModuleFilter { get; }
        }
    }
}
