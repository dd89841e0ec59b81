/*
 * Registers the planning API's services in the container with their lifetimes, then finds client
 * modules on disk, lets each configure its own extension host, and puts off initializing those
 * hosts until a module initialization stage. RegisterComponents has to run before
 * InitializeFacadeConsumers, because the latter resolves FenterixExtensionHost and
 * IRuntimeRegistrar, which are registered here. The probing registrar passed to the constructor is
 * the only state shared between calls; it receives the directory of each module found.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Common;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Internal.Export;
using Evvovik.Api.Planning.V3.Internal.MediaManagement;
using Evvovik.Api.Planning.V3.Internal.Metadata;
using Evvovik.Api.Planning.V3.Internal.Other;
using Evvovik.Api.Planning.V3.Internal.Settings;
using Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement;
using Evvovik.Api.Planning.V3.Internal.Export.Custom;
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.Other;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Api.Planning.V3.Runtime.Settings;
using Evvovik.Api.Planning.V3.Runtime.Workspace;
using Evvovik.Api.Planning.V3.Internal.Export.ImageExport;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Api.Planning.V3.Internal.Framework
{
  [FenterixFacadeContext(ModuleExecutionContext.IoCFacadeConsumer, ModuleExecutionContext.PowershellExecution)]
  class PlanningFacadeStub : FenterixFacadeStub
  {
    #region ctor...
    /// <summary>
    /// The registrar is only stored here and is used in InitializeFacadeConsumers, which adds each
    /// distinct module directory to it.
    /// </summary>
    public PlanningFacadeStub(IProbingRegistrar probingRegistrar)
    {
      _probingRegistrar = probingRegistrar;
    }
    #endregion


    #region Implementation of IFacadeConsumer
    /// <summary>
    /// Each registration picks a lifetime: Singleton, Scoped or PerRequest. Registrations without a
    /// lifetime call get the container's default. SetRole lists the service types under which the
    /// registered type can be resolved.
    /// </summary>
    public override void RegisterComponents(IFenterixContainer container)
    {
      // PerRequest is what gives each module its own host in InitializeFacadeConsumers. As a
      // Singleton, every module would configure one shared host, and that host would be added to
      // the list and initialized once per module.
      container.Fluent(c => c.RegisterType<FenterixExtensionHost>()
                             .SetRole<IFenterixExtensionHost>()
                             .SetRole<FenterixExtensionHost>()
                             .PerRequest());

      container.Fluent(c => c.RegisterType<WorkspaceAndPhaseRegistrar>()
                             .SetRole<WorkspaceAndPhaseRegistrar>()
                             .SetRole<IWorkspaceAndPhaseRegistrar>()
                             .Singleton());

      container.Fluent(c => c.RegisterType<MediaRegistrar>()
                             .SetRole<MediaRegistrar>()
                             .SetRole<IMediaRegistrar>()
                             .Singleton());

      container.Fluent(c => c.RegisterType<ShellRegistrar>()
                             .SetRole<IShellRegistrar>()
                             .Singleton());

      container.Fluent(c=>c.RegisterType<ExportRegistrar>()
                             .SetRole<IExportRegistrar>()
                             .Singleton());

      container.Fluent(c => c.RegisterType<SettingsRegistrar>()
                             .SetRole<ISettingsRegistrar>()
                             .Singleton());

      container.Fluent(c => c.RegisterType<RuntimeRegistrar>()
                             .SetRole<IRuntimeRegistrar>()
                             .Singleton());

      // The wrapping workspace model is Scoped, while PrototypeWorkspaceModel further down is a
      // Singleton, so the two do not share a lifetime.
      container.Fluent(c => c.RegisterType<WrappingWorkspaceModel>()
                             .SetRole<WrappingWorkspaceModel>()
                             .SetRole<IWorkspaceHostStub>()
                             .Scoped());

      container.Fluent(c => c.RegisterType<MediaLockHelper>()
                             .Scoped());

      container.Fluent(c => c.RegisterType<PhaseBarLayoutHelper>()
                             .SetRole<IPhaseBarLayoutHelper>()
                             .Scoped());

      container.Fluent(c => c.RegisterType<SettingsService>()
                             .SetRole<ISettingsService>()
                             .SetRole<ISettingsGateway>()
                             .Scoped());

      container.Fluent(c => c.RegisterType<PrototypeWorkspaceModel>()
                             .SetRole<PrototypeWorkspaceModel>()
                             .SetRole<IWorkspaceScope>()
                             .Singleton());

      container.Fluent(c => c.RegisterType<WrappingExportPlugin>()
                             .Scoped());

      container.Fluent(c => c.RegisterType<WrappingImageExportProvider>()
                             .Singleton());

      container.Fluent(c=>c.RegisterType<PlanAndTreatWorkflowStep>()
                             .SetRole<IPlanAndTreatWorkflowStep>()
                             .SetRole<PlanAndTreatWorkflowStep>()
                             .Singleton());

      container.Fluent(c => c.RegisterType<StorageService>()
                             .SetRole<IStorageService>());

      container.Fluent(c => c.RegisterType<QueryService>()
                             .SetRole<IQueryService>());
      
      container.Fluent(c => c.RegisterType<QueryServiceWithLegacyData>()
                             .SetRole<IQueryServiceWithLegacyData>());

      container.Fluent(c => c.RegisterType<NavigationController>()
                             .SetRole<INavigationController>());

      container.Fluent(c => c.RegisterType<MediaFactoryWithoutLocks>()
                             .SetRole<IMediaFactory>());

      container.Fluent(c => c.RegisterType<MediaFactoryWithLocks>()
                             .SetRole<IMediaFactoryWithLocks>());

      container.Fluent(c => c.RegisterType<MediaAttacher>()
                             .SetRole<IMediaAttacher>());

      container.Fluent(c => c.RegisterType<UserInputController>()
                             .SetRole<IUserInputController>());

      container.Fluent(c => c.RegisterType<VolumeInfoSyncService>()
                             .SetRole<IVolumeInfoSyncService>());

      container.Fluent(c => c.RegisterType<VolumeHeaderDataCache>()
                             .Singleton());

      container.Fluent(c => c.RegisterType<SystemSettings>()
                             .SetRole<ISystemSettings>());

      // These factory lambdas capture the container and resolve ISiteManager and
      // IHipaaConfigurationGateway only when the lambda runs. Those services are not registered in
      // this method, so they must already be in the container by the time the info objects are
      // created.
      container.Fluent(c => c.Register(() => new LanguageInfo()));

      container.Fluent(c => c.Register(() => new SiteInfo(container.Resolve<VelnoLin.Business.SiteManagement.Contracts.ISiteManager>())));

      container.Fluent(c => c.Register(() => new DentalInfo(container.Resolve<VelnoLin.Business.SiteManagement.Contracts.ISiteManager>())));

      container.Fluent(c => c.Register(() => new HipaaInfo(container.Resolve<IHipaaConfigurationGateway>())));

      container.Fluent(c => c.RegisterType<ExportContext>()
                             .SetRole<IExportContext>());

      container.Fluent(c => c.RegisterType<WorkspaceContext>()
                             .SetRole<IWorkspaceContext>());

      container.Fluent(c => c.RegisterType<MediaContext>()
                             .SetRole<IMediaContext>());

    }

    public override void InitializeFacadeConsumers(IFenterixContainer container)
    {
      // The search starts one directory above the assembly's folder. For example, an assembly in
      // C:\App\Planning gives a search path of C:\App\Planning\..\, which is C:\App. That lets
      // modules in sibling folders be found.
      var currentPath = Path.GetDirectoryName(GetType().Assembly.Location);
      var searchPath = new DirectoryInfo(currentPath + @"\..\");
      // Only types assignable to IApiClientModule in files matching *Module.dll are kept. ToList
      // loads every type once, so the lists built below all use the same loaded types.
      var facadeConsumers = TypeFinderHelper.FindReflectedTypes(searchPath,
                                                                true,
                                                                "*Module.dll",
                                                                typeof (IApiClientModule)).Select(it => it.LoadReflectedType()).ToList();
      // Distinct adds each directory only once, even when several modules sit in the same folder.
      var probePathes = facadeConsumers.Select(it => Path.GetDirectoryName(it.Assembly.Location)).Distinct().ToList();
      foreach (var p in probePathes)
        _probingRegistrar.AddProbingPath(p);

      var extensionHosts = new List<FenterixExtensionHost>();
      // For each module, ConfigureProbingPaths runs before Configure, and both run before any host
      // is initialized.
      foreach (var t in facadeConsumers)
      {
        // The cast holds because every type was found as an IApiClientModule.
        var facadeConsumer = (IApiClientModule)container.Resolve(t);
        // FenterixExtensionHost is registered PerRequest, so every module gets its own host. The list
        // keeps each host so that it can be initialized later, after every module has been
        // configured.
        var extensionHost = container.Resolve<FenterixExtensionHost>();
        // IRuntimeRegistrar is registered as a Singleton, so every module adds its probing paths
        // to the same registrar.
        var runtimeRegistrar = container.Resolve<IRuntimeRegistrar>();
        extensionHosts.Add(extensionHost);
        facadeConsumer.ConfigureProbingPaths(runtimeRegistrar);
        facadeConsumer.Configure(extensionHost);
      }

      // The callback does not run here; it runs when the initialization service runs the stage
      // registered under this type. It captures the list, so hosts are initialized in the order
      // their modules were found. If no modules were found, the callback does nothing.
      container.Resolve<IModuleInitializationService>()
               .RegisterForStage(GetType(), null, c =>
                                            {
                                              foreach (var host in extensionHosts)
                                                host.Initialize();
                                            });
    }
    #endregion


    #region Members
    /// <summary>
    /// Set once in the constructor and never reassigned.
    /// </summary>
    readonly IProbingRegistrar _probingRegistrar;
    #endregion
  }
}
