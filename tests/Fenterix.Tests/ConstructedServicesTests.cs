using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ImpromptuInterface;
using Microsoft.Practices.Unity;
using VelnoLin;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Common.Registration;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The classes whose fields only their constructors set, as the bootstrapper joins them for a client in the
    /// Standalone role (the server's data layer in-process) up to the essential layer, on the SQLite database of
    /// <see cref="DataLayerSqliteTests"/> and the media share that MediaShare.config names, <see cref="MediaLayerTests"/>' folder.
    /// </summary>
    [Collection("SQLite data layer")]
    public class ConstructedServicesTests : IClassFixture<ConstructedServicesTests.Program>
    {
        private readonly Program _program;

        public ConstructedServicesTests(Program program) => _program = program;

        public sealed class Program : IDisposable
        {
            private readonly FenterixBootstrapper _bootstrapper;

            public Program()
            {
                UseTestDatabase();
                _bootstrapper = new FenterixBootstrapper(new BootstrapperConfigurationFactory().GetMappings(new ClientRoleRequirement(RestRole.Standalone), new EssentialLayerRequirement()),
                    "DISABLED", "DISABLED", ModuleFilter.CreateAndConfigureBySection(), ModuleExecutionContext.Standalone);
                _bootstrapper.Run();
            }

            public IFenterixContainer Container => _bootstrapper.Container;

            /// <summary>
            /// The SQLite database and media share of the data layer's tests, named beside the test assembly as beside a
            /// program, the data-encryption certificate and the assembly resolver, for a bootstrapper in this domain.
            /// </summary>
            internal static void UseTestDatabase()
            {
                Assert.Equal(string.Empty, DataLayerSqliteTests.Database.Value.Error);
                _ = MediaLayerTests.MediaShareFolder.Value;
                TestCertificates.EnsureDataEncryptionInstalled();
                File.Copy(DataLayerSqliteTests.ConfigFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hibernate.cfg"), true);
                StandaloneServerContainerTests.UseAssemblyResolverWithoutEntryAssembly();
            }

            public void Dispose()
            {
                PatientDataLayerTests.StopSavingLastMediaDates(Container.Resolve<IUnityContainer>().Resolve<LegacyPatientDataService>());
                _bootstrapper.Shutdown();
            }
        }

        /// <summary>
        /// What the client's modules do at start-up (the light desk, compare and 3D modules register their workspace
        /// prototypes, whose classes are WPF's, so a plain prototype stands in for them): the workspace manager takes
        /// each into its catalog once and announces it.
        /// </summary>
        [Fact]
        public void AWorkspacePrototypeRegistersOnceWithTheWorkspaceManager()
        {
            var calls = new ProgramsTests.Calls();
            calls.Answers["get_LogicalTypeName"] = _ => "CompareDesk";
            var prototype = calls.ActLike<IMediaWorkspacePrototype>();
            calls.Answers["Equals"] = other => ReferenceEquals(other[0], prototype);
            var manager = _program.Container.Resolve<IMediaWorkspaceManager>();
            var announced = 0;
            manager.WorkspacePrototypeAdded += (sender, args) => announced++;

            manager.RegisterPrototype(prototype);
            manager.RegisterPrototype(prototype);

            Assert.Contains(prototype, manager.MediaWorkspaceCatalog);
            Assert.Equal(1, announced);
        }

        /// <summary>
        /// A medium's metadata is stored on the media share that MediaShare.config names through the chunk service and its namespace, read back and
        /// deleted; each store and delete asks the external metadata repository for the target's streams.
        /// </summary>
        [Fact]
        public void AMediasMetadataIsStoredReadAndDeletedThroughItsNamespace()
        {
            var media = _program.Container.Resolve<INamespaceRepository>().GetNamespaceFor(MediaBaseModelConstants.GenericMetadataNamespaceName);
            var guid = Guid.NewGuid();

            media.StoreMetadataFor(new MediaBaseMetadata { Name = "Bitewing", CustomRegion = "17" }, typeof(IMediaBaseModel), guid);
            Assert.True(Directory.Exists(Path.Combine(MediaLayerTests.MediaShareFolder.Value, "Metadata")));

            var stored = (MediaBaseMetadata)media.LoadMetadataFor(guid, typeof(IMediaBaseModel), typeof(MediaBaseMetadata));
            Assert.Equal(("Bitewing", "17"), (stored.Name, stored.CustomRegion));
            Assert.NotEmpty(media.DeleteMetadataFor(guid, typeof(IMediaBaseModel), typeof(MediaBaseMetadata)));
            Assert.False(media.HasMetadataFor(guid, typeof(IMediaBaseModel), typeof(MediaBaseMetadata)));
        }

        /// <summary>
        /// The external metadata repository lists a target's key-value entries for the key-value system (as the planning
        /// API's storage service lists its keys) and its namespace metadata for the SQL system, each from its own folder.
        /// </summary>
        [Fact]
        public void TheExternalMetadataRepositoryListsEachSystemsFilesFromItsOwnFolder()
        {
            var guid = Guid.NewGuid();
            _program.Container.Resolve<INamespaceRepository>().GetNamespaceFor(MediaBaseModelConstants.GenericMetadataNamespaceName)
                .StoreMetadataFor(new MediaBaseMetadata { Name = "Bitewing" }, typeof(IMediaBaseModel), guid);
            _program.Container.Resolve<IKeyValueStore>().Save(guid, "Planning", "notes", new MediaBaseMetadata { Name = "Plan" });

            var repository = _program.Container.Resolve<IExternalMetadataRepository>();
            string[] keyValue = new string[0], sql = new string[0];
            // The repository's index follows the share's folder events.
            for (var waited = 0; waited < 30 && (keyValue.Length == 0 || sql.Length == 0); waited++)
            {
                System.Threading.Thread.Sleep(waited == 0 ? 0 : 500);
                keyValue = repository.FindSubPathsForTargets(new[] { guid }, MetadataSystem.KeyValueStore);
                sql = repository.FindSubPathsForTargets(new[] { guid }, MetadataSystem.Sql);
            }

            Assert.Equal(Path.Combine("Metadata.KeyValueStore", guid.ToString("D").Substring(0, 4), guid.ToString("D"), "Planning", "notes"), Assert.Single(keyValue));
            Assert.All(sql, path => Assert.StartsWith("Metadata" + Path.DirectorySeparatorChar, path));
            Assert.NotEmpty(sql);
        }

        /// <summary>
        /// The external metadata repository's index, told that the SQL system's folder (Metadata) was deleted, drops that
        /// folder's entries only: the key-value system's folder, whose name begins with the same name, keeps its own.
        /// </summary>
        [Fact]
        public void TheExternalMetadataIndexKeepsTheKeyValueFolderWhenTheMetadataFolderIsDeleted()
        {
            var share = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string Target(Guid guid)
            {
                var folder = Directory.CreateDirectory(Path.Combine(share, "Metadata.KeyValueStore", guid.ToString("D").Substring(0, 4), guid.ToString("D"))).FullName;
                File.WriteAllText(Path.Combine(folder, "notes.xml"), "");
                return folder;
            }
            var kept = Guid.NewGuid();
            Target(kept);
            Directory.CreateDirectory(Path.Combine(share, "Metadata"));
            var events = new Dictionary<string, VelnoLin.Tools.Extensions.IO.DirectoryPayload>();
            var repository = new VelnoLin.Business.Model.ExternalMetaData.ExternalMetadataRepository(TiltHeadTests.StandIn<VelnoLin.Tools.IMediaShare>(call => share),
                TiltHeadTests.StandIn<VelnoLin.Tools.Extensions.IO.IDirectoryWatcher>(call => { events[call.MethodName] = (VelnoLin.Tools.Extensions.IO.DirectoryPayload)call.Args[0]; return null; }));

            events["add_DirectoryDeleted"](Path.Combine(share, "Metadata"));
            // The index applies its events in order: once a folder created after the deletion is listed, the deletion is done.
            var created = Guid.NewGuid();
            events["add_DirectoryCreated"](Target(created));
            for (var waited = 0; waited < 50 && repository.FindSubPathsForTargets(new[] { created }, MetadataSystem.KeyValueStore).Length == 0; waited++)
                System.Threading.Thread.Sleep(100);

            Assert.Single(repository.FindSubPathsForTargets(new[] { created }, MetadataSystem.KeyValueStore));
            Assert.Single(repository.FindSubPathsForTargets(new[] { kept }, MetadataSystem.KeyValueStore));
            Directory.Delete(share, true);
        }

        /// <summary>
        /// The viewset repository, as the V5 viewset routes (GET, PUT) and the viewset mutation service use it, keeps a
        /// viewset scan's layout in the viewset namespace, and an order's view box, which it attaches, reads and detaches.
        /// </summary>
        [Fact]
        public void AViewsetsLayoutAndAnOrdersViewBoxAreKeptThroughTheViewsetRepository()
        {
            var repository = _program.Container.Resolve<IViewsetRepository>();
            var scan = Guid.NewGuid();
            var layout = new ViewsetDto { AssociatedMediaDescriptorName = "Viewset.Status4", ViewBoxes = new List<ViewBoxDto> { new ViewBoxDto { AnatomicRegion = "18", AssociatedImageGuid = Guid.NewGuid() } } };

            repository.SaveMetadata(scan, layout);

            var loaded = repository.LoadMetadata(scan);
            Assert.Equal("Viewset.Status4", loaded.AssociatedMediaDescriptorName);
            Assert.Equal((layout.ViewBoxes[0].AnatomicRegion, layout.ViewBoxes[0].AssociatedImageGuid), (loaded.ViewBoxes.Single().AnatomicRegion, loaded.ViewBoxes.Single().AssociatedImageGuid));

            var orderGuid = Guid.NewGuid();
            var order = TiltHeadTests.StandIn<IOrderModel>(call => call.MethodName == "get_Guid" ? (object)orderGuid : null);
            repository.AttachViewBoxDtoAsMetadata(order, layout.ViewBoxes[0]);
            Assert.Equal("18", repository.TryGetViewBoxDtoFromOrderMetaData(order).AnatomicRegion);
            repository.DetachViewBoxDtoAsMetadata(order, layout.ViewBoxes[0]);
            Assert.Null(repository.TryGetViewBoxDtoFromOrderMetaData(order));
        }

        /// <summary>
        /// The session gallery's list and its rename and delete, through the session persistence gateway, of a session
        /// that is stored as the gateway's save stores it (the media session data service). The save itself draws its
        /// preview with WPF, and the render service (whose Render returns a BitmapSource) and the shell's image repository
        /// that the gateway takes cannot load under Mono: the gateway gets neither, as the list, rename and delete use neither.
        /// </summary>
        [Fact]
        public void ASessionStoredForAPatientIsListedRenamedAndDeletedThroughTheSessionGateway()
        {
            var gateway = _program.Container.Resolve<IUnityContainer>().Resolve<IMediaSessionPersistenceGateway>(
                new ParameterOverride("renderService", null), new ParameterOverride("imageRepoCacheController", null));
            var patient = Guid.NewGuid();
            var session = _program.Container.Resolve<IMediaSessionDataService>().Save(new MediaSessionDto
                { Guid = Guid.NewGuid(), PatientGuid = patient, Title = "Caries check", CreationTimeStamp = DateTime.Now, MediaWorkspaceDtos = new List<MediaWorkspaceDto>() });

            Assert.Equal(session.Guid, Assert.Single(gateway.GetSessionsForPatient(patient, false)).Guid);
            gateway.RenameSession(session.Guid, "Recall");
            Assert.Equal("Recall", Assert.Single(gateway.GetSessionsForPatient(patient, false)).Title);
            Assert.True(gateway.DeleteSession(session.Guid));
            Assert.Empty(gateway.GetSessionsForPatient(patient, false));
        }
    }
}
