/*
 * Discovers facade stub types, resolves each one from the container and runs them in two phases:
 * every stub registers its components, then every stub initializes its facade consumers. Both
 * entry points first call LoadFacadeStubs, which fills the shared stub list once under a lock, so
 * later calls reuse the same resolved instances. Which stubs are kept depends on the execution
 * context resolved from the container: its module filter and its current ModuleExecutionContext.
 * In the async path, all registration tasks finish before any consumer initialization task starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Mono.Cecil;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;


namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    public class BootstrapperApiConfiguration : FenterixBootstrapperConfigurationBase
    {
        /// <summary>
        /// Kept in discovery order and shared by the sync and async paths.
        /// </summary>
        private List<FenterixFacadeStub> _facadeStubs;
        /// <summary>
        /// Set only after the list is filled, so an exception during scanning or resolving leaves
        /// it false and the next call rescans.
        /// </summary>
        private bool                _facadeStubsLoaded;
        /// <summary>
        /// Guards LoadFacadeStubs so concurrent callers neither scan twice nor clear the list while
        /// another caller is filling it.
        /// </summary>
        private object              _lockObject;


        public BootstrapperApiConfiguration()
            : base()
        {
            _facadeStubs       = new List<FenterixFacadeStub>();
            _facadeStubsLoaded = false;
            _lockObject        = new object();
        }


        public override void InitializeModules(IFenterixContainer container)
        {
            LoadFacadeStubs(container);

            // All registrations run before any consumer initialization, so every stub's
            // initialization runs after the registrations of all stubs.
            foreach (var facadeStub in _facadeStubs)
                facadeStub.RegisterComponents(container);

            foreach (var facadeStub in _facadeStubs)
                facadeStub.InitializeFacadeConsumers(container);
        }
        
        /// <summary>
        /// The task scheduler is passed only to consumer initialization; registration tasks do not
        /// receive it.
        /// </summary>
        public override Task InitializeModulesAsync(IFenterixContainer container, TaskScheduler taskScheduler)
        {
            LoadFacadeStubs(container);

            var tasks = new List<Task>();

            foreach (var facadeStub in _facadeStubs)
                tasks.Add(facadeStub.RegisterComponentsAsync(container));

            // Blocks the calling thread until every registration task ends; if any task faults,
            // Wait throws an AggregateException and no consumer initialization starts.
            Task.WhenAll(tasks).Wait(CancellationToken.None);

            tasks.Clear();
            
            foreach (var facadeStub in _facadeStubs)
                tasks.Add(facadeStub.InitializeFacadeConsumersAsync(container, taskScheduler));

            // The returned task faults if any consumer initialization task faults.
            return Task.WhenAll(tasks);
        }

        private static bool ShallApiBeLoaded(
            string    assemblyFileName, 
            object    moduleFilter)
        {
            // The filter arrives as object and is cast to ModuleFilter; any other type throws
            // InvalidCastException.
            var moduleFilterConfiguration = ((ModuleFilter)moduleFilter).GetConfiguration();

            switch (moduleFilterConfiguration.ModuleFilterMode)
            {
                case ModuleFilterMode.IncludeAllProbedModules:
                    return true;
                    
                case ModuleFilterMode.IncludeNamedModules:
                    // Names are compared without directory or extension, so "C:\app\X.Api.Y.dll"
                    // is matched as "X.Api.Y"; an empty name list loads nothing.
                    return moduleFilterConfiguration.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                    
                case ModuleFilterMode.ExcludeNamedModules:
                    // An empty name list here excludes nothing, so every probed API assembly
                    // passes.
                    return !moduleFilterConfiguration.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
               
                default: 
                    // Any mode value outside the three handled ones throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void LoadFacadeStubs(IFenterixContainer container)
        {
            lock (_lockObject)
            {
                if (_facadeStubsLoaded)
                {
                    return;
                }

                _facadeStubs.Clear();

                // Each attribute's first constructor argument is read as an array, and each
                // element's text goes through Enum.Parse, which throws ArgumentException for text
                // that names no ModuleExecutionContext member.
                var executionContext = container.Resolve<IExecutionContext>();

                // Scans the program folder and then its Shared subfolder for "*.Api.*.dll", then
                // this library itself. A
                // facade is kept only if the module filter allows its file name and one of its
                // attribute's first-argument values parses to the current ModuleExecutionContext.
                // Abstract types are dropped before the container resolves each one as an
                // FenterixFacadeStub.
                var facadeTypes = TypeFinderHelper.FindReflectedTypesWithAttribute(
                    new DirectoryInfo($"{Path.GetDirectoryName(this.GetType().Assembly.Location)}"),
                    false,
                    "*.Api.*.dll",
                    typeof(FenterixFacadeContextAttribute)).Concat(
                        TypeFinderHelper.FindReflectedTypesWithAttribute(
                            new DirectoryInfo($"{Path.GetDirectoryName(this.GetType().Assembly.Location)}" + @"\Shared"),
                            false,
                            "*.Api.*.dll",
                            typeof(FenterixFacadeContextAttribute))).Concat(
                        // All parts are built into one library: its own stubs stand beside the API assemblies.
                        TypeFinderHelper.FindReflectedTypesWithAttribute(
                            new DirectoryInfo($"{Path.GetDirectoryName(this.GetType().Assembly.Location)}"),
                            false,
                            Path.GetFileName(this.GetType().Assembly.Location),
                            typeof(FenterixFacadeContextAttribute))).Where(facade =>
                            ShallApiBeLoaded(facade.TypeDefinition.Assembly.FileName, executionContext.ModuleFilter) && ((CustomAttributeArgument[])facade.MatchAttribute.ConstructorArguments[0].Value).Any(customAttributeArgument =>
                                                     executionContext.ExecutionContext == (ModuleExecutionContext)Enum.Parse(typeof(ModuleExecutionContext), customAttributeArgument.Value.ToString())))
                        .Select(facade => facade.TypeDefinition.LoadReflectedType()).Where(type => !type.IsAbstract).ToList()
                        .Select(type => (FenterixFacadeStub)container.Resolve(type)).ToList();

                // Stubs were already resolved from the container inside the lock, so the list is
                // published only once every resolve has succeeded.
                _facadeStubs.AddRange(facadeTypes);
                _facadeStubsLoaded = true;
            }
        }
    }
}
