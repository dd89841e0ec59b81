using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.ServiceModel;
using Evvovik.Api.Common.V2;
using Evvovik.Business.Import.Contracts;
using Evvovik.ImportModule;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Client;
using Microsoft.Practices.Unity;
using VelnoLin;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Common;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Xunit;
using BusinessLocking = VelnoLin.Business.Model.Contracts.Locking;

namespace Fenterix.Tests
{
    /// <summary>
    /// The client program's start without WPF: its command line handler with the commands that the modules register
    /// (the import module's "*" through its own interpreter; the patient management's "/p" as its module registers it).
    /// </summary>
    // The confirm messages are one event of the process (the aggregators share their events): the tests that tell or
    // read them run in one collection, so that one test's messages never reach another's.
    [Collection("SQLite data layer")]
    public class ClientProgramTests
    {
        private readonly FenterixEventAggregator _eventAggregator = new FenterixEventAggregator();
        private readonly List<string> _messages = new List<string>();
        private readonly CommandLineHandler _handler;

        public ClientProgramTests()
        {
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Subscribe(message => _messages.AddRange(message.Messages), FenterixThreadOption.PublisherThread, true);
            _handler = new CommandLineHandler(LoggerService.GetInstance(), _eventAggregator);
        }

        private void RegisterImportModule(IFileImportList fileImportList, IImportWorker importWorker) =>
            _handler.RegisterCommand("*", new CommandLineInterpreter(fileImportList, importWorker, LoggerService.GetInstance(), _eventAggregator).Execute);

        private static string CreateFolderWithFiles(params string[] names)
        {
            var folder = Path.Combine(Path.GetTempPath(), "client-cmdline-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var name in names)
            {
                File.WriteAllText(Path.Combine(folder, name), name);
            }

            return folder;
        }

        [Fact]
        public void TheClientRunsAPatientIdOnTheCommandLineAfterThePatientManagementRegisteredIt()
        {
            var container = new FenterixContainer(new UnityContainer());
            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            container.Fluent(c => c.RegisterSingletonInstance(_eventAggregator).SetRole<IFenterixEventAggregator>());
            // The configuration's registrations begin with WPF's application, which Mono lacks: the handler is registered
            // as the configuration registers it (ClientContainerTests reads that registration).
            container.Fluent(c => c.RegisterType<CommandLineHandler>().SetRole<ICommandLineHandler>().SetRole<CommandLineHandler>().Singleton());
            var configuration = new ClientConfiguration(RestRole.Standalone, new[] { "/p", "42" });
            // As the patient management module registers "/p" while it initializes.
            var openedPatients = new List<int>();
            container.Resolve<ICommandLineHandler>().RegisterCommand("/p", parts => openedPatients.Add(int.Parse(parts.First())));

            configuration.InitializeModules(container);

            Assert.Equal(new[] { 42 }, openedPatients);
            Assert.Empty(_messages);
        }

        [Fact]
        public void FilesOnTheCommandLineGoToTheImportList()
        {
            var folder = CreateFolderWithFiles("a.png", "b.png");
            var importList = new RecordingImportList();
            RegisterImportModule(importList, null);

            _handler.Execute(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") });

            Assert.Equal(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") }, importList.Files);
        }

        [Fact]
        public void WrapAndGoFilesWithTheirSwitchAreImportedAtOnce()
        {
            var folder = CreateFolderWithFiles("a.png", "b.png");
            var importList = new RecordingImportList();
            var importWorker = new RecordingImportWorker();
            RegisterImportModule(importList, importWorker);

            _handler.Execute(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png"), "/d" });

            Assert.Equal(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") }, importWorker.Files);
            Assert.True(importWorker.WrapAndGo);
            Assert.Empty(importList.Files);
        }

        [Fact]
        public void ThePatientIdTakesItsOneValueAndTheFilesAfterItGoToTheImport()
        {
            var folder = CreateFolderWithFiles("a.png");
            var importWorker = new RecordingImportWorker();
            RegisterImportModule(new RecordingImportList(), importWorker);
            var openedPatients = new List<string>();
            _handler.RegisterCommand("/p", parts => openedPatients.AddRange(parts));

            // The README's form: Sidexis4.exe /p <patientId> <files> /d
            _handler.Execute(new[] { "/p", "7", Path.Combine(folder, "a.png"), "/d" });

            Assert.Equal(new[] { "7" }, openedPatients);
            Assert.Equal(new[] { Path.Combine(folder, "a.png") }, importWorker.Files);
            Assert.True(importWorker.WrapAndGo);
            Assert.Empty(_messages);
        }

        [Fact]
        public void AnUnknownCommandOrFilesWithoutAnImportModuleAreRefused()
        {
            var openedPatients = new List<string>();
            _handler.RegisterCommand("/p", parts => openedPatients.AddRange(parts));

            _handler.Execute(new[] { "/x", "1", "/p", "7" });
            _handler.Execute(new[] { "a.png" });

            Assert.Equal(new[] { "7" }, openedPatients);
            Assert.Equal(new[] { "The command line parameter \"/x\" is not supported.", "The command line parameter \"a.png\" is not supported." }, _messages);
        }

        [Fact]
        public void AFailingCommandIsReportedAndTheNextStillRuns()
        {
            var openedPatients = new List<int>();
            _handler.RegisterCommand("/p", parts => openedPatients.Add(int.Parse(parts.First())));

            _handler.Execute(new[] { "/p", "abc", "/p", "5" });

            Assert.Equal(new[] { 5 }, openedPatients);
            Assert.Equal(new[] { "The command line parameter \"/p\" could not be executed." }, _messages);
        }

        /// <summary>
        /// The client's API configurations, as the client sets them up, load V1's, V2's and V3's client facade stubs and the
        /// Planning V3 extension host's (whose client modules register their about entries) in
        /// either role (recorded, not run: V2's merges WPF styles and its closures hold WPF types, which Mono lacks).
        /// V2's search for plug-ins, over the package folder of the client's package manager, finds a plug-in (test data:
        /// an IGenericClientStub in a *Module.dll compiled here), which registers through V2's registrar as its stage does;
        /// the stub's code hands that folder to its search.
        /// </summary>
        [Theory]
        [InlineData(RestRole.Standalone)]
        [InlineData(RestRole.ClientServer)]
        public void TheClientLoadsV1V2AndV3sClientStubsAndV2FindsAPluginInThePackageFolder(RestRole role)
        {
            var container = new StubRecordingContainer();
            container.RegisterSingletonInstance<IExecutionContext>(new ModuleInitializationTests.TestExecutionContext { ExecutionContext = ClientMappings.GetExecutionContext(role), ModuleFilter = ModuleFilter.CreateAndConfigureBySection() });

            foreach (var configuration in ClientMappings.GetMappings(role, new string[0]).Where(it => it is BootstrapperApiConfiguration || it is BootstrapperOtherContextsApiConfiguration))
            {
                configuration.InitializeModules(container);
            }

            const string v2 = "Evvovik.Api.Common.V2.Internal.CommonFenterixClientFacadeStubV2";
            Assert.Subset(new HashSet<string>(container.Stubs), new HashSet<string>
            {
                "Evvovik.Api.Common.V1.Internal.CommonFenterixClientFacadeStubV1", v2, "Evvovik.Api.AppServices.V3.AppServicesClientFacadeStub",
                "Evvovik.Api.Planning.V3.Internal.Framework.PlanningFacadeStub"
            });

            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            new BootstrapperClientRoleConfiguration().ConfigureContainer(container);
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<IPackageService>()).SetRole<IPackageService>());
            // The essential layer's package helper, which the package manager takes.
            var library = typeof(IClientPackageManager).Assembly;
            container.RegisterType(library.GetType("VelnoLin.Common.PackageDeployment.IPackageHelper", true), library.GetType("VelnoLin.Common.PackageDeployment.PackageHelper", true));
            var packages = container.Resolve<IClientPackageManager>().GetDeploymentPath();
            var name = "TestPlugin" + Guid.NewGuid().ToString("N");
            var package = Path.Combine(packages, name);
            Directory.CreateDirectory(package);
            try
            {
                var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                    new CompilerParameters(new[] { library.Location }, Path.Combine(package, name + "Module.dll")),
                    "public class TestPlugin : Evvovik.Api.Common.V2.IGenericClientStub {" +
                    " public void RegisterComponents(Evvovik.Api.Common.V2.IServiceRegistrar registrar) { registrar.RegisterSingletonInstance(this); }" +
                    " public void WireComponents(Evvovik.Api.Common.V2.IServiceLocator locator) { }" +
                    " public void ActivateComponents(Evvovik.Api.Common.V2.IServiceLocator locator) { } }");
                Assert.Empty(compiled.Errors);

                // The stub searches the package manager's folder as it starts (read from its code, which Mono cannot run).
                Assert.Contains(ExaminationViewsTests.Library.GetType(v2).Methods.Where(method => method.HasBody).SelectMany(method => method.Body.Instructions), call =>
                    (call.Operand as Mono.Cecil.MethodReference)?.Name == nameof(IClientPackageManager.GetDeploymentPath)
                    && (call.Next.Operand as Mono.Cecil.MethodReference)?.DeclaringType.Name == nameof(DirectoryInfo)
                    && (call.Next.Next.Operand as Mono.Cecil.MethodReference)?.Name == "FindClientStubTypes");
                var found = (IEnumerable<LoadedTypeDefinition>)library.GetType(v2, true).GetMethod("FindClientStubTypes", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { new DirectoryInfo(packages) });
                var plugin = found.Select(type => type.LoadReflectedType()).Single(type => type.Assembly.GetName().Name == name + "Module");
                var registrar = (IServiceRegistrar)Activator.CreateInstance(library.GetType("Evvovik.Api.Common.V2.Internal.ContainerWrapping.ServiceRegistrar", true), container);
                ((IGenericClientStub)container.Resolve(plugin)).RegisterComponents(registrar);
                registrar.GetType().GetMethod("Apply").Invoke(registrar, null);

                Assert.True(container.IsTypeRegistered(plugin));
            }
            finally
            {
                Directory.Delete(package, true);
            }
        }

        /// <summary>
        /// Records the facade stubs that the API configurations resolve and hands each a stub that does nothing.
        /// </summary>
        private sealed class StubRecordingContainer : FenterixContainer, IFenterixContainer
        {
            public StubRecordingContainer()
                : base(new UnityContainer())
            {
            }

            public List<string> Stubs { get; } = new List<string>();

            public new object Resolve(Type type)
            {
                if (!typeof(FenterixFacadeStub).IsAssignableFrom(type))
                {
                    return base.Resolve(type);
                }

                Stubs.Add(type.FullName);
                return new NoStub();
            }
        }

        private sealed class NoStub : FenterixFacadeStub
        {
            public override void RegisterComponents(IFenterixContainer container)
            {
            }

            public override void InitializeFacadeConsumers(IFenterixContainer container)
            {
            }
        }

        private class RecordingImportList : IFileImportList
        {
            public List<string> Files { get; } = new List<string>();

            public bool CanDragDropToList { get; set; }

            public void AddItems(IEnumerable<IStreamProvider> streamProviders, bool? deleteOverride = null) =>
                Files.AddRange(streamProviders.Select(provider => provider.Filepath));
        }

        private class RecordingImportWorker : IImportWorker
        {
            public List<string> Files { get; } = new List<string>();

            public bool WrapAndGo { get; private set; }

            public void QueueForGatherAndStorage(IEnumerable<string> files, IPatientModel patientModel, bool deleteFilesAfterImport, bool wrapAndGoHack, Action<IImportResult> finishedCallback)
            {
                Files.AddRange(files);
                WrapAndGo = wrapAndGoHack;
            }

            public StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The client program's start in the ClientServer role against the server program, in a domain of its own under the
    /// client's App.config with the server's addresses: its configurations (ClientMappings) register, then initialize
    /// their components, as its bootstrapper runs them before the modules' stages, as far as Mono runs them.
    /// </summary>
    [Collection(nameof(ServerProgramTests))]
    public class ClientServerProgramTests : IClassFixture<ServerProgramFixture>
    {
        private static readonly System.Collections.Concurrent.BlockingCollection<Guid> Received = new System.Collections.Concurrent.BlockingCollection<Guid>();
        // What a client's listener hands on where it has no guid to tell (the same in each domain).
        private static readonly Guid Heard = new Guid("00000000-0000-0000-0000-000000000103");
        private static IFenterixContainer _client;
        private readonly ServerProgramFixture _server;

        public ClientServerProgramTests(ServerProgramFixture server) => _server = server;

        /// <summary>
        /// The client's start registers its locker with the server's lock service: a write lock that it takes is refused
        /// to another client.
        /// </summary>
        [Fact]
        public void TheClientsStartRegistersItsLockerSoThatItsLockIsRefusedToAnotherClient()
        {
            var media = Guid.NewGuid();
            var client = StartClient(_server);
            client.SetData("media", media);
            client.DoCallBack(() => _client.Resolve<BusinessLocking.ILocker>().AcquireLock(new BusinessLocking.LockRequest((Guid)AppDomain.CurrentDomain.GetData("media"),
                BusinessLocking.LockLevel.Write)));

            var locks = _server.Proxy<ILockService>("lockService");
            locks.Register("second", "second");
            Assert.Throws<FaultException<LockFault>>(() => locks.AcquireLocks("second", new[] { new LockRequest(media, LockLevel.Write, LockType.Media) }));
        }

        /// <summary>
        /// A patient that one client holds with a write lock is told as locked at another: its patient manager's CanDelete,
        /// which the patient screen's delete command asks first, answers PatientIsLocked, so nothing is deleted.
        /// </summary>
        [Fact]
        public void APatientWriteLockedAtOneClientCannotBeDeletedAtAnother()
        {
            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Maja", LastName = "Sund", BirthDate = new DateTime(1981, 5, 6) });
            var (first, second) = (StartClient(_server), StartClient(_server));
            first.SetData("patient", patient.Guid);
            first.DoCallBack(() => _client.Resolve<BusinessLocking.ILocker>().AcquireLock(new BusinessLocking.LockRequest((Guid)AppDomain.CurrentDomain.GetData("patient"),
                BusinessLocking.LockLevel.Write)));

            second.SetData("patient", patient.Guid);
            second.DoCallBack(() =>
            {
                var patients = _client.Resolve<IPatientManager>();
                var canDelete = patients.CanDelete(patients.TryGetPatient((Guid)AppDomain.CurrentDomain.GetData("patient"), false), out var impediments);
                AppDomain.CurrentDomain.SetData("impediments", canDelete + ": " + impediments);
            });

            Assert.Equal("False: " + new ImpedimentSet(new[] { BasicPatientManagementImpediments.PatientIsLocked }), second.GetData("impediments"));
        }

        /// <summary>
        /// A finding that a client updates over the hosted finding data service (its first save creates it, the next one
        /// changes it) raises FindingModifiedEvent at another client, through the server's notification hub and the finding
        /// event bridge that the other client's start joined to it.
        /// </summary>
        [Fact]
        public void AFindingUpdatedAtOneClientIsModifiedAtAnother()
        {
            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Fay", LastName = "Finding", BirthDate = new DateTime(1990, 3, 4) });
            var client = StartClient(_server);
            client.DoCallBack(() => _client.Resolve<IFenterixEventAggregator>().GetEvent<FindingEvents.FindingModifiedEvent>()
                .Subscribe(args => Received.Add(args.Dto.Guid), FenterixThreadOption.PublisherThread, true));

            var findings = _server.Proxy<IFindingDataService>("findingDataService");
            var finding = findings.Save(new FindingDto { Guid = Guid.NewGuid(), PatientId = patient.Key, Title = "caries" });
            finding.Title = "caries, filled";
            findings.Save(finding);

            Assert.Equal(finding.Guid, NextReceived(client));
        }

        /// <summary>
        /// A patient that one client renames takes the new name at another client that has it open: that client's
        /// registration manager hears the update through its subscription for the patient, with the record before the save
        /// as the old one.
        /// </summary>
        [Fact]
        public void APatientRenamedAtOneClientTakesTheNewNameWhereAnotherHasItOpen()
        {
            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Ola", LastName = "Berg", BirthDate = new DateTime(1970, 5, 6), EntryDate = DateTime.Today });
            var (first, second) = (StartClient(_server), StartClient(_server));
            first.SetData("patient", patient.Guid);
            second.SetData("patient", patient.Guid);
            second.DoCallBack(() =>
            {
                _client.Resolve<IFenterixEventAggregator>().GetEvent<PatientRegistrationUpdatedEvent>().Subscribe(args =>
                {
                    AppDomain.CurrentDomain.SetData("change", args.OldModel.LastName + " > " + args.NewModel.LastName);
                    Received.Add(args.PatientGuid);
                }, FenterixThreadOption.PublisherThread, true);
                _client.Resolve<IPatientRegistrationManager>().RegisterPatient(_client.Resolve<IPatientManager>().TryGetPatient((Guid)AppDomain.CurrentDomain.GetData("patient"), false));
            });

            first.DoCallBack(() =>
            {
                var patients = _client.Resolve<IPatientManager>();
                var renamed = patients.GetEditModel(patients.TryGetPatient((Guid)AppDomain.CurrentDomain.GetData("patient"), false));
                renamed.LastName.Set("Bergstrom");
                patients.CreateOrUpdate(renamed);
            });

            Assert.Equal(patient.Guid, NextReceived(second));
            second.DoCallBack(() => AppDomain.CurrentDomain.SetData("name", _client.Resolve<IPatientRegistrationManager>().RegisteredPatient.LastName));
            Assert.Equal("Bergstrom", second.GetData("name"));
            Assert.Equal("Berg > Bergstrom", second.GetData("change"));
        }

        /// <summary>
        /// A session that the session gateway renames at one client reaches another client's subscription for all patients,
        /// as its session manager's title handler subscribes (the manager does not resolve under Mono: a service that it
        /// takes fails to load there). The gateway gets neither its render service nor the shell's image repository, which
        /// cannot load under Mono and which a rename does not use.
        /// </summary>
        [Fact]
        public void ASessionRenamedAtOneClientReachesTheSessionManagersTitleHandlerAtAnother()
        {
            var (first, second) = (StartClient(_server), StartClient(_server));
            var session = _server.Proxy<VelnoLin.Data.MediaManagement.Contracts.IMediaSessionDataService>("mediaSessionDataService").Save(new MediaSessionDto
                { Guid = Guid.NewGuid(), PatientGuid = Guid.NewGuid(), Title = "Recall", CreationTimeStamp = DateTime.Now, MediaWorkspaceDtos = new List<MediaWorkspaceDto>() });
            second.DoCallBack(() => _client.Resolve<IFenterixEventAggregator>().GetEvent<SessionEvents.MediaSessionTitleChangedEvent>()
                .Subscribe(args => Received.Add(args.SessionGuid)));

            first.SetData("session", session.Guid);
            first.DoCallBack(() => _client.Resolve<IUnityContainer>().Resolve<VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.IMediaSessionPersistenceGateway>(
                new ParameterOverride("renderService", null), new ParameterOverride("imageRepoCacheController", null)).RenameSession((Guid)AppDomain.CurrentDomain.GetData("session"), "Renamed"));

            Assert.Equal(session.Guid, NextReceived(second));
        }

        /// <summary>
        /// A medium that one client hides raises MediaHideEvent at another: the hide notification that the media manager
        /// publishes while sending is disabled (MediaManager.HideMedia, whose models Mono cannot build: IMediaBaseModel names
        /// WPF's BitmapSource) goes out through the first client's sending manager once that scope closes, and the other
        /// client's media event bridge raises the event.
        /// </summary>
        [Fact]
        public void AMediumHiddenAtOneClientIsHiddenAtAnother()
        {
            var (medium, patient) = (Guid.NewGuid(), Guid.NewGuid());
            var first = StartClient(_server);
            var second = StartClient(_server);
            second.SetData("patient", patient);
            // The bridge raises it for the subscribers of the patient's media (the patient screen's and the desks').
            second.DoCallBack(() => _client.Resolve<IFenterixEventAggregator>().GetEvent<MediaHideEvent>()
                .Subscribe(args => Received.Add(args.MediaGuids.Single()), FenterixThreadOption.PublisherThread, true, (Guid)AppDomain.CurrentDomain.GetData("patient")));

            first.SetData("hidden", new[] { medium, patient });
            first.DoCallBack(() =>
            {
                var hidden = (Guid[])AppDomain.CurrentDomain.GetData("hidden");
                using (new NotificationScope(NotificationScopeSelection.DisableSending))
                {
                    _client.Resolve<INotificationSendingManager>().PublishNotificationAsync(new PublishUseCaseNotificationRequest(new MediaHideNotification(new[] { hidden[0] }, hidden[1]), "Hide", hidden[1]));
                }
            });

            Assert.Equal(medium, NextReceived(second));
        }

        /// <summary>
        /// A package placed on the server (V3's package route) lands in the client's package folder at its start, before
        /// its plug-ins load.
        /// </summary>
        [Fact]
        public void APackagePlacedOnTheServerLandsInTheClientsPackageFolderAtItsStart()
        {
            var name = "testpackage" + Guid.NewGuid().ToString("N");
            var package = new MemoryStream();
            using (var archive = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                var manifest = ManifestSerialization.SerializeManifest(new ManifestInfo { Version = 1, ProductDescription = "test" });
                using (var entry = archive.CreateEntry("manifest.xml").Open())
                {
                    entry.Write(manifest, 0, manifest.Length);
                }

                using (var entry = archive.CreateEntry("TestModule.txt").Open())
                {
                    entry.WriteByte(7);
                }
            }

            using (var http = new HttpClient())
            {
                http.PutAsync(_server.AppServices + "v3/package/" + name, new ByteArrayContent(package.ToArray())).Result.EnsureSuccessStatusCode();
            }

            var client = StartClient(_server);
            client.DoCallBack(() => AppDomain.CurrentDomain.SetData("packages", _client.Resolve<IClientPackageManager>().GetDeploymentPath()));
            var folder = Path.Combine((string)client.GetData("packages"), name);
            try
            {
                Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(folder, "TestModule.txt")));
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// A global setting saved at one client (as the settings pages save it) comes back to both through the server's hub:
        /// the business event bridge of each raises ConfigurationChangedEvent for it, and neither ends.
        /// </summary>
        [Fact]
        public void AGlobalSettingSavedAtOneClientChangesItAtAnotherAndEndsNeither()
        {
            var (first, second) = (StartClient(_server), StartClient(_server));
            foreach (var client in new[] { first, second })
            {
                client.DoCallBack(() => _client.Resolve<IFenterixEventAggregator>().GetEvent<VelnoLin.Business.Model.Contracts.Events.ConfigurationChangedEvent>().Subscribe(args =>
                    Received.Add(args.ConfigurationStorageType == ConfigurationStorageLocation.Global ? Heard : Guid.NewGuid()), FenterixThreadOption.PublisherThread, true));
            }

            first.DoCallBack(() => _client.Resolve<VelnoLin.Business.Model.Contracts.Configuration.IFenterixCategorizedConfiguration>()
                .StoreGlobalConfigurationFor(new ImportLimitConfiguration { MaxNonVolumeItemsCount = new Random().Next(30, 1000) }));

            // The first one raises it itself, then for its notification, which the second one hears.
            Assert.Equal(new[] { Heard, Heard, Heard }, new[] { NextReceived(first), NextReceived(first), NextReceived(second) });
        }

        /// <summary>
        /// What the server's API tells over its V1 notification client reaches a client's listener: a network device
        /// registered over V3 tells DeviceListUpdatedNotification. (An image stored over V3 tells AcquisitionFinishedNotification
        /// the same way, but its upload builds an AcquisitionInfoS42, which holds a WPF Vector3D: not under Mono.)
        /// </summary>
        [Fact]
        public void ANetworkDeviceRegisteredOverV3ReachesAClientsDeviceListListener()
        {
            var client = StartClient(_server);
            client.DoCallBack(() => _client.Resolve<VelnoLin.Api.NotificationService.V1.INotificationClient>()
                .RegisterFor<Evvovik.Api.AppServices.V3.Types.Device.DeviceListUpdatedNotification>(notification => Received.Add(Heard)));

            new Evvovik.Api.AppServices.V3.Client.ServiceFacade(new Evvovik.Api.AppServices.V3.Client.AddressHelper(_server.AppServices.TrimEnd('/'))).RegisterOrUpdateDevice(
                new Evvovik.Api.AppServices.V3.Types.Device.DeviceRegistrationInfo { Uid = "v3-" + Guid.NewGuid().ToString("N"), DisplayName = "V3 sensor",
                    AcquisitionViewUrl = "http://localhost/acquire", DeviceStatusUrl = "http://localhost/status" });

            Assert.Equal(Heard, NextReceived(client));
        }

        /// <summary>
        /// A session that the session gateway saves at one client (on top of the recent list) reaches the session listeners
        /// of another (the patient card's, the timeline's). The gateway's render service and the shell's image repository
        /// cannot load under Mono: it gets neither, as this save uses neither.
        /// </summary>
        [Fact]
        public void ASessionSavedAtOneClientReachesTheSessionListenersOfAnother()
        {
            var (first, second) = (StartClient(_server), StartClient(_server));
            var session = _server.Proxy<VelnoLin.Data.MediaManagement.Contracts.IMediaSessionDataService>("mediaSessionDataService").Save(new MediaSessionDto
                { Guid = Guid.NewGuid(), PatientGuid = Guid.NewGuid(), Title = "Recall", CreationTimeStamp = DateTime.Now, MediaWorkspaceDtos = new List<MediaWorkspaceDto>() });
            second.DoCallBack(() => _client.Resolve<VelnoLin.Api.NotificationService.V1.INotificationClient>()
                .RegisterFor<VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.MediaSessionsPersistenceChangedNotification>(notification => Received.Add(notification.SessionGuid)));

            first.SetData("session", session.Guid);
            first.DoCallBack(() => _client.Resolve<IUnityContainer>().Resolve<VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.IMediaSessionPersistenceGateway>(
                new ParameterOverride("renderService", null), new ParameterOverride("imageRepoCacheController", null)).PushSessionOnTopOfRecentList((Guid)AppDomain.CurrentDomain.GetData("session")));

            Assert.Equal(session.Guid, NextReceived(second));
        }

        /// <summary>
        /// What one client changes runs another's V1 listeners for the types that its screens' listeners name (read from
        /// the library, as these WPF-bound models cannot load under Mono): the patient screen's, which re-reads its list,
        /// for a patient renamed, the timeline's for a finding and a medium changed, the media catalog's for a medium
        /// changed, V3's settings observer's for a global setting saved.
        /// </summary>
        [Fact]
        public void WhatOneClientChangesRunsTheListenersOfAnothersScreens()
        {
            var listeners = new[] { "Evvovik.Business.PatientManagement.PatientManagementModel PatientNotification",
                "Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMediaViewModel FindingNotification",
                "Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMediaViewModel MediaChangedNotification",
                "Evvovik.Business.MediaManagement.MediaCatalogModelBase MediaChangedNotification",
                "Evvovik.Api.Planning.V3.Internal.Settings.SystemSettingsObserver ConfigurationChangedNotification" };
            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Ivar", LastName = "Lund", BirthDate = new DateTime(1975, 2, 3), EntryDate = DateTime.Today });
            var (first, second) = (StartClient(_server), StartClient(_server));
            second.SetData("listened", listeners.Select(listener => listener.Split(' ')).Select(listener => ((Mono.Cecil.GenericInstanceMethod)ClientContainerTests.Calls(ExaminationViewsTests.Library.GetType(listener[0]),
                method => method is Mono.Cecil.GenericInstanceMethod generic && method.Name == "RegisterFor" && generic.GenericArguments[0].Name == listener[1]).Single().Operand).GenericArguments[0].FullName).ToArray());
            second.DoCallBack(() =>
            {
                var listened = (string[])AppDomain.CurrentDomain.GetData("listened");
                for (var i = 0; i < listened.Length; i++)
                {
                    typeof(ClientServerProgramTests).GetMethod(nameof(Listen), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(FenterixModuleBase).Assembly.GetType(listened[i], true))
                        .Invoke(null, new object[] { new Guid(i + 1, 0, 0, new byte[8]) });
                }
            });

            first.SetData("patient", patient.Guid);
            first.DoCallBack(() =>
            {
                var patients = _client.Resolve<IPatientManager>();
                var renamed = patients.GetEditModel(patients.TryGetPatient((Guid)AppDomain.CurrentDomain.GetData("patient"), false));
                renamed.LastName.Set("Lunde");
                patients.CreateOrUpdate(renamed);
                _client.Resolve<IFindingDataService>().Save(new FindingDto { Guid = Guid.NewGuid(), PatientId = renamed.Key.Value, Title = "caries" });
                SaveAndRenameMedium(renamed.Key.Value);
                _client.Resolve<VelnoLin.Business.Model.Contracts.Configuration.IFenterixCategorizedConfiguration>()
                    .StoreGlobalConfigurationFor(new ImportLimitConfiguration { MaxNonVolumeItemsCount = new Random().Next(30, 1000) });
            });

            var heard = new List<Guid> { NextReceived(second) };
            while (heard.Last() != Guid.Empty && heard.Distinct().Count() < listeners.Length)
            {
                heard.Add(NextReceived(second));
            }

            Assert.Equal(listeners, heard.Where(tag => tag != Guid.Empty).Distinct().OrderBy(tag => tag).Select(tag => listeners[tag.ToByteArray()[0] - 1]));
        }

        /// <summary>
        /// Saves a medium of the patient over this client's media data service and renames it (its record saved again,
        /// for which the data service sends the changed notification); answers its guid.
        /// </summary>
        private static Guid SaveAndRenameMedium(int patientKey)
        {
            var (media, guid) = (_client.Resolve<IMediaBaseDataService>(), Guid.NewGuid());
            var descriptor = _client.Resolve<IMediaBaseDescriptorDataService>().Save(new MediaBaseDescriptorDto { LogicalName = "Pano-" + guid.ToString("N"), Category = VelnoLin.Tools.Extensions.Media.MediaCategory.RasterImage });
            var medium = media.Save(new MediaBaseDto(descriptor) { Guid = guid, Name = "pano", PatientKey = patientKey, RootNode = guid });
            medium.Name = "pano, renamed";
            media.Save(medium);
            return guid;
        }

        /// <summary>
        /// A V1 listener for T at this client that hands on the tag.
        /// </summary>
        private static void Listen<T>(Guid tag) => _client.Resolve<VelnoLin.Api.NotificationService.V1.INotificationClient>().RegisterFor<T>(notification => Received.Add(tag));

        /// <summary>
        /// What a client's event handed on next (in its domain), if it came within a minute.
        /// </summary>
        private static Guid NextReceived(AppDomain client)
        {
            client.DoCallBack(() => AppDomain.CurrentDomain.SetData("received", Received.TryTake(out var received, TimeSpan.FromSeconds(60)) ? received : Guid.Empty));
            return (Guid)client.GetData("received");
        }

        internal static AppDomain StartClient(ServerProgramFixture server)
        {
            // Mono does not unload a domain whose threads still run: it ends with the test host.
            var domain = AppDomain.CreateDomain("Sidexis4", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = server.ClientConfiguration("Sidexis4") });
            domain.DoCallBack(() =>
            {
                StandaloneServerContainerTests.UseAssemblyResolverWithoutEntryAssembly();
                var bootstrapper = new FenterixBootstrapper(ClientMappings.GetMappings(ClientMappings.Role, new string[0]).Select(configuration => new WithoutWpf(configuration)).ToList(),
                    "DISABLED", "DISABLED", ModuleFilter.CreateAndConfigureBySection(), ClientMappings.GetExecutionContext(ClientMappings.Role));
                bootstrapper.Run();
                _client = bootstrapper.Container;
            });
            return domain;
        }

        /// <summary>
        /// A configuration's registrations and components but where the absence of WPF stops them under Mono (then its
        /// components, which take its registrations, are left out too).
        /// </summary>
        private sealed class WithoutWpf : FenterixBootstrapperConfigurationBase
        {
            private readonly IFenterixBootstrapperConfiguration _configuration;
            private bool _stopped;

            public WithoutWpf(IFenterixBootstrapperConfiguration configuration) => _configuration = configuration;

            public override void ConfigureContainer(IFenterixContainer container) => Run(container, () => _configuration.ConfigureContainer(container));

            public override void InitializeComponents(IFenterixContainer container) => Run(container, () => _configuration.InitializeComponents(container));

            private void Run(IFenterixContainer container, Action part)
            {
                try
                {
                    if (!_stopped)
                    {
                        part();
                    }
                }
                catch (Exception e) when (e is FileNotFoundException missing && missing.FileName.StartsWith("Presentation") || e is TypeLoadException)
                {
                    // The client's own configuration: its connection to its server, which its components take, names no WPF type.
                    if (_configuration is ClientConfiguration client)
                    {
                        client.ConfigureServerConnection(container);
                    }
                    else
                    {
                        _stopped = true;
                    }
                }
            }
        }

        /// <summary>
        /// A patient's subscriber at one client hears once a medium of the patient renamed at another (its record saved again
        /// over that client's media data service) and hidden there (as MediaManager.HideMedia publishes it): its media event
        /// bridge holds a subscription for all patients and one for the patient, and each raises the notification for the
        /// subscribers of its own kind.
        /// </summary>
        [Fact]
        public void APatientsSubscriberHearsAMediumHiddenAndRenamedAtAnotherClientOnce()
        {
            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Ida", LastName = "Lund", BirthDate = new DateTime(1975, 8, 9) });
            var (first, second) = (StartClient(_server), StartClient(_server));
            second.SetData("patient", patient.Guid);
            second.DoCallBack(() =>
            {
                var (events, patientGuid) = (_client.Resolve<IFenterixEventAggregator>(), (Guid)AppDomain.CurrentDomain.GetData("patient"));
                events.GetEvent<MediaHideEvent>().Subscribe(args => Received.Add(args.MediaGuids.Single()), FenterixThreadOption.PublisherThread, true, patientGuid);
                events.GetEvent<MediaChangedEvent>().Subscribe(args => Received.Add(Heard), FenterixThreadOption.PublisherThread, true, patientGuid);
            });

            first.SetData("patient", patient.Guid);
            first.SetData("key", patient.Key);
            first.DoCallBack(() =>
            {
                var (patientGuid, guid) = ((Guid)AppDomain.CurrentDomain.GetData("patient"), SaveAndRenameMedium((int)AppDomain.CurrentDomain.GetData("key")));
                using (new NotificationScope(NotificationScopeSelection.DisableSending))
                {
                    _client.Resolve<INotificationSendingManager>().PublishNotificationAsync(new PublishUseCaseNotificationRequest(new MediaHideNotification(new[] { guid }, patientGuid), "Hide", patientGuid));
                }

                AppDomain.CurrentDomain.SetData("medium", guid);
            });

            Assert.Equal(new[] { (Guid)first.GetData("medium"), Heard }.OrderBy(guid => guid), new[] { NextReceived(second), NextReceived(second) }.OrderBy(guid => guid));
            second.DoCallBack(() => AppDomain.CurrentDomain.SetData("more", Received.TryTake(out _, TimeSpan.FromSeconds(2))));
            Assert.False((bool)second.GetData("more"));
        }

        /// <summary>
        /// The subscription for a patient that a client's media event bridge holds while the event has subscribers for the
        /// patient ends with the last of them: after each round of subscribing and unsubscribing, the client's receiving
        /// manager holds the subscriptions that it held before.
        /// </summary>
        [Fact]
        public void ABridgesSubscriptionForAPatientEndsWithItsLastSubscriber()
        {
            var client = StartClient(_server);
            client.DoCallBack(() =>
            {
                var subscriptions = (System.Collections.ICollection)typeof(NotificationReceivingManager).GetField("_subscriptions", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(_client.Resolve<INotificationReceivingManager>());
                var (hide, patient) = (_client.Resolve<IFenterixEventAggregator>().GetEvent<MediaHideEvent>(), Guid.NewGuid());
                AppDomain.CurrentDomain.SetData("extra", Enumerable.Range(0, 20).Max(round =>
                {
                    var held = subscriptions.Count;
                    hide.Unsubscribe(hide.Subscribe(args => { }, FenterixThreadOption.PublisherThread, true, patient));
                    return subscriptions.Count - held;
                }));
            });

            Assert.Equal(0, client.GetData("extra"));
        }
    }
}
