using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Locking;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Data.ChunkManagement.Client;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// Media in the ClientServer role, through the server program: what the REST client configuration registers for the
    /// client (the data service clients on the secured data-services port, the WCF proxies on the data-services port).
    /// </summary>
    [Collection(nameof(ServerProgramTests))]
    public class ClientServerMediaTests : IClassFixture<ServerProgramFixture>
    {
        private readonly ServerProgramFixture _server;

        private readonly VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf.ProtobufSerializer _serializer =
            new VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf.ProtobufSerializer(new VelnoLin.Common.Protobuf.ProtobufTypeModelProvider(ProtoBuf.Meta.RuntimeTypeModel.Create()));

        public ClientServerMediaTests(ServerProgramFixture server) => _server = server;

        /// <summary>
        /// A medium of a descriptor with a localization saved from the client as its model saves it (its record, then its
        /// file and its preview under the virtual path that the chunk service gives it) is loaded back with its
        /// descriptor's localization (whose back-reference is that descriptor), summarised by its guid, as the media lock
        /// helper and the media manager ask the summary gateway for its tree (a search by query list over the media data
        /// service), its tree is locked through the hosted locking service against another holder, and its preview is
        /// loaded back.
        /// </summary>
        [Fact]
        public void AMediumSavedFromTheClientIsSummarisedLockedAndItsPreviewLoaded()
        {
            var media = new MediaBaseDataServiceClient(new HttpClient { BaseAddress = new Uri(_server.DataServices) }, _serializer);
            var chunks = new ChunkServiceClient(new HttpClient { BaseAddress = new Uri(_server.DataServices) }, _serializer);
            var patients = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService");
            var descriptors = _server.Proxy<IMediaBaseDescriptorDataService>("mediaBaseDescriptorDataService");
            var patient = patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Cleo", LastName = "Server", BirthDate = new DateTime(1985, 7, 8) });
            var descriptor = new MediaBaseDescriptorDto { LogicalName = "Bitewing-" + Guid.NewGuid().ToString("N"), Category = MediaCategory.RasterImage, IsDisplayable = true };
            descriptor.Localizations.Add(new MediaBaseDescriptorLocalizationDto { MediaDescriptor = descriptor, CultureCode = "en-US", ShortName = "BW", VerboseName = "Bitewing" });
            descriptor = descriptors.Save(descriptor);
            var guid = Guid.NewGuid();
            var medium = media.Save(new MediaBaseDto(descriptor) { Guid = guid, Name = "bitewing", PatientKey = patient.Key, RootNode = guid });
            medium.FilePath = chunks.GetVirtualPath(medium) + ".png";
            medium.PreviewFilePath = medium.FilePath.Replace(".png", ".preview.jpg");
            chunks.Save(medium.FilePath, new byte[] { 1, 2, 3 });
            chunks.Save(medium.PreviewFilePath, new MemoryStream(new byte[] { 0xFF, 0xD8, 9 }));
            media.Save(medium);
            var loaded = media.GetByGuid(guid).Descriptor;
            Assert.Same(loaded, Assert.Single(loaded.Localizations, localization => localization.CultureCode == "en-US").MediaDescriptor);

            var logger = LoggerService.GetInstance();
            var gateway = new MediaSummaryGateway(new VelnoLin.Tools.Extensions.Container.FenterixContainer(new Microsoft.Practices.Unity.UnityContainer()),
                new VelnoLin.Business.Model.MediaBaseDescriptor.MediaBaseDescriptorManager(descriptors, chunks, logger), media,
                _server.Proxy<IMediaQueryDataService>("mediaQueryDataService"), patients, _server.Proxy<IOrderDataService>("orderDataService"));
            var summary = Assert.Single(gateway.GetSummarySet(new[] { guid }).Summaries);
            Assert.Equal((guid, medium.PreviewFilePath), (summary.Guid, summary.PreviewImagePath));

            var locking = _server.Proxy<ILockingService>("lockingService");
            var helper = new StandardMediaLockHelper(new VelnoLin.Services.LockingService.Client.LockManager(locking), logger, gateway, new MediaSummaryTreeBuilder(null));
            using (var lease = helper.TryLockMedia(new MediaSummaryTreeBuilder(null).BuildTree(gateway.GetSummarySet(new[] { guid }))))
            {
                Assert.True(lease.WasSuccessful);
                Assert.False(locking.AcquireSafe("other", new[] { guid.ToString() }, "other", false).Single().Success);
            }

            using (var preview = chunks.LoadAsync(summary.PreviewImagePath, default).Result)
            {
                Assert.Equal(new byte[] { 0xFF, 0xD8, 9 }, ((MemoryStream)preview).ToArray());
            }
        }

        /// <summary>
        /// A patient saved without a card id is found by the query that the patient assignment of an import makes for it
        /// (PatientManager.CreateQuery: its name, and a card id that is null or empty), through the patient data service.
        /// </summary>
        [Fact]
        public void APatientWithoutACardIdIsFoundByAQueryForANullOrEmptyCardId()
        {
            var name = "Server-" + Guid.NewGuid().ToString("N");
            _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Cleo", LastName = name, BirthDate = new DateTime(1985, 7, 8) });
            var query = new AndQueryList().AddQueryEntry("LastName", name, QueryOperator.Eq)
                .AddSubQueryList(new OrQueryList().AddQueryEntry("CardId", null, QueryOperator.Eq).AddQueryEntry("CardId", string.Empty, QueryOperator.Eq));

            var patients = new PatientCompactDataServiceClient(new HttpClient { BaseAddress = new Uri(_server.DataServices) }, _serializer).GetPatientsAsync(0, 10, query).Result;

            Assert.Equal(name, Assert.Single(patients).LastName);
        }

        /// <summary>
        /// The guids of media are found by their keys, as MediaManager.GetGuidsByKeys asks for them (Key In a chunk of keys).
        /// </summary>
        [Fact]
        public void TheGuidsOfMediaAreFoundByTheirKeys()
        {
            var media = new MediaBaseDataServiceClient(new HttpClient { BaseAddress = new Uri(_server.DataServices) }, _serializer);
            var descriptor = _server.Proxy<IMediaBaseDescriptorDataService>("mediaBaseDescriptorDataService").Save(new MediaBaseDescriptorDto { LogicalName = "Pano-" + Guid.NewGuid().ToString("N"), Category = MediaCategory.RasterImage });
            var saved = new[] { Guid.NewGuid(), Guid.NewGuid() }.Select(guid => media.Save(new MediaBaseDto(descriptor) { Guid = guid, Name = "pano", RootNode = guid })).ToArray();

            var query = new AndQueryList();
            query.AddQueryEntry("Key", saved.Select(medium => medium.Key), QueryOperator.In);
            var guids = media.GetGuids(query);

            Assert.Equal(saved.Select(medium => medium.Guid).OrderBy(guid => guid), guids.OrderBy(guid => guid));
        }
    }
}
