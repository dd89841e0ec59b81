using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// A program whose facade stubs name other execution contexts than its own: loads the stubs of each of those
    /// contexts as the API configuration loads the stubs of the program's, into the same container; the program's
    /// execution context stays the container's.
    /// </summary>
    public class BootstrapperOtherContextsApiConfiguration : FenterixBootstrapperConfigurationBase
    {
        public BootstrapperOtherContextsApiConfiguration(params ModuleExecutionContext[] contexts) => Contexts = contexts;

        public ModuleExecutionContext[] Contexts { get; }

        public override void InitializeModules(IFenterixContainer container)
        {
            var program = container.Resolve<IExecutionContext>();
            foreach (var context in Contexts)
            {
                container.RegisterSingletonInstance<IExecutionContext>(new OtherExecutionContext(context, program.ModuleFilter));
                new BootstrapperApiConfiguration().InitializeModules(container);
            }

            container.RegisterSingletonInstance(program);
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
