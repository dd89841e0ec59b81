using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Evvovik.Acquisition.SidexisServer.DTOs;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.EO2RawDataEraser;
using Evvovik.RawDataEraser.Client;
using Evvovik.RawDataEraser.ServiceImplementation;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.ServerPlugins;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The EO2 raw-data eraser plug-in as the eraser service runs it: the service's factory call hands in the
    /// host facades (here in memory; the service wraps the patient manager, the media summaries and the
    /// key value store), then Erase runs with the category parameters of the settings.
    /// </summary>
    public class RawDataEraserTests
    {
        private static readonly Guid Category = Guid.Parse("F548491C-85EE-42F7-86B3-DD452F7590A8");
        private const string Path = "Evvovik.Acquisition.SidexisServer.DTOs.RawImageDTO";
        private static readonly DateTime Now = new DateTime(2020, 6, 1, 12, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void ExpiredScanLosesItsRawDataAndItsRecordWhileOthersStay()
        {
            var host = new Host();
            var old = host.AddScan(Now.AddDays(-31), new RawImageDTO(1), new byte[] { 1 }, new byte[] { 2 });
            var young = host.AddScan(Now.AddDays(-29), new RawImageDTO(1), new byte[] { 3 });
            var started = host.AddScan(Now.AddDays(-31), new RawImageDTO(1) { DeletionStarted = true }, new byte[] { 4 });
            var otherVersion = host.AddScan(Now.AddDays(-31), new RawImageDTO(2), new byte[] { 5 });
            var untrusted = host.AddScan(new DateTime(2013, 12, 31, 0, 0, 0, DateTimeKind.Utc), new RawImageDTO(1), new byte[] { 6 });

            var eraser = (EO2RawDataEraserClass)new Eo2RawDataEraserPluginFactory().ProvideRawDataEraser(host);
            eraser.Erase(new[] { new CategoryEraseParameters { Guid = Category, EffectiveRetentionPeriodInDays = 30 } }, Now);

            Assert.Empty(host.KeysOf(old));
            Assert.Equal(2, host.KeysOf(young).Count);
            Assert.Equal(2, host.KeysOf(started).Count);
            Assert.Equal(2, host.KeysOf(otherVersion).Count);
            Assert.Equal(2, host.KeysOf(untrusted).Count);
        }

        [Fact]
        public void UnknownCategoriesTooShortPeriodsAndMissingHostPartsEraseNothing()
        {
            var host = new Host();
            var scan = host.AddScan(Now.AddDays(-400), new RawImageDTO(1), new byte[] { 1 });
            var eraser = new Eo2RawDataEraserPluginFactory().ProvideRawDataEraser(host);

            ((EO2RawDataEraserClass)eraser).Erase(new[]
            {
                null,
                new CategoryEraseParameters { Guid = Guid.NewGuid(), EffectiveRetentionPeriodInDays = 30 },
                new CategoryEraseParameters { Guid = Category, EffectiveRetentionPeriodInDays = 0 },
            }, Now);
            Assert.Equal(2, host.KeysOf(scan).Count);

            host.Patients = null;
            ((EO2RawDataEraserClass)eraser).Erase(new[] { new CategoryEraseParameters { Guid = Category, EffectiveRetentionPeriodInDays = 1 } }, Now);
            Assert.Equal(2, host.KeysOf(scan).Count);
            Assert.Contains("Patientmanager is null", host.Log);

            Assert.Null(new Eo2RawDataEraserPluginFactory().ProvideRawDataEraser(new Host { LoggerService = null }));
            Assert.Throws<ArgumentException>(() => new EO2RawDataEraserClass(null));
        }

        /// <summary>
        /// The service's schedule fires in the first 59 seconds after the set time of day, never before it.
        /// </summary>
        [Fact]
        public void ScheduleWindowStartsAtTheSetTimeAndLastsUnderAMinute()
        {
            var target = Utils.BuildTimeOfDay(2, 0);
            var window = new TimeSpan(0, 0, 59);

            Assert.True(Utils.TimeOfDayMatchesRoughly(new TimeSpan(2, 0, 0), target, window));
            Assert.True(Utils.TimeOfDayMatchesRoughly(new TimeSpan(2, 0, 58), target, window));
            Assert.False(Utils.TimeOfDayMatchesRoughly(new TimeSpan(2, 0, 59), target, window));
            Assert.False(Utils.TimeOfDayMatchesRoughly(new TimeSpan(1, 59, 59), target, window));
        }

        /// <summary>
        /// The eraser service as its host builds it: the plug-in folder on the media share (marked by its
        /// S4_RawDataEraser_ file) is cached and loaded, its factory gets the context, the found eraser enters the
        /// stored settings, and the settings page's delete now (its view model over the service) queues an erase of one
        /// category that removes only what is past its retention.
        /// </summary>
        [Fact]
        public void TheServiceLoadsThePluginFromTheShareAndThePagesDeleteNowErasesWhatIsPastTheRetention()
        {
            var share = MediaLayerTests.RemovedWhenTheRunEnds(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fenterix-eraser-" + Guid.NewGuid().ToString("N")));
            CopyPlugin("EO2RawDataEraser", System.IO.Path.Combine(share, "Plugins", "EO2"));
            Directory.CreateDirectory(System.IO.Path.Combine(share, "Cache"));
            var queue = new QueueRunner();
            try
            {
                var host = new Host();
                var old = host.AddScan(DateTime.UtcNow.AddDays(-31), new RawImageDTO(1), new byte[] { 1 });
                var young = host.AddScan(DateTime.UtcNow.AddDays(-29), new RawImageDTO(1), new byte[] { 2 });
                var factoryTypes = new[] { typeof(IRawDataEraserPluginFactory) };
                var plugins = new PluginRepository(LoggerService.GetInstance(), System.IO.Path.Combine(share, "Plugins"), System.IO.Path.Combine(share, "Cache"), factoryTypes);
                plugins.Startup();
                var factories = new FactoryRepository(plugins, factoryTypes,
                    new Dictionary<Type, Func<object>> { { typeof(IRawDataEraserContext), () => host } }, LoggerService.GetInstance().GetLogger("test"));
                queue.Start("RawDataEraserWorker");
                var service = new RawDataEraserService(new RawDataEraserConfigurationStore(share), factories, queue, LoggerService.GetInstance());

                var page = new DeleteRawDataViewModel(service);
                page.LoadConfiguration();
                Assert.Equal(Category, new RawDataEraserConfigurationStore(share).Read().EraserSettings.Single().RawDataCategories.Single(c => c.Guid == Category).Guid);
                page.Categories.Single(c => c.Guid == Category).EffectivePeroidInDays = 30;
                page.DeleteRawDataNow(Category);

                for (var i = 0; i < 100 && host.KeysOf(old).Any(); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Empty(host.KeysOf(old));
                Assert.Equal(2, host.KeysOf(young).Count);
            }
            finally
            {
                queue.TriggerShutdown();
                queue.WaitForShutdownCompletion();
            }
        }

        /// <summary>
        /// A plug-in folder as its build makes it (build/&lt;Plug-in&gt;/bin): the plug-in's assembly and the file that marks it.
        /// </summary>
        internal static void CopyPlugin(string plugin, string folder)
        {
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(System.IO.Path.Combine(ThemeDictionaryTests.Root, "build", plugin, "bin/Debug/net48")))
            {
                File.Copy(file, System.IO.Path.Combine(folder, System.IO.Path.GetFileName(file)));
            }
        }

        /// <summary>
        /// The eraser service's scheduler, started with a delay: the first call comes on the first boundary after the
        /// delay, never within it.
        /// </summary>
        [Fact]
        public void TheSchedulersFirstCallComesOnTheFirstBoundaryAfterItsDelay()
        {
            var called = new ManualResetEventSlim();
            var scheduler = new IntervalScheduler(TimeBoundary.EverySecond, called.Set);
            var watch = System.Diagnostics.Stopwatch.StartNew();

            scheduler.Start(TimeSpan.FromSeconds(1.5));
            Assert.True(called.Wait(TimeSpan.FromSeconds(30)));
            scheduler.Stop();

            Assert.InRange(watch.Elapsed.TotalSeconds, 1.5, 30);
        }

        private sealed class Host : IRawDataEraserContext, IPatientManagerFacade, IMediaSummaryGatewayFacade, IMetadataFacade, ILoggerFacade
        {
            private readonly ConcurrentDictionary<string, byte[]> _store = new ConcurrentDictionary<string, byte[]>();
            private readonly List<IMediaSummaryFacade> _summaries = new List<IMediaSummaryFacade>();
            private readonly Guid _patient = Guid.NewGuid();

            public Host()
            {
                Patients = this;
                LoggerService = this;
            }

            public IPatientManagerFacade Patients { get; set; }
            public List<string> Log { get; } = new List<string>();

            public IPatientManagerFacade PatientManager => Patients;
            public IMediaSummaryGatewayFacade MediaSummaryGateway => this;
            public INamespaceLocatorFacade NamespaceRepository => null;
            public IMetadataFacade MetadataFacade => this;
            public ILoggerFacade LoggerService { get; set; }

            /// <summary>
            /// Stores a scan's record as the acquisition wrote it: the XML without the blobs, each blob under
            /// its own key.
            /// </summary>
            public Guid AddScan(DateTime created, RawImageDTO dto, params byte[][] blobs)
            {
                var guid = Guid.NewGuid();
                _summaries.Add(new Summary { Guid = guid, CreationTimeStamp = created, DescriptorLogicalName = "FF.Scan" });
                var xml = new MemoryStream();
                new XmlSerializer(typeof(RawImageDTO)).Serialize(xml, dto);
                _store[Key(guid, "EO2", Path)] = xml.ToArray();
                for (var i = 0; i < blobs.Length; i++)
                {
                    _store[Key(guid, "EO2", Path + "_RawDataCorrected_" + i)] = blobs[i];
                }
                return guid;
            }

            public List<string> KeysOf(Guid guid) => _store.Keys.Where(k => k.StartsWith(guid.ToString("N"))).ToList();

            private static string Key(Guid guid, string ns, string path) => guid.ToString("N") + "/" + ns + "/" + path;

            public IEnumerable<Guid> GetPatientGuids() => new[] { _patient };

            public IList<IMediaSummaryFacade> GetMediaSummariesByPatientGuid(Guid patient) => patient == _patient ? _summaries : null;

            public Stream TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
                => _store.TryGetValue(Key(anchorGuid, metadataNamespace, metadataPath), out var bytes) ? new MemoryStream(bytes) : null;

            public void SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath, Stream stream)
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                _store[Key(anchorGuid, metadataNamespace, metadataPath)] = copy.ToArray();
            }

            public bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
                => _store.ContainsKey(Key(anchorGuid, metadataNamespace, metadataPath));

            public void DeleteMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
                => _store.TryRemove(Key(anchorGuid, metadataNamespace, metadataPath), out _);

            public void Debug(object message) => Log.Add(message.ToString());
            public void Info(object message) => Log.Add(message.ToString());
            public void Warn(object message) => Log.Add(message.ToString());
            public void Warn(object message, Exception exception) => Log.Add(message.ToString());
            public void Error(object message) => Log.Add(message.ToString());
            public void Error(object message, Exception exception) => Log.Add(message.ToString());
        }

        private sealed class Summary : IMediaSummaryFacade
        {
            public int Id { get; set; }
            public Guid Guid { get; set; }
            public Guid? ParentGuid { get; set; }
            public string DescriptorLogicalName { get; set; }
            public string Name { get; set; }
            public DateTime CreationTimeStamp { get; set; }
        }
    }
}
