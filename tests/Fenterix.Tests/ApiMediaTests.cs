using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System;
using Evvovik.Api.AppServices.V3.Types.Helper;
using Evvovik.Api.AppServices.V5.Types.Media;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Common;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.FindingManagement;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Data.UserManagement;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Services.Host;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions.Runtime;
using Xunit;
using V3Orientation = Evvovik.Api.AppServices.V3.Types.Media.IntraoralSensorOrientation;

namespace Fenterix.Tests
{
    /// <summary>
    /// The V5 media routes over HTTPS, as the V5 stub registers their controller, with a linked user's Basic
    /// credentials, and the media context of the Planning V3 client API, on the SQLite database and the media share of
    /// the test run.
    /// </summary>
    [Collection("SQLite data layer")]
    public partial class ApiMediaTests
    {
        /// <summary>
        /// GET v5/patient/{id}/media lists the patient's stored image through the media summaries and their containers,
        /// with the image's descriptor and its addresses on the secured app-services port.
        /// </summary>
        [Fact]
        public async Task TheV5MediaListOfAPatientNamesItsStoredImage()
        {
            var layer = new MediaLayer();
            var patient = layer.Patient();
            var image = layer.Image(patient);
            var server = new V5Server(layer);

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
        /// The media link (Url) of the V5 patient media list names no format: it reaches the medium's route, which serves
        /// the PNG by default and asks the media manager for the medium's raster image first. (The export then draws it as
        /// a WPF bitmap: followed through the code.)
        /// </summary>
        [Fact]
        public async Task TheV5PatientMediaLinkReachesTheMedium()
        {
            var layer = new MediaLayer();
            var patient = layer.Patient();
            var image = layer.Image(patient);
            var asked = new System.Collections.Generic.List<string>();
            var server = new V5Server(layer, TiltHeadTests.StandIn<IMediaManager>(call => { asked.Add($"{call.MethodName} {call.Args[0]}"); return null; }));

            using (var client = server.Client())
            {
                var listed = JsonConvert.DeserializeObject<MediaInfo[]>(await client.GetStringAsync($"v5/patient/{patient.Guid:D}/media")).Single();
                await client.GetAsync(listed.Url);
                Assert.Equal($"GetMediaModel {image.Guid}", asked.FirstOrDefault());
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
            var layer = new MediaLayer();
            var server = new V5Server(layer);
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
                    Path.Combine(layer.Share.UncPath, "AcquisitionDataInProgressV5", token, "header.json")));
                Assert.Equal((patient, "XRay2D.Intraoral", 2, PixelFormat.Gray8), (kept.Patient.Value, kept.ImageDescriptor, kept.ImageHeader.PixelWidth, kept.ImageHeader.PixelFormat));
            }
        }

        /// <summary>
        /// GET v5/viewset/sensorGuideImage names, for each V5 orientation, the guide that V3 names for its angle (Landscape
        /// 0°, Portrait 90°, LandscapeRotated 180°, PortraitRotated 270°; V3's OrientationHelper, since V3's viewset
        /// controller holds a WPF renderer): a right bitewing has a vertical guide at 0° and 180°, a horizontal one at 90° and 270°.
        /// An orientation outside the enum falls back to the default, Undefined, as Unknown does.
        /// </summary>
        [Fact]
        public async Task TheV5SensorGuideOfEachOrientationIsTheV3GuideOfItsAngle()
        {
            var regions = ClassicRegionCollection.SafeDeserialize("16, 46").ToAnatomicRegions(true).ToList();
            using (var client = new V5Server(new MediaLayer()).Client())
            {
                foreach (var (v5, v3) in new[] { (IntraoralSensorOrientation.Landscape, V3Orientation.Zero), (IntraoralSensorOrientation.Portrait, V3Orientation.Ninety),
                    (IntraoralSensorOrientation.LandscapeRotated, V3Orientation.OneEighty), (IntraoralSensorOrientation.PortraitRotated, V3Orientation.TwoSeventy) })
                {
                    var answer = await client.GetAsync($"v5/viewset/sensorGuideImage?orientation={v5}&anatomicRegions=16,46");
                    Assert.True(answer.StatusCode == HttpStatusCode.OK, await answer.Content.ReadAsStringAsync());
                    Assert.EndsWith("/V5/viewset/sensorGuideImage/" + SensorGuidanceExtensions.TryGetSensorGuidanceFileName(OrientationHelper.ConvertToDomainType(v3), new ViewsetTemplateConfiguration().SensorHolderSystem, regions),
                        JsonConvert.DeserializeObject<string>(await answer.Content.ReadAsStringAsync()));
                }
                var unmatched = await client.GetAsync("v5/viewset/sensorGuideImage?orientation=7&anatomicRegions=16,46");
                var unknown = await client.GetAsync("v5/viewset/sensorGuideImage?orientation=Unknown&anatomicRegions=16,46");
                Assert.Equal((unknown.StatusCode, await unknown.Content.ReadAsStringAsync()), (unmatched.StatusCode, await unmatched.Content.ReadAsStringAsync()));
            }
        }

        /// <summary>
        /// The media context that a Planning V3 client module takes from the client's container, as the planning stub
        /// registers it, answers the patient that the user registered and that patient's stored image. (The extension host
        /// that hands a module its registrars holds the shell registrar, whose about dialog takes a WPF UIElement: it
        /// cannot load under Mono and is followed through the code.)
        /// </summary>
        [Fact]
        public async Task ThePlanningMediaContextOfAClientModuleSeesTheCurrentPatientsMedia()
        {
            var layer = new MediaLayer();
            var patient = layer.Patient();
            var image = layer.Image(patient);
            var container = new FenterixContainer(new UnityContainer());
            layer.Register(container);
            var patients = new PatientLayer();
            await new PatientRegistrationManager(patients.PatientManager, patients.Locker, new VelnoLin.StandardPatientClosable(), patients.Events)
                .RegisterPatientAsync(await patients.PatientManager.TryGetPatientAsync(patient.Guid, false));
            container.Fluent(c => c.RegisterSingletonInstance(patients.PatientManager).SetRole<IPatientManager>());
            Unused<IProbingRegistrar>(container);
            Unused<IMediaSessionManager>(container);
            Unused<INotificationClient>(container);
            Unused<IKeyValueStore>(container);
            Unused<IExternalMetadataRepository>(container);
            Unused<IVolumeHeaderDataGateway>(container);
            var stub = (FenterixFacadeStub) container.Resolve(typeof(FenterixFacadeStub).Assembly.GetType("Evvovik.Api.Planning.V3.Internal.Framework.PlanningFacadeStub", true));
            stub.RegisterComponents(container);

            var queries = container.Resolve<IMediaContext>().QueryService;

            var current = queries.TryGetCurrentPatient();
            Assert.Equal((patient.Guid, "Media-V5"), (current.Guid, current.LastName));
            var media = queries.GetMediaByPatient(current.Guid).Single();
            Assert.Equal((image.Guid, image.Descriptor.LogicalName, patient.Guid), (media.Guid, media.DescriptorLogicalName, media.PatientGuid));
        }

        private static void Unused<T>(IFenterixContainer container) where T : class =>
            container.Fluent(c => c.RegisterSingletonInstance(ApiTests.Unused<T>()).SetRole<T>());

        /// <summary>
        /// The data services and the media summaries on the SQLite database and the media share of the test run, joined as
        /// the server joins them.
        /// </summary>
        private sealed class MediaLayer
        {
            public MediaLayer()
            {
                _ = MediaLayerTests.MediaShareFolder.Value;
                var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
                Assert.Equal(string.Empty, error);
                SessionFactory = sessionFactory;
                NotificationManager = new NotificationManager(new NotificationRegistry(), Receiver);
                SendingManager = new NotificationSendingManager(new StandaloneNotificationSender(Receiver));
                Repository = new NHibernateDataRepository(sessionFactory, Logger);
                QueryProvider = new NHibernateDbQueryProvider(sessionFactory);
                Chunks = new ChunkService(new ChunkFileRepository(new VirtualStorage(Share, new VirtualStorageLocationProvider(), Logger)), Logger);
                Media = new MediaBaseDataService(QueryProvider, Repository, SendingManager, EventAggregator);
                Patients = new LegacyPatientDataService(Repository, NotificationManager, SendingManager, Logger, EventAggregator);
                Users = new UserDataService(Repository);
                Namespaces = new NamespaceRepository(() => Chunks, Logger, null);
                Namespaces.DefineNamespaceFor("FENTERIX.Internal.MediaBaseModel").DefineTypedMetadata<IMediaBaseModel, MediaBaseMetadata>(nameof(IMediaBaseModel), nameof(MediaBaseMetadata));
                Namespaces.DefineNamespaceFor("Evvovik.Business.Codecs").DefineTypedMetadata<IMediaBaseModel, AcquisitionInfoS42>("IMediaBaseModel", "AcquisitionInfoS41");
            }

            public ILoggerService Logger { get; } = LoggerService.GetInstance();
            public StandaloneNotificationReceiver Receiver { get; } = new StandaloneNotificationReceiver();
            public FenterixEventAggregator EventAggregator { get; } = new FenterixEventAggregator();
            public MediaShare Share { get; } = new MediaShare();
            public NHibernateSessionFactory SessionFactory { get; }
            public NotificationManager NotificationManager { get; }
            public NotificationSendingManager SendingManager { get; }
            public NHibernateDataRepository Repository { get; }
            public NHibernateDbQueryProvider QueryProvider { get; }
            public ChunkService Chunks { get; }
            public MediaBaseDataService Media { get; }
            public LegacyPatientDataService Patients { get; }
            public UserDataService Users { get; }
            public NamespaceRepository Namespaces { get; }

            /// <summary>
            /// The media services that the media routes and the planning host resolve.
            /// </summary>
            public void Register(IFenterixContainer container)
            {
                var descriptors = new MediaBaseDescriptorManager(new MediaBaseDescriptorDataService(Repository, NotificationManager, SendingManager), null, Logger);
                container.Fluent(c => c.RegisterSingletonInstance(Media).SetRole<IMediaBaseDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(descriptors).SetRole<IMediaBaseDescriptorManager>());
                container.Fluent(c => c.RegisterSingletonInstance(Namespaces).SetRole<INamespaceRepository>());
                container.Fluent(c => c.RegisterSingletonInstance(new MediaSummaryGateway(container, descriptors, Media, new MediaQueryDataService(Repository), Patients,
                    new OrderDataService(Repository, NotificationManager, SendingManager, new OrderHelperDataService(QueryProvider), Logger))).SetRole<IMediaSummaryGateway>());
                container.Fluent(c => c.RegisterSingletonInstance(new MediaSummaryContainerBuilder(
                    () => new MediaSummaryTypedTreeBuilderContext(new TypedMediaSummaryBuilder(Namespaces)), () => new MediaSummaryContainerBuilderContext())).SetRole<IMediaSummaryContainerBuilder>());
            }

            public PatientDto Patient() =>
                Patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Mia", LastName = "Media-V5", Sex = VelnoLin.Tools.Sex.Female, BirthDate = new DateTime(1990, 3, 4), EntryDate = DateTime.Now });

            /// <summary>
            /// A stored raster image of the patient, its record's data file on the media share.
            /// </summary>
            public MediaBaseDto Image(PatientDto patient, MediaBaseDescriptorDto descriptor = null)
            {
                if (descriptor == null)
                {
                    descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Intraoral-" + Guid.NewGuid().ToString("N"), Category = MediaCategory.RasterImage, IsDisplayable = true };
                    using (var session = SessionFactory.GetNewSession())
                    {
                        session.Save(descriptor);
                        session.Flush();
                    }
                }
                var guid = Guid.NewGuid();
                var image = Media.Save(new MediaBaseDto(descriptor) { Guid = guid, Name = "bitewing", PatientKey = patient.Key, RootNode = guid });
                image.FilePath = Chunks.GetVirtualPath(image) + ".dcm";
                Chunks.Save(image.FilePath, new byte[] { 7 });
                return Media.Save(image);
            }
        }

        /// <summary>
        /// The V5 stub's controllers with the services that the media routes use; the services that these routes do not
        /// reach fail if called.
        /// </summary>
        private sealed class V5Server
        {
            private readonly HttpConfiguration _config;
            private readonly UserDto _user;

            public V5Server(MediaLayer layer, IMediaManager mediaManager = null)
            {
                var (container, registrar) = ApiTests.RegisterStub("Evvovik.Api.AppServices.V5.AppServicesServerFacadeStub");
                layer.Register(container);
                var roles = new RoleDataService(layer.Repository);
                container.Register<IUserModel, UserModel>();
                container.Fluent(c => c.RegisterSingletonInstance(new UserManager(container, layer.Users, roles, layer.EventAggregator, new CachingHelper<Array>(),
                    layer.NotificationManager)).SetRole<IUserManager>());
                container.Fluent(c => c.RegisterSingletonInstance(layer.Patients).SetRole<IPatientDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(layer.Users).SetRole<IUserDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(new WebApiAddressResolver()).SetRole<ISecuredWebApiAddressResolver>());
                container.Fluent(c => c.RegisterSingletonInstance(new FindingDataService(layer.QueryProvider, layer.Repository, layer.SendingManager, layer.NotificationManager))
                    .SetRole<IFindingDataService>());
                container.Fluent(c => c.RegisterSingletonInstance(layer.Share).SetRole<IMediaShare>());
                Unused<IPatientManager>(container);
                Unused<IChunkService>(container);
                Unused<IExporterLocator>(container);
                container.Fluent(c => c.RegisterSingletonInstance(mediaManager ?? ApiTests.Unused<IMediaManager>()).SetRole<IMediaManager>());
                Unused<IMediaFactory>(container);
                Unused<IOrderManager>(container);
                Unused<VelnoLin.Services.NotificationService.Contracts.INotificationSender>(container);
                Unused<IVolumeHeaderDataGateway>(container);
                Unused<IVolumeLoadSaveService>(container);
                container.Fluent(c => c.RegisterSingletonInstance(TiltHeadTests.StandIn<IViewsetDataService>(call => new ViewsetTemplateConfiguration())).SetRole<IViewsetDataService>());
                Unused<IViewsetRepository>(container);
                Unused<IViewsetMutationService>(container);
                Unused<IMediaDescriptorNameResolver>(container);
                _config = WebApiHost.CreateConfiguration(container, registrar.WebApiServiceHostInfos.Select(it => it.ControllerType), "/");

                var role = roles.GetUserRoleByName("Doctor") ?? roles.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Doctor", IsVisible = true });
                _user = layer.Users.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Lina", LastName = "Link", IsActive = true, IsVisible = true, Roles = new[] { role },
                    Password = PasswordHasher.CreateSaltedHashString("link") });
            }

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
        }
    }
}
