/*
 * Runs the eraser plugins on a schedule and keeps their persisted settings in step with the
 * plugins that are currently loaded. RefreshRepository instantiates any plugin factory it has not
 * seen yet, merges new defaults into the overview and saves it. A per-minute scheduler checks the
 * activation settings and queues one Erase call per eraser. RunNow queues a single category at
 * once. All access to the overview and plugin map goes through _lock, while the erasing itself
 * runs later on the queue runner's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.ServerPlugins;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.RawDataEraser.ServiceContracts;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
  public class RawDataEraserService : IRawDataEraserService
  {
    private readonly RawDataEraserConfigurationStore _rawDataEraserConfigurationStore;
    private readonly IQueueRunner _queueRunner;
    private readonly FactoryRepository _factoryRepository;
    private readonly IntervalScheduler _intervalScheduler;
    /// <summary>
    /// One instance per eraser Guid. Entries are only ever added, so a plugin is created once and
    /// reused.
    /// </summary>
    private readonly IDictionary<Guid, IRawDataEraser> _allPlugins;
    private readonly ILogger _logger;
    /// <summary>
    /// Loaded from the store at construction and replaced on each UpdateSettings. RefreshRepository
    /// also rewrites its EraserSettings in place.
    /// </summary>
    private EraserOverviewDatagram _currentOverview;
    /// <summary>
    /// C# locks are re-entrant, so the nested locking done through GetCurrentSettings and
    /// UpdateSettings on the same thread does not deadlock.
    /// </summary>
    private readonly object _lock = new object();

    public RawDataEraserService(RawDataEraserConfigurationStore rawDataEraserConfigurationStore, FactoryRepository factoryRepository, IQueueRunner queueRunner, ILoggerService loggerService)
    {
      _rawDataEraserConfigurationStore = rawDataEraserConfigurationStore;
      _factoryRepository = factoryRepository;
      _queueRunner = queueRunner;
      _logger = loggerService.GetLogger(GetType());


      // EvaluateCurrentConfiguration is handed to an IntervalScheduler built with
      // TimeBoundary.EveryMinute.
      _intervalScheduler = new IntervalScheduler(TimeBoundary.EveryMinute, EvaluateCurrentConfiguration);
      _intervalScheduler.Start(new TimeSpan(0, 5, 0));
      _currentOverview = _rawDataEraserConfigurationStore.Read();
      _allPlugins = new Dictionary<Guid, IRawDataEraser>();
    }

    public EraserOverviewDatagram GetCurrentSettings()
    {
      lock (_lock)
      {
        // Each settings read first picks up new plugins, so callers see an entry for every eraser
        // known so far.
        RefreshRepository();
        return _currentOverview;
      }
    }

    internal void RefreshRepository()
    {
      // Nothing changes unless the factory repository reports that its content changed.
      if (_factoryRepository.Refresh())
      {
        // Factories whose Guid is already in _allPlugins are skipped, so existing instances and
        // their state survive a refresh.
        foreach (var tuple in _factoryRepository.ResolveAll<IRawDataEraser>().Where(it => !_allPlugins.ContainsKey(it.Item1)))
        {
          _allPlugins.Add(tuple.Item1,tuple.Item2());
        }

        AdaptSettingsToCurrentPlugins();
        // The merged overview is written back to disk so that newly added default entries persist.
        UpdateSettings(_currentOverview);
      }
    }

    public void UpdateSettings(EraserOverviewDatagram eraserOverviewDatagram)
    {
      lock (_lock)
      {
        _rawDataEraserConfigurationStore.Overwrite(eraserOverviewDatagram);
        _currentOverview = eraserOverviewDatagram;
      }
    }

    public void RunNow(RawDataCategoryDatagram rawDataEraserConfiguration)
    {
      lock (_lock)
      {
        // The single category is wrapped as a one-element parameter list, which is the shape Erase
        // expects.
        var categoryEraseParameters = new[] { rawDataEraserConfiguration.ToEraseParameters() }.ToList();
        var possibleEraser = GetEraserGuidByCategoryGuid(rawDataEraserConfiguration.Guid);
        // A category that no eraser lists leaves the eraser Guid null, and then nothing is queued.
        if  (possibleEraser.HasValue)
          AddActiveItems(new [] { new EraseJob()
          {
            EraserGuid = possibleEraser.Value,
            RawDataCategories = categoryEraseParameters
          }});
      }
    }

    private Guid? GetEraserGuidByCategoryGuid(Guid categoryGuid)
    {
      // SingleOrDefault throws if two erasers list the same category Guid, and it returns null if
      // none does.
      var dataCategoryParameter = _currentOverview.EraserSettings.SingleOrDefault(it => it.RawDataCategories.Select(cat => cat.Guid).Contains(categoryGuid));
      if (dataCategoryParameter != null)
        return dataCategoryParameter.Guid;
      return null;
    }

    private void EvaluateCurrentConfiguration()
    {
      lock (_lock)
      {
        // Goes through GetCurrentSettings so that a scheduled run also refreshes the plugin set
        // first.
        var overview = GetCurrentSettings();
        // Returns early unless both the day and the minute of the activation settings match now.
        if (!Utils.ShouldActivateNow(overview.ActivationSettings))
          return;
        AddActiveItems(overview.EraserSettings.Select(MappingExtensions.ToEraseJob));
      }
    }

    /// <summary>
    /// Jobs only enqueue work; the queued Erase calls run later on the queue runner's thread,
    /// outside _lock.
    /// </summary>
    private void AddActiveItems(IEnumerable<EraseJob> eraseJobs)
    {
      foreach (var job in eraseJobs)
      {
        // A job for an eraser Guid that is not loaded is skipped without a log entry.
        if(_allPlugins.ContainsKey(job.EraserGuid))
        {
          // The eraser and categories are copied into locals so that each queued closure holds its
          // own job's values.
          var currentEraser = _allPlugins[job.EraserGuid];
          var currentCategories = job.RawDataCategories;
          _queueRunner.AddWorkItem(()=>
            {
              _logger.InfoFormat("Invoking 'Erase' of RawDataEraser plugin {0} (type: {1})", currentEraser.GetDescription().Title, currentEraser.GetType().Name);
              currentEraser.Erase(currentCategories);
            });

        }

      }
    }

    /// <summary>
    /// Rebuilds EraserSettings with exactly one entry per loaded plugin. Stored entries are kept as
    /// they are, new plugins get default entries, and entries for Guids with no loaded plugin are
    /// dropped.
    /// </summary>
    private void AdaptSettingsToCurrentPlugins()
    {
      // ToDictionary throws if the stored settings contain the same eraser Guid twice.
      var storedErasers = _currentOverview.EraserSettings.ToDictionary(key => key.Guid, value => value);
      var allErasers = _allPlugins.Select(it => GetStoredOrFreshSettings(it, storedErasers)).ToList();
      _currentOverview.EraserSettings = allErasers;

    }

    private static EraserDatagram GetStoredOrFreshSettings(KeyValuePair<Guid, IRawDataEraser> eraser, IReadOnlyDictionary<Guid, EraserDatagram> storedSettings)
    {
      // For a plugin with no stored entry, its own description is turned into a default datagram.
      if (!storedSettings.ContainsKey(eraser.Key))
        return eraser.Value.GetDescription().ToDatagram();
      return storedSettings[eraser.Key];
    }
  }
}
