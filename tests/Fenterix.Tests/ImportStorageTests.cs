using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evvovik.Business.Import;
using Evvovik.Business.Import.Contracts;
using Evvovik.MediaImExport.FileImport;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.MediaService;
using Evvovik.MediaStorage.RawInfo;
using Microsoft.Practices.Unity;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.Model.Locking;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.UserManagement;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The import's duplicate check and the media storage's volume loading. Gathering image files and building raster
    /// or volume models touch WPF's pixel formats and 3D types, which Mono lacks; those jobs are followed through the code.
    /// </summary>
    [Collection("SQLite data layer")]
    public class ImportStorageTests
    {
        /// <summary>
        /// The duplicate check of the import worker, against the patient's stored media on SQLite through the media
        /// manager and among the items of one import: a stored image's hash is refused, the second of two equal new
        /// images too, the first new one passes.
        /// </summary>
        [Fact]
        public async Task TheDuplicateCheckRefusesStoredMediaAndRepeatsWithinTheImport()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var logger = LoggerService.GetInstance();
            var eventAggregator = new FenterixEventAggregator();
            var receiver = new StandaloneNotificationReceiver();
            var notificationManager = new NotificationManager(new NotificationRegistry(), receiver);
            var sendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
            var repository = new NHibernateDataRepository(sessionFactory, logger);
            var queryProvider = new NHibernateDbQueryProvider(sessionFactory);
            var container = new FenterixContainer(new UnityContainer());
            var userManager = new UserManager(container, new UserDataService(repository), new RoleDataService(repository), eventAggregator,
                new CachingHelper<Array>(), notificationManager);
            var lockService = LockServerParticipantsFactory.CreateLockService(logger, notificationManager, sendingManager);
            var locker = new Locker(LockClientParticipantsFactory.CreateLockManager(lockService, logger, notificationManager, new NotificationReceivingManager(receiver)),
                lockService, logger, eventAggregator);
            locker.Initialize("ImportStorageTests");
            var mediaBaseDataService = new MediaBaseDataService(queryProvider, repository, sendingManager, eventAggregator);
            PatientManager patientManager = null;
            patientManager = new PatientManager(logger, eventAggregator, new PatientCompactDataService(queryProvider),
                new PatientStorageService(null, queryProvider, new NHibernateDbEntityScopedManipulator(logger, sessionFactory), null, sendingManager, null),
                new PatientModelFactory(() => patientManager, userManager), new PatientLegacyModelFactory(() => patientManager, userManager), userManager,
                new MediaQueryDataService(repository), mediaBaseDataService, new MediaSessionDataService(repository, queryProvider), locker);
            var mediaManager = new MediaManager(container, patientManager, locker, new MediaManagerClientCachingStrategy(locker, logger), mediaBaseDataService,
                null, null, new MediaQueryDataService(repository), () => null, () => null, eventAggregator, logger, sendingManager,
                new MediaBaseDescriptorDataService(repository, notificationManager, sendingManager));

            var editModel = patientManager.GetEditModel(null);
            editModel.FirstName.Set("Ines");
            editModel.LastName.Set("Import-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            editModel.BirthDate.Set(new DateTime(1975, 2, 3));
            var patient = await ((IPatientManager)patientManager).CreateOrUpdateAsync(editModel);
            var storedHash = "stored-" + Guid.NewGuid().ToString("N");
            StoreImage(sessionFactory, mediaBaseDataService, patient, storedHash);

            var newHash = "new-" + Guid.NewGuid().ToString("N");
            var items = new[] { Item(storedHash, patient), Item(newHash, patient), Item(newHash, patient), Item(newHash, null) };
            new DuplicateChecker(mediaManager).PerformCompleteCheck(items);

            Assert.Equal(MediaDuplicationType.Duplicate, items[0].MediaDuplicationType);
            Assert.Equal(MediaDuplicationType.None, items[1].MediaDuplicationType);
            Assert.Equal(MediaDuplicationType.DuplicateImplicit, items[2].MediaDuplicationType);
            // Without a patient an item is not matched against stored media, nor grouped with the patient's items.
            Assert.Equal(MediaDuplicationType.None, items[3].MediaDuplicationType);
        }

        /// <summary>
        /// The patient of imported media (a Wrap&amp;Go or DICOM file's name and birth date) on SQLite: the import's model
        /// factories create the patient when none matches, and the next import of that patient finds it, as the import
        /// list's match does, instead of creating it again.
        /// </summary>
        [Fact]
        public void AnImportedPatientIsCreatedOnceAndThenMatched()
        {
            var layer = new PatientLayer();
            var info = new PatientImportInfo("Ines", "Import-" + Guid.NewGuid().ToString("N").Substring(0, 8), new DateTime(1975, 2, 3));
            var factories = new ModelImportFactories(layer.PatientManager, layer.UserManager, null, null, null);

            var created = factories.GetOrCreatePatient(info);

            Assert.Equal(created.Guid, factories.GetOrCreatePatient(info).Guid);
            Assert.Equal(created.Guid, layer.PatientManager.TryFindPatientForImport(info, out var isAmbiguous)?.Guid);
            Assert.False(isAmbiguous);
        }

        /// <summary>
        /// A TIFF's patient from its device plugin data, whose birth date names a day that its month lacks: the patient is
        /// read without that date, instead of the gathering of the file throwing.
        /// </summary>
        [Fact]
        public void ATiffPatientsBirthDateOnADayItsMonthLacksIsLeftOut()
        {
            var pluginData = new XElement("DEVICEPLUGIN", new XElement("IMAGEDESCRIPTION",
                new XElement("PATIENT", new XAttribute("lastname", "Doe"), new XAttribute("birthdate", "2001-02-30"))));
            var privateTag = new XElement("EXTENSION", new XElement("DEVICEPLUGINDATA", new XAttribute("data", pluginData.ToString())));

            var info = TiffDataHelpers.GetPatientInfo(new List<FreeImageTiffTag>
                { new FreeImageTiffTag(0, "EvvovikPrivateTag", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, privateTag.ToString()) });

            Assert.Equal("Doe", info?.LastName);
            Assert.Null(info?.BirthDate);
        }

        private static IMediaImportItem Item(string importHash, IPatientModel patient)
        {
            var mediaInfo = new MediaInfo((factory, progress, parent) => throw new InvalidOperationException(), "scan.png", "Image2D.ColorPhoto",
                null, 100, importHash, null, null);
            return new MediaImportItemSlim(mediaInfo) { AssignedPatient = patient, IsSelfContained = true };
        }

        private static void StoreImage(NHibernateSessionFactory sessionFactory, MediaBaseDataService media, IPatientModel patient, string importHash)
        {
            var descriptor = new MediaBaseDescriptorDto { LogicalName = "Image2D.Import-" + Guid.NewGuid().ToString("N"), Category = MediaCategory.RasterImage };
            using (var session = sessionFactory.GetNewSession())
            {
                session.Save(descriptor);
                session.Flush();
            }
            var guid = Guid.NewGuid();
            media.Save(new MediaBaseDto(descriptor) { Guid = guid, Name = "photo", PatientKey = patient.Key, RootNode = guid, ImportHash = importHash });
        }

        /// <summary>
        /// A DICOM multi-frame volume as the volume saver writes it (the stored acquisition header, then the voxels)
        /// on the media share, streamed back by the media loader service, gzip-compressed or plain, with its header.
        /// </summary>
        [Fact]
        public void AStoredVolumeIsStreamedBackWithItsVoxelsAndItsAcquisitionHeader()
        {
            var share = new MediaShare();
            _ = MediaLayerTests.MediaShareFolder.Value;
            var virtualPath = Path.Combine("fx-volume-" + Guid.NewGuid().ToString("N"), "volume.dcm");
            var file = Path.Combine(share.UncPath, virtualPath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var voxels = Enumerable.Range(0, 4 * 3 * 2 * 2).Select(i => (byte)(i * 7)).ToArray();

            byte[] header;
            using (var acquisition = new DicomWriter())
            {
                acquisition.DicomImaging.Rows = 3;
                acquisition.DicomImaging.Columns = 4;
                acquisition.DicomImaging.NumberOfFrames = 2;
                acquisition.DicomImaging.BitsAllocated = 16;
                acquisition.DicomImaging.BitsStored = 16;
                acquisition.DicomPatient.PatientsName = "Doe^Jane";
                header = acquisition.SaveToStream().ToArray();
            }
            var rawInfo = new DicomRawInfo(header, DicomHeaderType.DHT_VOLUME);
            using (var writer = new DicomWriter(rawInfo.DicomHeader))
            {
                writer.UInt16RawData = voxels;
                writer.SaveToFile(file);
            }

            var loader = new MediaLoaderServiceFacade(share);
            var plain = new MemoryStream();
            using (var stream = loader.LoadVolume(virtualPath, false))
                stream.CopyTo(plain);
            var unpacked = new MemoryStream();
            using (var gzip = new GZipStream(loader.LoadVolume(virtualPath, true), CompressionMode.Decompress))
                gzip.CopyTo(unpacked);

            Assert.Equal(voxels, plain.ToArray());
            Assert.Equal(voxels, unpacked.ToArray());
            var source = new AcquisitionInfoSource(new DicomRawInfo(new DicomReader(file).GetHeaderBuffer(), DicomHeaderType.DHT_VOLUME));
            using (var stored = new DicomReader(new MemoryStream(((DicomRawInfo)source.RawAcquisitionInfo).DicomHeader)))
            {
                Assert.Equal("Doe^Jane", stored.DicomPatient.PatientsName);
                Assert.Equal(2, (int)stored.DicomImaging.NumberOfFrames);
            }
            Assert.Throws<ArgumentException>(() => loader.LoadVolume(Path.Combine("..", "outside.dcm"), false));
        }
    }
}
