/*
 * Initializes the modules of one load priority, held as circular dependency handlers, in
 * fixed-size batches. The handlers in a batch start together, and each batch must finish before
 * the next one starts. Each handler goes through the same steps in order: merge resource
 * dictionaries, pre-initialize, initialize, post-initialize and startup. Legacy handlers run all
 * of these steps in one task on the caller's scheduler. Other handlers run only the first and last
 * steps there. Check is separate from Initialize and runs each handler's own Check.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Holds the handlers that share one load priority; callers add to the list directly.
    /// </summary>
    internal class ModuleLoadGeneration
    {
        private ILogger _logger;
        private int _loadPackageSize;

        internal ModuleLoadGeneration(int loadPriority, ILogger logger, int loadPackageSize)
        {
            LoadPriority = loadPriority;
            _logger = logger;
            _loadPackageSize = loadPackageSize;
            ModuleCircularDependencyHandlers = new List<ModuleCircularDependencyHandler>();
        }

        internal int LoadPriority { get; }
        internal IList<ModuleCircularDependencyHandler> ModuleCircularDependencyHandlers { get; }

        internal void Check()
        {
            foreach (var mcd in ModuleCircularDependencyHandlers)
                mcd.Check();
        }

        internal void Initialize(IFenterixContainer container, TaskScheduler scheduler, ModuleBackgroundInitializationService initializationSvc)
        {
            // Batches of four; for example, ten handlers give batches of 4, 4 and 2, and no
            // handlers give no batches.
            foreach (var packages in GetModuleCircularDependencyHandlerPackages(4))
            {
                var tasks = new List<Task>();
                foreach (var mcdHandler in packages)
                    tasks.Add(Task.Run(() => Initialize(container, mcdHandler, scheduler, initializationSvc).Wait()));

                // A fault in any handler makes WaitAll throw, so no later batch starts.
                Task.WaitAll(tasks.ToArray());
            }
        }

        /// <summary>
        /// Splits the handlers into consecutive chunks of packageSize, keeping their list order;
        /// the last chunk holds the remainder.
        /// </summary>
        private List<List<ModuleCircularDependencyHandler>> GetModuleCircularDependencyHandlerPackages(int packageSize)
        {
            var packages = new List<List<ModuleCircularDependencyHandler>>();
            var n = 0;
            List<ModuleCircularDependencyHandler> package = null;
            foreach (var mcdHandler in ModuleCircularDependencyHandlers)
            {
                // A fresh chunk starts after each full one, because n is reset to zero.
                if (n == 0)
                    package = new List<ModuleCircularDependencyHandler>();

                package.Add(mcdHandler);
                n++;

                if (n == packageSize)
                {
                    packages.Add(package);
                    n = 0;
                }
            }
            // Adds a partial final chunk; without this the trailing handlers would be lost.
            if (n != 0)
                packages.Add(package);

            return packages;
        }

        /// <summary>
        /// Returns a task that completes when the handler's last step ends; faults carry through
        /// the chain to the caller's Wait.
        /// </summary>
        private Task Initialize(IFenterixContainer container, ModuleCircularDependencyHandler mcdHandler, TaskScheduler scheduler, ModuleBackgroundInitializationService initializationSvc)
        {
            Task task = null;
            if (mcdHandler.IsLegacy)
            {
                task = Task.Factory.StartNew(() =>
                    {
                        initializationSvc.MergeResourceDictionaries(mcdHandler);
                        initializationSvc.PreInitialize(mcdHandler, container);
                        initializationSvc.Initialize(mcdHandler, container);
                        initializationSvc.PostInitialize(mcdHandler, container);
                        initializationSvc.Startup(mcdHandler, container);
                    },
                    CancellationToken.None, TaskCreationOptions.None, scheduler);
            }
            else
            {
                // These continuations run even when the previous task faulted, so each one
                // rethrows that fault itself to stop the later steps.
                task = Task.Factory.StartNew(() => initializationSvc.MergeResourceDictionaries(mcdHandler), 
                    CancellationToken.None, TaskCreationOptions.None, scheduler)
                    .ContinueWith(t =>
                    {
                        if (t.Status == TaskStatus.Faulted)
                            throw t.Exception;

                        // This continuation is given no scheduler, so it runs on the one current
                        // when it is set up, which inside Task.Run is the thread pool.
                        initializationSvc.PreInitialize(mcdHandler, container);
                        initializationSvc.Initialize(mcdHandler, container);
                        initializationSvc.PostInitialize(mcdHandler, container);
                    })
                    .ContinueWith(t => 
                    {
                        if (t.Status == TaskStatus.Faulted)
                            throw t.Exception;

                        // Startup runs on the supplied scheduler again, after the three
                        // initialization steps.
                        initializationSvc.Startup(mcdHandler, container);
                    }, 
                        CancellationToken.None, TaskContinuationOptions.None, scheduler);
            }

            return task;
        }

    }
}
