using System;
using System.IO;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.Services.Base;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The media layer of the data server on the SQLite database of <see cref="DataLayerSqliteTests"/>, joined as the
    /// standalone server configuration joins it: the media share of MediaShare.config, the virtual storage on it, the
    /// chunk repository and service, and the media base and move media data services.
    /// </summary>
    [Collection("SQLite data layer")]
    public class MediaLayerTests
    {
        /// <summary>
        /// MediaShare.config beside the test assembly names one media share folder for the test run, as a program's
        /// MediaShare.config names its PDATA share; the folder goes when the test run ends.
        /// </summary>
        internal static readonly Lazy<string> MediaShareFolder = new Lazy<string>(() =>
        {
            var folder = RemovedWhenTheRunEnds(Path.Combine(Path.GetTempPath(), "fenterix-pdata-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RepositoryRootSection.ConfigurationFileName),
                "<?xml version=\"1.0\"?><configuration><configSections>" +
                "<section name=\"RepositoryRoot\" type=\"VelnoLin.Tools.RepositoryRootSection, Fenterix\"/></configSections>" +
                $"<RepositoryRoot uncPath=\"{folder}\" secUncPath=\"{folder}\"/></configuration>");
            return folder;
        });

        /// <summary>A test's temporary folder, removed when the test run ends.</summary>
        internal static string RemovedWhenTheRunEnds(string folder)
        {
            EventHandler remove = (sender, args) =>
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
            };
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
            return folder;
        }

        private sealed class Layer
        {
            public Layer()
            {
                _ = MediaShareFolder.Value;
                var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
                Assert.Equal(string.Empty, error);
                SessionFactory = sessionFactory;
                Share = new MediaShare();
                var locationProvider = new VirtualStorageLocationProvider();
                ChunkRepository = new ChunkFileRepository(new VirtualStorage(Share, locationProvider, LoggerService.GetInstance()));
                Chunks = new ChunkService(ChunkRepository, LoggerService.GetInstance());
                var repository = new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance());
                var eventAggregator = new FenterixEventAggregator();
                Media = new MediaBaseDataService(new NHibernateDbQueryProvider(sessionFactory), repository,
                    new NotificationSendingManager(new StandaloneNotificationSender(new StandaloneNotificationReceiver())), eventAggregator);
                Move = new MoveMediaDataService(locationProvider, repository, ChunkRepository, LoggerService.GetInstance(), eventAggregator);
            }

            public NHibernateSessionFactory SessionFactory { get; }
            public MediaShare Share { get; }
            public ChunkFileRepository ChunkRepository { get; }
            public ChunkService Chunks { get; }
            public MediaBaseDataService Media { get; }
            public MoveMediaDataService Move { get; }

            public PatientDto Patient(string lastName)
            {
                var patient = new PatientDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = lastName, Sex = Sex.Female, EntryDate = DateTime.Now };
                using (var session = SessionFactory.GetNewSession())
                {
                    session.Save(patient);
                    session.Flush();
                }
                return patient;
            }

            /// <summary>
            /// A stored raster image of the patient, below the given root (or a root itself), with its data file on the
            /// media share at the virtual path of its record.
            /// </summary>
            public MediaBaseDto Image(PatientDto patient, byte[] data, MediaBaseDto root = null)
            {
                var descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Intraoral-" + Guid.NewGuid().ToString("N"), Category = MediaCategory.RasterImage };
                using (var session = SessionFactory.GetNewSession())
                {
                    session.Save(descriptor);
                    session.Flush();
                }
                var guid = Guid.NewGuid();
                var image = Media.Save(new MediaBaseDto(descriptor)
                {
                    Guid = guid, Name = "bitewing", PatientKey = patient.Key, Parent = root?.Guid, RootNode = root?.Guid ?? guid
                });
                image.FilePath = Chunks.GetVirtualPath(image) + ".dcm";
                Chunks.Save(image.FilePath, data);
                return Media.Save(image);
            }

            public string FileOnShare(string virtualPath) => Path.Combine(Share.UncPath, virtualPath.Replace('\\', Path.DirectorySeparatorChar));
        }

        [Fact]
        public void AnImageIsStoredInItsPatientsFolderOnTheShareListedBelowItsRootAndReadBack()
        {
            var layer = new Layer();
            var patient = layer.Patient("Kern");
            var root = layer.Image(patient, new byte[] { 9 });
            var data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();

            var image = layer.Image(patient, data, root);

            Assert.Equal($@"P_{patient.Key / 100:D4}\P_{patient.Key:D6}\{image.Key:D9}_RasterImage.dcm", image.FilePath.Replace('/', '\\'));
            Assert.Equal(data, File.ReadAllBytes(layer.FileOnShare(image.FilePath)));
            Assert.Equal(new[] { image.Guid }, layer.Media.GetMediaBaseChildren(root.Guid).Select(m => m.Guid).ToArray());
            Assert.Equal(new[] { image.Guid }, layer.Media.GetTreeElementsForMedia(root.Guid).Select(m => m.Guid).ToArray());
            var stored = layer.Media.GetByGuid(image.Guid);
            Assert.Equal((patient.Key, root.Guid, image.FilePath), (stored.PatientKey.Value, stored.RootNode, stored.FilePath));
            Assert.Equal(data, layer.Chunks.TryLoad(stored.FilePath));
            Assert.Null(layer.Chunks.TryLoad(stored.FilePath + ".missing"));
        }

        [Fact]
        public void AMovedImageTakesItsFileIntoTheOtherPatientsFolderAndLeavesNothingBehind()
        {
            var layer = new Layer();
            var from = layer.Patient("Kern");
            var to = layer.Patient("Brandt");
            var data = new byte[] { 1, 2, 3, 4 };
            var image = layer.Image(from, data);
            var oldFile = layer.FileOnShare(image.FilePath);

            Assert.True(layer.Move.MoveMediaToPatient(image, to.Key));

            var moved = layer.Media.GetByGuid(image.Guid);
            Assert.Equal(to.Key, moved.PatientKey);
            Assert.StartsWith($@"P_{to.Key / 100:D4}\P_{to.Key:D6}\", moved.FilePath.Replace('/', '\\'));
            Assert.Equal(data, File.ReadAllBytes(layer.FileOnShare(moved.FilePath)));
            Assert.False(File.Exists(oldFile));
            Assert.True(layer.Move.MoveMediaToPatient(moved, to.Key));
        }

        [Fact]
        public void ADeletedImageIsTaggedWithItsDateAndARestoredOneLosesBoth()
        {
            var layer = new Layer();
            var image = layer.Image(layer.Patient("Kern"), new byte[] { 7 });

            layer.Media.AddDeletionTag(image.Key, null, 0);
            var deleted = layer.Media.GetByGuid(image.Guid);
            Assert.True(deleted.IsDeleted);
            Assert.NotNull(deleted.DeletionDate);

            layer.Media.RemoveDeletionTag(image.Key);
            var restored = layer.Media.GetByGuid(image.Guid);
            Assert.False(restored.IsDeleted);
            Assert.Null(restored.DeletionDate);

            layer.Chunks.DeleteChunk(restored.FilePath);
            Assert.False(File.Exists(layer.FileOnShare(restored.FilePath)));
        }
    }
}
