using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Runs the stages that the modules registered, stage by stage over all modules: every module's resources are
    /// merged, then every module is pre-initialized (it registers its types), initialized, post-initialized and
    /// started, so that a stage may use what any module did in the stages before. Within a stage the modules run in
    /// ascending load order (none given sorts last) and otherwise in the order they registered, which the module
    /// manager makes the order of their dependencies.
    /// </summary>
    public class ModuleInitializationService : IModuleInitializationService
    {
        private readonly List<StageRegistration> _registrations = new List<StageRegistration>();
        private readonly HashSet<string> _loadedModules = new HashSet<string>();

        public ModuleInitializationService()
        {
            Logger = LoggerService.GetInstance().GetLogger(GetType());
        }

        public event EventHandler<InitializationReadyEventArgs> ModuleInitializationReady;

        public event EventHandler<EventArgs> InitializationReady;

        public event EventHandler<InitializationErrorEventArgs> InitializationError;

        protected ILogger Logger { get; }

        protected object LockObject { get; } = new object();

        protected IEnumerable<StageRegistration> Registrations => _registrations;

        /// <summary>
        /// A failing stage stops the initialization: the error is raised and thrown to the caller.
        /// </summary>
        public virtual void Initialize(IFenterixContainer container)
        {
            Logger.Info("Initializing application modules...");

            List<StageRegistration> stages;
            lock (LockObject)
            {
                stages = _registrations.OrderBy(r => r.LoadOrder ?? int.MaxValue).ToList();
            }

            try
            {
                using (Performance.Measure("Initialization of all Modules"))
                {
                    stages.ForEach(stage => stage.OnMergeResourceDictionaries?.Invoke());
                    stages.ForEach(stage => Init(s => s.OnPreInitialization, "PreInitialization", container, stage));
                    stages.ForEach(stage => Init(s => s.OnInitialization, "Initialization", container, stage));
                    stages.ForEach(stage => Init(s => s.OnPostInitialization, "PostInitialization", container, stage));
                    stages.ForEach(stage =>
                    {
                        Init(s => s.OnStartUp, "StartUp", container, stage);
                        RaiseModuleInitializationReady(stage.ModuleName);
                    });
                }
            }
            catch (Exception exception)
            {
                RaiseInitializationError(exception);
                throw;
            }

            RaiseInitializationReady();
        }

        public void RegisterForStage(Type moduleType, string moduleName, int? loadOrder, bool isLegacy, IEnumerable<string> dependsOn, Action onMergeDictionaries = null, Action<IFenterixContainer> onPreInitialization = null, Action<IFenterixContainer> onInitialization = null, Action<IFenterixContainer> onPostInitialization = null, Action<IFenterixContainer> onStartUp = null, Action onShutdown = null)
        {
            var registration = new StageRegistration(moduleType, moduleName, loadOrder, isLegacy, dependsOn)
            {
                OnMergeResourceDictionaries = onMergeDictionaries,
                OnPreInitialization = onPreInitialization,
                OnInitialization = onInitialization,
                OnPostInitialization = onPostInitialization,
                OnStartUp = onStartUp,
                OnShutdown = onShutdown
            };

            lock (LockObject)
            {
                _registrations.Add(registration);
            }
        }

        /// <summary>
        /// A registration that is no module of the catalog (e.g. a facade stub): named after its type, with no load
        /// order, so that it runs after the modules in each stage.
        /// </summary>
        public void RegisterForStage(Type moduleType, Action onMergeDictionaries = null, Action<IFenterixContainer> onPreInitialization = null, Action<IFenterixContainer> onInitialization = null, Action<IFenterixContainer> onPostInitialization = null, Action<IFenterixContainer> onStartUp = null, Action onShutdown = null)
        {
            RegisterForStage(moduleType, moduleType.FullName, null, false, Enumerable.Empty<string>(), onMergeDictionaries, onPreInitialization, onInitialization, onPostInitialization, onStartUp, onShutdown);
        }

        public void ClearRegistrations()
        {
            lock (LockObject)
            {
                _registrations.Clear();
            }
        }

        public bool IsModuleLoaded(string moduleName)
        {
            lock (LockObject)
            {
                return _loadedModules.Contains(moduleName);
            }
        }

        /// <summary>
        /// Runs the shutdown callbacks, the last registered first; a failing one is logged and the others still run.
        /// </summary>
        public void Shutdown()
        {
            List<StageRegistration> stages;
            lock (LockObject)
            {
                stages = Enumerable.Reverse(_registrations).Where(r => r.OnShutdown != null).ToList();
            }

            foreach (var stage in stages)
            {
                try
                {
                    stage.OnShutdown();
                }
                catch (Exception exception)
                {
                    Logger.Error($"Shutdown of module {stage.ModuleName} failed.", exception);
                }
            }
        }

        /// <summary>
        /// Runs one stage callback of a module; its failure is thrown as the module's initialization error.
        /// </summary>
        protected void Init(Func<StageRegistration, Action<IFenterixContainer>> selectStage, string stageName, IFenterixContainer container, StageRegistration stage)
        {
            var action = selectStage(stage);
            if (action == null)
            {
                return;
            }

            Logger.Debug($"{stageName} of module {stage.ModuleName}");
            try
            {
                using (Performance.Measure($"{stageName} of module {stage.ModuleName}"))
                {
                    action(container);
                }
            }
            catch (Exception exception)
            {
                throw new FenterixModuleInitializeException(stage.ModuleName, stage.ModuleType?.Assembly.FullName ?? string.Empty, $"{stageName} failed: {exception.Message}", exception);
            }
        }

        protected void RaiseModuleInitializationReady(string moduleName)
        {
            lock (LockObject)
            {
                _loadedModules.Add(moduleName);
            }

            ModuleInitializationReady?.Invoke(this, new InitializationReadyEventArgs(moduleName));
        }

        protected void RaiseInitializationReady()
        {
            Logger.Info("All application modules are initialized.");
            InitializationReady?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseInitializationError(Exception exception)
        {
            Logger.Error("Initializing the application modules failed.", exception);
            InitializationError?.Invoke(this, new InitializationErrorEventArgs(exception));
        }
    }
}
