/*
 * Hosts the raw data eraser as a single-instance WCF service and builds the whole runtime setup in
 * its constructor. It creates the settings and plugin folders on the media share and a local
 * plugin folder under the temp path. It sets up a plugin repository and a factory repository that
 * can supply IRawDataEraserContext objects to plugin factories. It then starts a named queue
 * runner and creates RawDataEraserService. Service calls pass straight through to that service,
 * and the two shutdown hooks stop the queue runner in two steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.ServerPlugins;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.RawDataEraser.ServiceContracts;
using Evvovik.RawDataEraser.ServiceImplementation.Internal.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
  /// <summary>
  /// InstanceContextMode.Single makes WCF use this one instance for all calls, so the constructor's
  /// setup runs once.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  internal class RawDataEraserServiceHost : IRawDataEraserService, ISupportShutdown
  {
    private readonly RawDataEraserService _implementation;
    private readonly QueueRunner _queueRunner;

    public RawDataEraserServiceHost(Func<RawDataEraserContext> rawDataEraserContextFactory, ILoggerService loggerService, IMediaShare mediaShare)
    {
      var eraserServiceBasePath = Path.Combine(mediaShare.UncPath, "RawDataEraser");
      // CreateDirectory does nothing if the folder already exists, so restarts are harmless.
      Directory.CreateDirectory(eraserServiceBasePath);
      var rawDataEraserConfigurationStore = new RawDataEraserConfigurationStore(eraserServiceBasePath);

      var mediaSharePluginBasePath = Path.Combine(mediaShare.UncPath, "Plugins");
      Directory.CreateDirectory(mediaSharePluginBasePath);

      var localPluginBasePath = Path.Combine(Path.GetTempPath(), "SidexisServerPlugins", "RawDataEraser");
      Directory.CreateDirectory(localPluginBasePath);
      // Only factories implementing IRawDataEraserPluginFactory are picked up from the plugin
      // folders.
      var factoryTypes = new[] { typeof(IRawDataEraserPluginFactory) };
      var pluginRepository = new PluginRepository(loggerService, mediaSharePluginBasePath, localPluginBasePath, factoryTypes);
      // Started before FactoryRepository is built on top of it.
      pluginRepository.Startup();
      // When a plugin needs an IRawDataEraserContext, the injected factory delegate creates it.
      var objectFactories = new Dictionary<Type, Func<object>>
                              {
                                {typeof (IRawDataEraserContext),rawDataEraserContextFactory}
                              };

      var factoryRepository = new FactoryRepository(pluginRepository, factoryTypes, objectFactories, loggerService.GetLogger(typeof(FactoryRepository)));


      _queueRunner = new QueueRunner();
      // The runner is started before the service exists, because the service queues work onto it.
      _queueRunner.Start("RawDataEraserWorker");

      _implementation = new RawDataEraserService(rawDataEraserConfigurationStore, factoryRepository, _queueRunner, loggerService);
      // Loads the plugins right away, so settings contain every eraser before the first client
      // call.
      _implementation.RefreshRepository();
    }

    public EraserOverviewDatagram GetCurrentSettings()
    {
      return _implementation.GetCurrentSettings();
    }

    public void UpdateSettings(EraserOverviewDatagram eraserOverviewDatagram)
    {
      _implementation.UpdateSettings(eraserOverviewDatagram);
    }

    public void RunNow(RawDataCategoryDatagram rawDataEraserConfigurations)
    {
      _implementation.RunNow(rawDataEraserConfigurations);
    }

    public void BeginStopNotificationAndEvents()
    {
      // Signals the queue runner to stop; EndStopNotificationAndEvents then waits until it has
      // finished.
      _queueRunner.TriggerShutdown();
    }

    public void EndStopNotificationAndEvents()
    {
      _queueRunner.WaitForShutdownCompletion();
    }
  }
}
