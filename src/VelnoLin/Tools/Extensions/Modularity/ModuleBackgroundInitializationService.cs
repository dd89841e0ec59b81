/*
 * Starts application modules on a background task after checking their load order up front.
 * Registrations are grouped by LoadOrder into ModuleLoadGeneration objects, with the lowest order
 * first and a null order last. Within each generation, modules are linked to one another and
 * wrapped in ModuleCircularDependencyHandler instances. The generations are then run one after
 * another off the calling thread. The internal per-handler methods apply a single phase, such as
 * PreInitialize or Startup, to each stage that a handler holds.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Initialize returns before any module has run; callers learn the outcome only through
    /// RaiseInitializationReady or RaiseInitializationError.
    /// </summary>
    public class ModuleBackgroundInitializationService : ModuleInitializationService
    {
        private int _loadPackageSize;

        /// <summary>
        /// Captured in Initialize on the calling thread, so that continuations and generations can
        /// post work back to that thread's synchronization context if it has one.
        /// </summary>
        private TaskScheduler _scheduler;

        public override void Initialize(IFenterixContainer container)
        {
            Logger.Info("Initializing application modules...");

            var moduleLoadGenerations = new List<ModuleLoadGeneration>();
            var lockObject = LockObject;

            lock (lockObject)
            {
                // A null LoadOrder becomes int.MaxValue for sorting, so groups with orders 2, null
                // and 1 run in the order 1, 2, null.
                foreach (var registration in from r in Registrations
                                             group r by r.LoadOrder into g
                                             orderby (g.Key ?? int.MaxValue)
                                             select g)
                {
                    var generation = new ModuleLoadGeneration(registration.Key ?? int.MaxValue, Logger, _loadPackageSize);
                    var moduleLoadHelpers = (from r in registration select new ModuleLoadHelper(r)).ToList();

                    // Links are made only within one LoadOrder group, and each helper is also
                    // offered to itself.
                    foreach (var moduleLoadHelper in moduleLoadHelpers)
                    {
                        foreach (var otherModuleLoadHelper in moduleLoadHelpers)
                        {
                            moduleLoadHelper.Link(otherModuleLoadHelper);
                        }
                    }

                    foreach (var moduleLoadHelper in moduleLoadHelpers)
                    {
                        // Only helpers with no children start a handler, and AddDependencies
                        // gathers the rest of that helper's chain into it.
                        if (moduleLoadHelper.Children.Count != 0)
                            continue;

                        var mcdHandler = new ModuleCircularDependencyHandler();
                        moduleLoadHelper.AddDependencies(mcdHandler);
                        generation.ModuleCircularDependencyHandlers.Add(mcdHandler);
                    }

                    moduleLoadGenerations.Add(generation);
                }
            }

            // Every generation is checked before the background task starts, so a failing check
            // throws on the caller's thread and no module has run yet.
            foreach (var moduleLoadGeneration in moduleLoadGenerations)
            {
                moduleLoadGeneration.Check();
            }

            // This pass also throws synchronously, before any module runs.
            foreach (var stage in Registrations)
            {
                CheckDependencies(stage);
            }

            // Without a synchronization context, for example in a console or test host,
            // TaskScheduler.Default is used instead.
            _scheduler = SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext()
                : TaskScheduler.Default;

            // Generations run strictly one after another inside this task. An exception stops the
            // remaining generations and skips RaiseInitializationReady.
            Task.Run(() =>
            {
                using (Performance.Measure("Initialization of all Modules"))
                {
                    foreach (var moduleLoadGeneration in moduleLoadGenerations)
                    {
                        moduleLoadGeneration.Initialize(container, _scheduler, this);
                    }
                }

                RaiseInitializationReady();
            }, CancellationToken.None).ContinueWith(t =>
            {
                if (t.Exception == null)
                {
                    return;
                }

                RaiseInitializationError(t.Exception);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _scheduler);
        }

        /// <summary>
        /// Each of these per-handler methods applies one phase to the handler's stages in the order
        /// of its Stages collection.
        /// </summary>
        internal void PreInitialize(ModuleCircularDependencyHandler mcdHandler, IFenterixContainer container)
        {
            foreach (var stage in mcdHandler.Stages)
            {
                PreInitialize(stage, container);
            }
        }

        internal void MergeResourceDictionaries(ModuleCircularDependencyHandler mcdHandler)
        {
            foreach (var stage in mcdHandler.Stages)
            {
                MergeResourceDictionaries(stage);
            }
        }

        internal void Initialize(ModuleCircularDependencyHandler mcdHandler, IFenterixContainer container)
        {
            foreach (var stage in mcdHandler.Stages)
            {
                Initialize(stage, container);
            }
        }

        internal void PostInitialize(ModuleCircularDependencyHandler mcdHandler, IFenterixContainer container)
        {
            foreach (var stage in mcdHandler.Stages)
            {
                PostInitialize(stage, container);
            }
        }

        internal void Startup(ModuleCircularDependencyHandler mcdHandler, IFenterixContainer container)
        {
            foreach (var stage in mcdHandler.Stages)
            {
                Startup(stage, container);
            }
        }

        /// <summary>
        /// A dependency whose module name matches no registration is skipped. If either LoadOrder
        /// is null, the comparison is skipped as well. For example, if module A has LoadOrder 1 and
        /// depends on module B with LoadOrder 3, this throws, because B would load after A.
        /// </summary>
        private void CheckDependencies(StageRegistration stage)
        {
            if (stage == null)
            {
                throw new ArgumentNullException("stage");
            }

            foreach (var dependency in stage.Dependencies)
            {
                var dependentStage = Registrations.FirstOrDefault(s => s.ModuleName == dependency);

                if (dependentStage == null)
                {
                    continue;
                }

                var dependentLoadOrder = dependentStage.LoadOrder;
                var stageLoadOrder = stage.LoadOrder;

                if (dependentLoadOrder != null && stageLoadOrder != null && dependentLoadOrder > stageLoadOrder)
                {
                    throw new InvalidOperationException(
                        $"The module {stage.ModuleName} depends from Module {dependentStage.ModuleName}. But the LoadOrder {dependentStage.LoadOrder} of {dependentStage.ModuleName} is higher than the LoadOrder {stage.LoadOrder} of the dependent module.");
                }
            }
        }

        /// <summary>
        /// A stage without a merge callback is simply passed over.
        /// </summary>
        private void MergeResourceDictionaries(StageRegistration stage)
        {
            var action = stage.OnMergeResourceDictionaries;

            if (action == null)
            {
                return;
            }

            action();
        }

        private void PreInitialize(StageRegistration stage, IFenterixContainer container)
        {
            Init(s => s.OnPreInitialization, "PreInitialization", container, stage);
        }

        private void Initialize(StageRegistration stage, IFenterixContainer container)
        {
            Init(s => s.OnInitialization, "Initialization", container, stage);
        }

        private void PostInitialize(StageRegistration stage, IFenterixContainer container)
        {
            Init(s => s.OnPostInitialization, "PostInitialization", container, stage);
        }

        /// <summary>
        /// Readiness of the module is raised only after its StartUp callback has returned. If the
        /// callback throws, the event is not raised.
        /// </summary>
        private void Startup(StageRegistration stage, IFenterixContainer container)
        {
            Init(s => s.OnStartUp, "StartUp", container, stage);
            RaiseModuleInitializationReady(stage.ModuleName);
        }
    }
}
