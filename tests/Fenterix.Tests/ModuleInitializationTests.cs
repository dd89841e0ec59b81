using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using VelnoLin;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// A module of the tests that writes its stages to <see cref="ModuleInitializationTests.Log"/>.
    /// </summary>
    public abstract class LoggingTestModule : FenterixModuleBase
    {
        private string Name => GetType().Name;

        public override void OnPreInitialization(IFenterixContainer container) => ModuleInitializationTests.Log.Add(Name + ".PreInitialization");

        public override void OnInitialization(IFenterixContainer container) => ModuleInitializationTests.Log.Add(Name + ".Initialization");

        public override void OnPostInitialization(IFenterixContainer container) => ModuleInitializationTests.Log.Add(Name + ".PostInitialization");

        public override void OnStartUp(IFenterixContainer container) => ModuleInitializationTests.Log.Add(Name + ".StartUp");
    }

    // Listed before the module it depends on, which must still run first.
    [FenterixModule(ModuleName = "Init.Viewer", IncludeInRoles = "NonVisual", DependsOn = new[] { "Init.Data" })]
    public class ViewerModule : LoggingTestModule
    {
    }

    [FenterixModule(ModuleName = "Init.Data", IncludeInRoles = "NonVisual")]
    public class DataModule : LoggingTestModule
    {
    }

    [FenterixModule(ModuleName = "Init.Broken", IncludeInRoles = "ServerOnly")]
    public class BrokenModule : LoggingTestModule
    {
        public override void OnInitialization(IFenterixContainer container) => throw new InvalidOperationException("no data");
    }

    [FenterixModule(ModuleName = "Init.AfterBroken", IncludeInRoles = "ServerOnly", DependsOn = new[] { "Init.Broken" })]
    public class AfterBrokenModule : LoggingTestModule
    {
    }

    public class ModuleInitializationTests
    {
        public static readonly List<string> Log = new List<string>();

        private class ProbingResult : IModuleProbingResult
        {
            public void AddWrongVersionedModule(MismatchingModule module)
            {
            }

            public IReadOnlyCollection<MismatchingModule> WrongVersionedModules => new MismatchingModule[0];
        }

        internal class TestExecutionContext : IExecutionContext
        {
            public ModuleExecutionContext ExecutionContext { get; set; }

            public ModuleFilter ModuleFilter { get; set; }
        }

        /// <summary>
        /// As the bootstrapper does: the catalog of a modules folder, and Prism's module manager that hands the
        /// modules to the module initializer, where they register their stages with the initialization service.
        /// </summary>
        private static ModuleInitializationService LoadModules(ModuleExecutionContext context, out FenterixModuleInitializer initializer, out IFenterixContainer container)
        {
            Log.Clear();
            var unity = new UnityContainer();
            container = new FenterixContainer(unity);
            var service = new ModuleInitializationService();
            container.RegisterSingletonInstance<IModuleInitializationService>(service);
            container.RegisterSingletonInstance<IFenterixModuleConfiguration, FenterixModuleConfiguration>();
            container.RegisterSingletonInstance<IExecutionContext>(new TestExecutionContext { ExecutionContext = context, ModuleFilter = ModuleFilter.CreateAndConfigureBySection() });
            container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());

            var tests = typeof(ModuleInitializationTests).Assembly;
            var moduleFolder = Path.Combine(Path.GetTempPath(), "FenterixModules", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(moduleFolder);
            try
            {
                File.Copy(tests.Location, Path.Combine(moduleFolder, Path.GetFileName(tests.Location)));
                var logger = LoggerService.GetInstance().GetLogger(typeof(ModuleInitializationTests));
                var catalog = new FenterixDirectoryModuleCatalog(moduleFolder, Path.GetFileName(tests.Location), context, logger, new ProbingResult(), ModuleFilter.CreateAndConfigureBySection(), null);
                var loggerFacade = new LoggerAdapter(logger);
                initializer = new FenterixModuleInitializer(new UnityServiceLocatorAdapter(unity), loggerFacade, container);
                new ModuleManager(initializer, catalog, loggerFacade).Run();
            }
            finally
            {
                Directory.Delete(moduleFolder, true);
            }

            return service;
        }

        [Fact]
        public void TheModulesOfACatalogRunStageByStageInTheOrderOfTheirDependencies()
        {
            var service = LoadModules(ModuleExecutionContext.NonVisual, out var initializer, out var container);
            var ready = new List<string>();
            service.ModuleInitializationReady += (sender, e) => ready.Add(e.ModuleName);

            service.Initialize(container);

            Assert.Empty(initializer.ModuleErrors);
            Assert.Equal(new[]
            {
                "DataModule.PreInitialization", "ViewerModule.PreInitialization",
                "DataModule.Initialization", "ViewerModule.Initialization",
                "DataModule.PostInitialization", "ViewerModule.PostInitialization",
                "DataModule.StartUp", "ViewerModule.StartUp"
            }, Log);
            Assert.Equal(new[] { "Init.Data", "Init.Viewer" }, ready);
            Assert.True(service.IsModuleLoaded("Init.Viewer"));
        }

        [Fact]
        public void AFailingStageStopsTheInitializationAndNamesItsModule()
        {
            var service = LoadModules(ModuleExecutionContext.ServerOnly, out _, out var container);
            Exception reported = null;
            service.InitializationError += (sender, e) => reported = e.Error;

            var exception = Assert.Throws<FenterixModuleInitializeException>(() => service.Initialize(container));

            Assert.Equal("Init.Broken", exception.ModuleName);
            Assert.IsType<InvalidOperationException>(exception.InnerException);
            Assert.Same(exception, reported);
            Assert.Equal(new[] { "BrokenModule.PreInitialization", "AfterBrokenModule.PreInitialization" }, Log);
            Assert.False(service.IsModuleLoaded("Init.Broken"));
        }
    }
}
