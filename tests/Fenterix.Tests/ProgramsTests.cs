using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Dynamic;
using System.Linq;
using ConfigMigration;
using ConfigMigration.Contracts;
using ImpromptuInterface;
using PreviewImageGenerator;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using System.Runtime.Serialization;
using Evvovik.Galdedor.PasswordTool.ViewModels;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using Evvovik.Sidexis.PasswordTool.Models.Exceptions;
using Evvovik.Sidexis.PasswordTool.ViewModels;
using Microsoft.Practices.Unity;
using SIDEXISNG;
using SIDEXISNG.BootstrapperConfiguration;
using SIDEXISNG.OptMan;
using SIDEXISNG.OptMan.SpecialNames;
using VelnoLin;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Container;
using Evvovik.OptionsManager.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The programs of their own, each through its own classes as its start joins them.
    /// </summary>
    public class ProgramsTests
    {
        /// <summary>
        /// ConfigMigration on a station that is not the master: the old installation's ini files and language
        /// folder are copied into the new one, and the SLIDA input and auto post-processing settings of the copied files
        /// are stored as the station's configuration.
        /// </summary>
        [Fact]
        public void ConfigMigrationCopiesTheOldFilesAndMigratesTheirSettings()
        {
            var root = Path.Combine(Path.GetTempPath(), "FenterixConfigMigration", Guid.NewGuid().ToString("N"));
            var oldPath = Path.Combine(root, "old");
            var newPath = Path.Combine(root, "new");
            Directory.CreateDirectory(Path.Combine(oldPath, "!langdb"));
            Directory.CreateDirectory(newPath);
            File.WriteAllText(Path.Combine(oldPath, "sidexis.ini"), "[CONFIG]\r\nAutoGetTakeReq=1\r\n[Autopost]\r\nXIAutopost=1\r\nXIBrightness=3\r\n");
            File.WriteAllText(Path.Combine(oldPath, "sifiledb.ini"), "[Location]\r\nNet=1\r\n[FromStation0]\r\nFile=C:\\Slida\\mailbox.txt\r\n[Dialogues]\r\nAutoSelectSingleReq=1\r\n");
            File.WriteAllText(Path.Combine(oldPath, "ngpiman.ini"), "[Plugins]\r\n");
            File.WriteAllText(Path.Combine(oldPath, "!langdb", "1031.lng"), "Deutsch");
            var configuration = new StationConfiguration();
            var loggerService = LoggerService.GetInstance();
            try
            {
                new ConfigMigration.ConfigMigration(loggerService, new BlacklistProvider(loggerService), new FileFacade(loggerService), configuration, null, null)
                    .Run(new[] { $"-newsidexispath={newPath}", $"-oldsidexispath={oldPath}", "-masterstation=another-station", $"-pdatapath={root}" });

                Assert.Contains("XIAutopost=1", File.ReadAllText(Path.Combine(newPath, "sidexis.ini")));
                Assert.True(File.Exists(Path.Combine(newPath, "ngpiman.ini")));
                Assert.Equal("Deutsch", File.ReadAllText(Path.Combine(newPath, "!langdb", "1031.lng")));
                var slida = configuration.Stored<SlidaConfiguration>();
                Assert.Equal("C:\\Slida\\mailbox.txt", slida.MailboxFile);
                Assert.True(slida.SingleOrderAccept);
                Assert.True(slida.AcceptOrdersAfterPatientLogin);
                var autoPostprocessing = Assert.Single(configuration.Stored<AutoPostprocessingConfiguration>().Items);
                Assert.Equal(AutoPostProcImageType.XI, autoPostprocessing.ImageType);
                Assert.True(autoPostprocessing.Autopost);
                Assert.Equal(3, autoPostprocessing.Brightness);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// ConfigMigration takes the blacklisted programs out of the copied ngmgm.xml (the old station's
        /// program menu), which the old installation writes with its "xml:stylesheet" instruction that XML refuses: the
        /// migration mends that before it reads the file.
        /// </summary>
        [Fact]
        public void ConfigMigrationTakesTheBlacklistedProgramsOutOfTheOldProgramMenu()
        {
            var root = Path.Combine(Path.GetTempPath(), "FenterixConfigMigration", Guid.NewGuid().ToString("N"));
            var menu = Path.Combine("Media", "1031", "ngmgm.xml");
            Directory.CreateDirectory(Path.Combine(root, "old", "Media", "1031"));
            Directory.CreateDirectory(Path.Combine(root, "new"));
            File.WriteAllText(Path.Combine(root, "old", menu), "<?xml:stylesheet type=\"text/xsl\" href=\"ngmgm.xsl\"?><ITEMS><ITEM><ID>Viewer</ID><CMDLINE>Viewer.exe</CMDLINE></ITEM>" +
                "<ITEM><ID>Old</ID><CMDLINE>C:\\XG\\OldTool.exe -x</CMDLINE></ITEM></ITEMS>");
            var loggerService = LoggerService.GetInstance();
            try
            {
                new ConfigMigration.ConfigMigration(loggerService, new Blacklist("oldtool.exe"), new FileFacade(loggerService), new StationConfiguration(), null, null)
                    .Run(new[] { $"-newsidexispath={Path.Combine(root, "new")}", $"-oldsidexispath={Path.Combine(root, "old")}", "-masterstation=another-station", $"-pdatapath={root}" });

                var items = System.Xml.Linq.XDocument.Load(Path.Combine(root, "new", menu)).Root.Elements("ITEM").Select(item => (string)item.Element("ID"));
                Assert.Equal(new[] { "Viewer", "ConstancyTest" }, items);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// An old program menu stored in Latin-1 keeps its umlauts through the migration's mend of its stylesheet
        /// instruction, and each of its blacklisted programs is taken out.
        /// </summary>
        [Fact]
        public void ConfigMigrationKeepsTheUmlautsOfALatin1ProgramMenu()
        {
            var root = Path.Combine(Path.GetTempPath(), "FenterixConfigMigration", Guid.NewGuid().ToString("N"));
            var menu = Path.Combine("Media", "1031", "ngmgm.xml");
            Directory.CreateDirectory(Path.Combine(root, "old", "Media", "1031"));
            Directory.CreateDirectory(Path.Combine(root, "new"));
            File.WriteAllText(Path.Combine(root, "old", menu), "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><?xml:stylesheet type=\"text/xsl\" href=\"ngmgm.xsl\"?><ITEMS>" +
                "<ITEM><ID>Old</ID><CMDLINE>OldTool.exe</CMDLINE></ITEM><ITEM><ID>R\u00f6ntgenbefund</ID><CMDLINE>Befund.exe</CMDLINE></ITEM>" +
                "<ITEM><ID>Older</ID><CMDLINE>OlderTool.exe</CMDLINE></ITEM></ITEMS>", System.Text.Encoding.GetEncoding("iso-8859-1"));
            var loggerService = LoggerService.GetInstance();
            try
            {
                new ConfigMigration.ConfigMigration(loggerService, new Blacklist("oldtool.exe", "oldertool.exe"), new FileFacade(loggerService), new StationConfiguration(), null, null)
                    .Run(new[] { $"-newsidexispath={Path.Combine(root, "new")}", $"-oldsidexispath={Path.Combine(root, "old")}", "-masterstation=another-station", $"-pdatapath={root}" });

                var items = System.Xml.Linq.XDocument.Load(Path.Combine(root, "new", menu)).Root.Elements("ITEM").Select(item => (string)item.Element("ID"));
                Assert.Equal(new[] { "R\u00f6ntgenbefund", "ConstancyTest" }, items);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// The options manager (OptionsManager3G), as its COM clients call it: options of an ini file (file/section/key) and of
        /// an xml file (file/xpath) are read and written, a missing one gives the default, an option of an xml file that it
        /// could not write (the file is missing) answers an error, not success, and a special name answers.
        /// </summary>
        [Fact]
        public void TheOptionsManagerReadsAndWritesTheOptionsOfIniAndXmlFiles()
        {
            var loggerService = LoggerService.GetInstance();
            // The file system facade reads the data path from the media share of MediaShare.config.
            _ = MediaLayerTests.MediaShareFolder.Value;
            var container = new FenterixContainer(new UnityContainer());
            container.Register<IMediaShare, MediaShare>();
            var repository = new SpecialNameRepository(new MediaShareResolver(container), null, null, null, loggerService, null);
            var fileSystemFacade = new FileSystemFacade(repository);
            var specialNameHandler = new SpecialNameHandler(fileSystemFacade, loggerService, repository, new PrinterFactory(loggerService), new SpecialActionRepository(fileSystemFacade, null, loggerService));
            IOptionsManager optionsManager = new OptionsManager(fileSystemFacade, specialNameHandler, loggerService);
            // A file that exists as named is taken as it is, beside the working folder.
            var name = "options-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, name + ".ini"), "[Paths]\r\nImages=C:\\Images\r\n");
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, name + ".xml"), "<CONFIG><SLIDA><PATH>C:\\Slida</PATH></SLIDA></CONFIG>");
            try
            {
                Assert.Equal("C:\\Images", optionsManager.GetOption(name + ".ini/Paths/Images", "none"));
                Assert.Equal("none", optionsManager.GetOption(name + ".ini/Paths/Export", "none"));
                Assert.Equal(0, optionsManager.SetOption(name + ".ini/Paths/Export", "D:\\Export"));
                Assert.Equal("D:\\Export", optionsManager.GetOption(name + ".ini/Paths/Export", "none"));
                Assert.Equal("C:\\Images", optionsManager.GetOption(name + ".ini/Paths/Images", "none"));
                // A whole section is written as "key=value" lines; only the first '=' splits a line.
                Assert.Equal(0, optionsManager.SetOption(name + ".ini/Database", "Connection=Data Source=db;Pooling=false"));
                Assert.Equal("Data Source=db;Pooling=false", optionsManager.GetOption(name + ".ini/Database/Connection", "none"));

                Assert.Equal("C:\\Slida", optionsManager.GetOption(name + ".xml/CONFIG/SLIDA/PATH", "none"));
                Assert.Equal(0, optionsManager.SetOption(name + ".xml/CONFIG/SLIDA/PATH", "E:\\Slida"));
                Assert.Equal("E:\\Slida", optionsManager.GetOption(name + ".xml/CONFIG/SLIDA/PATH", "none"));
                Assert.Equal(-1, optionsManager.SetOption("missing-" + Guid.NewGuid().ToString("N") + ".xml/CONFIG/SLIDA/PATH", "E:\\Slida"));

                Assert.Equal("running", optionsManager.GetOption("OptManProbing", string.Empty));
            }
            finally
            {
                File.Delete(Path.Combine(Environment.CurrentDirectory, name + ".ini"));
                File.Delete(Path.Combine(Environment.CurrentDirectory, name + ".xml"));
            }
        }

        /// <summary>
        /// The options manager's start (OptionsManager3G), under its own App.config: its configurations build the COM server that it
        /// runs (Windows' COM, not run here), down to the options manager's class factory and the notification managers
        /// that the essential configuration's lock manager takes.
        /// </summary>
        [Fact]
        public void TheOptionsManagersContainerBuildsItsComServer()
        {
            var domain = ClientContainerTests.ProgramDomain("OptionsManager3G");
            domain.DoCallBack(() =>
            {
                StandaloneServerContainerTests.UseAssemblyResolverWithoutEntryAssembly();
                var bootstrapper = new FenterixBootstrapper(BootstrapperOptionsManagerConfigurationFactory.GetConfiguration(), "DISABLED", "DISABLED",
                    ModuleFilter.CreateAndConfigureBySection(), ModuleExecutionContext.NonVisual);
                try
                {
                    bootstrapper.Run();
                    AppDomain.CurrentDomain.SetData("built", bootstrapper.Container.Resolve<OutProcComServer>().GetType().Name);
                }
                catch (Exception e)
                {
                    AppDomain.CurrentDomain.SetData("built", e.Message);
                }
            });
            Assert.Equal(nameof(OutProcComServer), domain.GetData("built"));
        }

        /// <summary>
        /// The password tool (PasswordTool): the administrator password must not be empty nor a standard password, must hold a
        /// lower-case and an upper-case letter, a digit and another sign in at least eight characters, and may be at
        /// most 255 long.
        /// </summary>
        [Fact]
        public void ThePasswordToolRefusesAnAdministratorPasswordAgainstItsRules()
        {
            // Its dialog service is the shell's, a WPF one; the rules are checked without it, as the tool checks them
            // before it asks anything.
            var viewModel = (Sidexis4AdminPasswordSettingsViewModel)FormatterServices.GetUninitializedObject(typeof(Sidexis4AdminPasswordSettingsViewModel));
            typeof(PasswordSettingsViewModelBase).GetField("<Logger>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(viewModel, LoggerService.GetInstance().GetLogger(typeof(Sidexis4AdminPasswordSettingsViewModel)));
            var password = typeof(PasswordSettingsViewModelBase).GetField("_password", BindingFlags.Instance | BindingFlags.NonPublic);
            var validate = typeof(Sidexis4AdminPasswordSettingsViewModel).GetMethod("Validate", BindingFlags.Instance | BindingFlags.NonPublic);
            Exception Validate(string value)
            {
                password.SetValue(viewModel, value);
                try
                {
                    validate.Invoke(viewModel, null);
                    return null;
                }
                catch (TargetInvocationException exception)
                {
                    return exception.InnerException;
                }
            }

            Assert.IsType<PasswordValidationException>(Validate(" "));
            // The installation's standard passwords are refused as a password of the history.
            Assert.Equal(NET_API_STATUS.NERR_PasswordHistConflict, Assert.IsType<PasswordPolicyException>(Validate("<DEFAULT_PASSWORD_1>")).StatusCode);
            Assert.Equal(NET_API_STATUS.NERR_PasswordTooShort, Assert.IsType<PasswordPolicyException>(Validate("password1!")).StatusCode);
            Assert.Equal(NET_API_STATUS.NERR_PasswordTooShort, Assert.IsType<PasswordPolicyException>(Validate("Pa1!")).StatusCode);
            Assert.Equal(NET_API_STATUS.NERR_PasswordTooLong, Assert.IsType<PasswordPolicyException>(Validate("Pa1!" + new string('x', 252))).StatusCode);
            Assert.Null(Validate("Pa1!" + new string('x', 251)));
        }

        /// <summary>
        /// The preview image generator (PreviewImageGenerator) goes through all patients' media and loads only the volumes, raster images
        /// and surfaces that have no preview and are not outsourced.
        /// </summary>
        [Fact]
        public void ThePreviewImageGeneratorChoosesTheMediaWithoutAPreview()
        {
            var volumeWithoutPreview = new VolumeMediaSummary(new MediaManagementTests.Summary(null, false), new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()), new Lazy<VolumeHeader>(() => default));
            var volumeWithPreview = new VolumeMediaSummary(new MediaManagementTests.Summary("preview.png", false), new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()), new Lazy<VolumeHeader>(() => default));
            var surfaceWithoutPreview = new SurfaceMediaSummary(new MediaManagementTests.Summary(null, false), new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()));
            var outsourcedSurface = new SurfaceMediaSummary(new MediaManagementTests.Summary(null, true), new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()));
            var mesh = new MeshMediaSummary(new MediaManagementTests.Summary(null, false), new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()));
            var media = new Calls();
            media.Answers["GetAllPatients"] = _ => new List<IPatientModel> { new Calls().ActLike<IPatientModel>() };
            media.Answers["GetSummarySet"] = _ => new SummarySet(new IMediaSummary[] { volumeWithoutPreview, volumeWithPreview, surfaceWithoutPreview, outsourcedSurface, mesh });
            media.Answers["GetMediaModel"] = _ => null;

            new Workflow(media.ActLike<IMediaManager>(), new TypedSummaries(), media.ActLike<IMediaSummaryGateway>(), media.ActLike<IPatientManager>(), null,
                LoggerService.GetInstance(), media.ActLike<ILockManager>()).Start();

            Assert.Equal(new[] { volumeWithoutPreview.Guid, surfaceWithoutPreview.Guid }, media.Received.Where(call => call.Name == "GetMediaModel").Select(call => (Guid)call.Arguments[0]));
        }

        /// <summary>
        /// Answers the calls that a test names and records every call.
        /// </summary>
        internal sealed class Calls : DynamicObject
        {
            public Dictionary<string, Func<object[], object>> Answers { get; } = new Dictionary<string, Func<object[], object>>();

            public List<(string Name, object[] Arguments)> Received { get; } = new List<(string, object[])>();

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                Received.Add((binder.Name, args));
                result = Answers.TryGetValue(binder.Name, out var answer) ? answer(args) : null;
                return true;
            }
        }

        /// <summary>
        /// The summaries are typed already.
        /// </summary>
        private sealed class TypedSummaries : ITypedMediaSummaryBuilder
        {
            public IEnumerable<TypedMediaSummary> ToTypedMediaSummaries(IEnumerable<IMediaSummary> mediaSummaries, bool lazyMetadata = true) => mediaSummaries.Cast<TypedMediaSummary>();
        }

        private sealed class SummarySet : IMediaSummarySet
        {
            public SummarySet(IReadOnlyCollection<IMediaSummary> summaries) => Summaries = summaries;

            public IReadOnlyCollection<IMediaSummary> Summaries { get; }
        }

        private sealed class Blacklist : IBlacklistProvider
        {
            public Blacklist(params string[] programs) => Programs = programs;

            public IEnumerable<string> Programs { get; }

            public IEnumerable<Guid> Guids { get; } = new Guid[0];

            public void LoadLists()
            {
            }
        }

        /// <summary>
        /// The station's configuration as the server keeps it, in memory: what is stored is loaded again.
        /// </summary>
        internal sealed class StationConfiguration : IFenterixCategorizedConfiguration
        {
            private readonly Dictionary<Type, object> _station = new Dictionary<Type, object>();
            private readonly Dictionary<Type, object> _global = new Dictionary<Type, object>();

            public T Stored<T>() => (T)_station[typeof(T)];

            private static T Load<T>(Dictionary<Type, object> store) where T : class, new() => store.TryGetValue(typeof(T), out var value) ? (T)value : new T();

            public T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration, new() => Load<T>(_global);
            public Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new() => Task.FromResult(Load<T>(_global));
            public Stream TryLoadGlobalConfigurationFor(string key) => null;
            public Task<Stream> TryLoadGlobalConfigurationForAsync(string key, CancellationToken cancellationToken = default) => Task.FromResult<Stream>(null);
            public T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration, new() => Load<T>(_station);
            public Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new() => Task.FromResult(Load<T>(_station));
            public Stream TryLoadStationSpecificConfigurationFor(string key) => null;
            public Task<Stream> TryLoadStationSpecificConfigurationForAsync(string key, CancellationToken cancellationToken = default) => Task.FromResult<Stream>(null);
            public T LoadUserSpecificConfigurationFor<T>(IUserModel user) where T : class, IVersionableConfiguration, new() => new T();
            public void StoreGlobalConfigurationFor<T>(T config) where T : class, IVersionableConfiguration, new() => _global[typeof(T)] = config;
            public Task StoreGlobalConfigurationForAsync<T>(T config, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new() { StoreGlobalConfigurationFor(config); return Task.CompletedTask; }
            public void StoreGlobalConfigurationFor(Stream config, string key) => throw new NotSupportedException();
            public void StoreStationSpecificConfigurationFor<T>(T config) where T : class, IVersionableConfiguration, new() => _station[typeof(T)] = config;
            public Task StoreStationSpecificConfigurationAsync<T>(T config, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new() { StoreStationSpecificConfigurationFor(config); return Task.CompletedTask; }
            public void StoreStationSpecificConfigurationFor(Stream config, string key) => throw new NotSupportedException();
            public void StoreUserSpecificConfigurationFor<T>(T config, IUserModel user) where T : class, IVersionableConfiguration, new() => throw new NotSupportedException();
            public bool ExistsGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration, new() => _global.ContainsKey(typeof(T));
            public Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new() => Task.FromResult(ExistsGlobalConfigurationFor<T>());
            public bool ExistsStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration, new() => _station.ContainsKey(typeof(T));
            public Task<bool> ExistsStationSpecificConfigurationForAsync<T>(CancellationToken cancellation) where T : class, IVersionableConfiguration, new() => Task.FromResult(ExistsStationSpecificConfigurationFor<T>());
            public bool ExistsUserSpecificConfigurationFor<T>(IUserModel user) where T : class, IVersionableConfiguration, new() => false;
            public Task<bool> ExistsUserSpecificConfigurationForAsync<T>(IUserModel user, CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new() => Task.FromResult(false);
        }
    }
}
