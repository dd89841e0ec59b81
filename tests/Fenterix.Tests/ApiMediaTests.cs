using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Evvovik.Api.AppServices.V5.Types.Media;
using Newtonsoft.Json;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Services.Host;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The V5 media routes over HTTPS, as the V5 stub registers their controller, with a linked user's Basic
    /// credentials, on the SQLite database and the media share of the test run.
    /// </summary>
    [Collection("SQLite data layer")]
    public class ApiMediaTests
    {
        /// <summary>
        /// GET v5/patient/{id}/media lists the patient's stored image through the media summaries and their containers,
        /// with the image's descriptor and its addresses on the secured app-services port.
        /// </summary>
        [Fact]
        public async Task TheV5MediaListOfAPatientNamesItsStoredImage()
        {
            var server = new V5Server();
            var patient = server.Patient();
            var image = server.Image(patient);

            using (var client = server.Client())
            {
                var answer = await client.GetAsync($"v5/patient/{patient.Guid:D}/media");
                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                var listed = JsonConvert.DeserializeObject<MediaInfo[]>(await answer.Content.ReadAsStringAsync()).Single();
                Assert.Equal((image.Guid, image.Key, image.Descriptor.LogicalName), (listed.Id, listed.ImageNumber, listed.Descriptor.LogicalName));
                Assert.Equal($"https://server:42929/V5/patient/{patient.Guid:D}/media/{image.Guid:D}_{listed.ContainerHash}?format=preview", listed.PreviewImageUrl);
            }
        }

        /// <summary>
        /// The first phase of the raster image upload, POST v5/media/rasterimage: the acquisition is kept on the media
        /// share under a new token, and the answer names the address of the second phase with that token. (The second
        /// phase builds an AcquisitionInfoS42, which holds a WPF Vector3D, and a WPF pixel format: followed through the code.)
        /// </summary>
        [Fact]
        public async Task TheRasterImageUploadKeepsTheAcquisitionUnderTheTokenOfItsUploadAddress()
        {
            var server = new V5Server();
            var patient = Guid.NewGuid();

            using (var client = server.Client())
            {
                var created = await client.PostAsync("v5/media/rasterimage", new StringContent(
                    $"{{\"Patient\":\"{patient:D}\",\"ScanDescriptor\":\"XRay2D.Scan\",\"ImageDescriptor\":\"XRay2D.Intraoral\"," +
                    "\"ImageHeader\":{\"PixelWidth\":2,\"PixelHeight\":2,\"PixelFormat\":\"Gray8\"},\"GeneralAcquisitionInfo\":{},\"OrientationMarker\":{}}",
                    Encoding.UTF8, "application/json"));
                Assert.Equal(HttpStatusCode.OK, created.StatusCode);
                var uploadUrl = JsonConvert.DeserializeObject<RasterImageUploadInfo>(await created.Content.ReadAsStringAsync()).UploadUrl;

                Assert.StartsWith("https://server:42929/V5/media/rasterimage/", uploadUrl);
                var token = uploadUrl.Substring("https://server:42929/V5/media/rasterimage/".Length);
                var kept = JsonConvert.DeserializeObject<RasterImageAcquisitionInfo>(File.ReadAllText(
                    Path.Combine(new MediaShare().UncPath, "AcquisitionDataInProgressV5", token, "header.json")));
                Assert.Equal((patient, "XRay2D.Intraoral", 2, PixelFormat.Gray8), (kept.Patient.Value, kept.ImageDescriptor, kept.ImageHeader.PixelWidth, kept.ImageHeader.PixelFormat));
            }
        }

        /// <summary>
        /// The V5 stub's controllers with the data and business services that the media routes use, as the server joins
        /// them, on the SQLite database and the media share; the services that these routes do not reach fail if called.
        /// </summary>
        private sealed class V5Server
        {
            private readonly HttpConfiguration _config;
            private readonly TorreTix _torreTix;
            private readonly MediaBaseDataService _media;
            private readonly ChunkService _chunks;
            private readonly LegacyPatientDataService _patients;
            private readonly UserDto _user;

            public V5Server()
            {
                _ = MediaLayerTests.MediaShareFolder.Value;
                var (torreTix, error) = DataLayerSqliteTests.Database.Value;
                Assert.Equal(string.Empty, error);
                _torreTix = torreTix;
                var logger = LoggerService.GetInstance();
                var receiver = new StandaloneNotificationReceiver();
                var notificationManager = new NotificationManager(new NotificationRegistry(), receiver);
                var sendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
                var repository = new NHibernateDataRepository(torreTix, logger);
                var queryProvider = new NHibernateDbQueryProvider(torreTix);
                var eventAggregator = new FenterixEventAggregator();
                var share = new MediaShare();
                _chunks = new ChunkService(new ChunkFileRepository(new VirtualStorage(share, new VirtualStorageLocationProvider(), logger)), logger);
                _media = new MediaBaseDataService(queryProvider, repository, sendingManager, eventAggregator);
                var patients = _patients = new LegacyPatientDataService(repository, notificationManager, sendingManager, logger, eventAggregator);
                var users = new UserDataService(repository);
                var roles = new RoleDataService(repository);
                var descriptors = new MediaBaseDescriptorManager(new MediaBaseDescriptorDataService(repository, notificationManager, sendingManager), null, logger);
                var namespaces = new NamespaceRepository(() => _chunks, logger, null);
                namespaces.DefineNamespaceFor("FENTERIX.Internal.MediaBaseModel").DefineTypedMetadata<IMediaBaseModel, MediaBaseMetadata>(nameof(IMediaBaseModel), nameof(MediaBaseMetadata));
                namespaces.DefineNamespaceFor("Evvovik.Business.Codecs").DefineTypedMetadata<IMediaBaseModel, AcquisitionInfoS42>("IMediaBaseModel", "AcquisitionInfoS41");

                var (container, registrar) = ApiTests.RegisterStub("Evvovik.Api.AppServices.V5.AppServicesServerFacadeStub");
                var userManager = new UserManager(container, users, roles, eventAggregator, new CachingHelper<Array>(), notificationManager);
                container.Register<IUserModel, UserModel>();
                container.Fluent(c => c.RegisterSingletonInstance(userManager).SetRole<IUserManager>());
                container.Fluent(c => c.RegisterSingletonInstance(patients).SetRole<IPatientDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(users).SetRole<IUserDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(new WebApiAddressResolver()).SetRole<ISecuredWebApiAddressResolver>());
                container.Fluent(c => c.RegisterSingletonInstance(new FindingDataService(queryProvider, repository, sendingManager, notificationManager)).SetRole<IFindingDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(_media).SetRole<IMediaBaseDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(descriptors).SetRole<IMediaBaseDescriptorManager>());
                container.Fluent(c => c.RegisterSingletonInstance(share).SetRole<IMediaShare>());
                container.Fluent(c => c.RegisterSingletonInstance(namespaces).SetRole<INamespaceRepository>());
                container.Fluent(c => c.RegisterSingletonInstance(new MediaSummaryGateway(container, descriptors, _media, new MediaQueryDataService(repository), patients,
                    new OrderDataService(repository, notificationManager, sendingManager, new OrderHelperDataService(queryProvider), logger))).SetRole<IMediaSummaryGateway>());
                container.Fluent(c => c.RegisterSingletonInstance(new MediaSummaryContainerBuilder(
                    () => new MediaSummaryTypedTreeBuilderContext(new TypedMediaSummaryBuilder(namespaces)), () => new MediaSummaryContainerBuilderContext())).SetRole<IMediaSummaryContainerBuilder>());
                Unused<IPatientManager>(container);
                Unused<IChunkService>(container);
                Unused<IExporterLocator>(container);
                Unused<IMediaManager>(container);
                Unused<IMediaFactory>(container);
                Unused<IOrderManager>(container);
                Unused<INotificationSender>(container);
                Unused<IVolumeHeaderDataGateway>(container);
                Unused<IVolumeLoadSaveService>(container);
                _config = WebApiHost.CreateConfiguration(container, registrar.WebApiServiceHostInfos.Select(it => it.ControllerType), "/");

                var role = roles.GetUserRoleByName("Doctor") ?? roles.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Doctor", IsVisible = true });
                _user = users.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Lina", LastName = "Link", IsActive = true, IsVisible = true, Roles = new[] { role },
                    Password = PasswordHasher.CreateSaltedHashString("link") });
            }

            private static void Unused<T>(QuaraRix container) where T : class =>
                container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<T>()).SetRole<T>());

            /// <summary>
            /// A client of the app services that links as the test's user.
            /// </summary>
            public HttpClient Client()
            {
                var client = new HttpClient(new HttpServer(_config)) { BaseAddress = new Uri("https://server:42929/") };
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_user.Guid:D}:link")));
                return client;
            }

            public PatientDto Patient()
            {
                return _patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Mia", LastName = "Media-V5", Sex = Sex.Female,
                    BirthDate = new DateTime(1990, 3, 4), EntryDate = DateTime.Now });
            }

            /// <summary>
            /// A stored raster image of the patient, its record's data file on the media share.
            /// </summary>
            public MediaBaseDto Image(PatientDto patient)
            {
                var descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Intraoral-" + Guid.NewGuid().ToString("N"), Category = MediaCategory.RasterImage, IsDisplayable = true };
                using (var session = _torreTix.GetNewSession())
                {
                    session.Save(descriptor);
                    session.Flush();
                }
                var guid = Guid.NewGuid();
                var image = _media.Save(new MediaBaseDto(descriptor) { Guid = guid, Name = "bitewing", PatientKey = patient.Key, RootNode = guid });
                image.FilePath = _chunks.GetVirtualPath(image) + ".dcm";
                _chunks.Save(image.FilePath, new byte[] { 7 });
                return _media.Save(image);
            }
        }
    }
}
