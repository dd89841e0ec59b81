using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Evvovik.Api.AppServices.V3.Patients;
using Evvovik.Api.AppServices.V3.Types.Helper;
using Evvovik.Api.AppServices.V3.Types.Indication;
using Evvovik.Api.AppServices.V3.Types.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using VelnoLin.Data.Dto;
using VelnoLin.Services.Host;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Communication;
using Xunit;

namespace Fenterix.Tests
{
    public class AppServicesV3Tests
    {
        /// <summary>
        /// The V3 snippet REST job in memory on the server's Web API configuration: the controller is found by
        /// reflection as the server facade finds it (it is internal), its repository comes from the factory for the
        /// asked culture (the server's reads resources that are not in the build).
        /// </summary>
        [Fact]
        public async Task SnippetsAreServedPerModalityInIndexOrderAndAnUnknownCultureIsRefused()
        {
            var controllerType = typeof(PatientConverter).Assembly.GetType("Evvovik.Api.AppServices.V3.Indication.V3IndicationController", true);
            var factory = new SnippetFactory();
            var container = new FenterixContainer(new UnityContainer());
            container.RegisterSingletonInstance<ISnippetRepositoryFactory>(factory);
            var config = WebApiHost.CreateConfiguration(container, new[] { controllerType }, "/");

            using (var client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") })
            {
                var response = await client.GetAsync("v3/indication/snippet?resourceCulture=de-DE");
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("de-DE", factory.AskedCulture.Name);

                var snippets = JsonConvert.DeserializeObject<SnippetsCollection>(await response.Content.ReadAsStringAsync());
                Assert.Equal(new[] { "caries", "fracture", "implant" }, snippets.CommonSnippets.Select(it => it.Text));
                Assert.Equal(new[] { "ceph" }, snippets.CephSnippets.Select(it => it.Text));
                Assert.Equal(new[] { "volume" }, snippets.VolumeSnippets.Select(it => it.Text));
                Assert.Equal(new[] { "pan" }, snippets.PanSnippets.Select(it => it.Text));
                Assert.Empty(snippets.IntraoralSnippets);

                var unknown = await client.GetAsync("v3/indication/snippet?resourceCulture=no-such-culture-4711");
                Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
                Assert.Contains("Unknown culture 'no-such-culture-4711'.", await unknown.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// A stored patient as V3 clients get it: the sex by its name, the date of the latest media, and
        /// the media list under the V3 route on the address the request came in on (the server's address resolver).
        /// </summary>
        [Fact]
        public void APatientIsConvertedWithItsMediaListOnTheRequestsAddress()
        {
            var guid = Guid.NewGuid();
            var patient = new PatientDto
            {
                Guid = guid,
                CardId = "C-17",
                FirstName = "Ada",
                LastName = "Lovelace",
                Sex = VelnoLin.Tools.Sex.Female,
                BirthDate = new DateTime(1815, 12, 10),
                EntryDate = new DateTime(2020, 1, 2),
                LatestMediaDate = new DateTime(2021, 3, 4)
            };
            var request = new HttpRequestMessage(HttpMethod.Get, "http://server:8080/v3/order");

            var info = new PatientConverter(new WebApiAddressResolver()).ToAppServiceDto(patient, request);

            Assert.Equal(guid, info.Id);
            Assert.Equal(Evvovik.Api.AppServices.V3.Types.Patient.Sex.Female, info.Sex);
            Assert.Equal(new DateTime(2021, 3, 4), info.LastMediaDate);
            Assert.Equal($"http://server:8080/v3/patient/{guid:D}/media", info.MediaListUrl);
        }

        /// <summary>
        /// The sensor guide rule of the V3 viewset API: the turns of 0, 90, 180 and 270 degrees are the
        /// vertical sensor at the bottom, the horizontal one on the left, the vertical one at the top and
        /// the horizontal one on the right; any other value is refused.
        /// </summary>
        [Fact]
        public void SensorTurnsMapToTheSensorPositionsAndOtherValuesAreRefused()
        {
            Assert.Equal(SensorOrientation.VerticalBottom, OrientationHelper.ConvertToDomainType(IntraoralSensorOrientation.Zero));
            Assert.Equal(SensorOrientation.HorizontalLeft, OrientationHelper.ConvertToDomainType(IntraoralSensorOrientation.Ninety));
            Assert.Equal(SensorOrientation.VerticalTop, OrientationHelper.ConvertToDomainType(IntraoralSensorOrientation.OneEighty));
            Assert.Equal(SensorOrientation.HorizontalRight, OrientationHelper.ConvertToDomainType(IntraoralSensorOrientation.TwoSeventy));
            Assert.Throws<ArgumentOutOfRangeException>(() => OrientationHelper.ConvertToDomainType((IntraoralSensorOrientation) 4));
        }

        /// <summary>
        /// Region strings that name no tooth are dropped before they reach the domain; no regions stay no
        /// regions.
        /// </summary>
        [Fact]
        public void OnlyToothRegionsPassTheFilter()
        {
            Assert.Equal(new[] { "11", "48" }, new[] { "11", "xx", "48", "" }.FilterAnatomicRegions());
            Assert.Null(((string[]) null).FilterAnatomicRegions());
        }

        private sealed class SnippetFactory : ISnippetRepositoryFactory
        {
            public CultureInfo AskedCulture;

            public ISnippetRepository CreateLocalizedRepo(CultureInfo culture)
            {
                AskedCulture = culture;
                return new Repository();
            }
        }

        private sealed class Repository : ISnippetRepository
        {
            private static IReadOnlyCollection<IndicationText> Texts(params string[] texts) =>
                texts.Select((text, index) => new IndicationText(texts.Length - index, text, text + " (long)")).ToList();

            public IReadOnlyCollection<IndicationText> TextTemplates => Texts("implant", "fracture", "caries");
            public IReadOnlyCollection<IndicationText> TextTemplatesForCeph => Texts("ceph");
            public IReadOnlyCollection<IndicationText> TextTemplatesFor3D => Texts("volume");
            public IReadOnlyCollection<IndicationText> TextTemplatesForPan => Texts("pan");
            public IReadOnlyCollection<IndicationText> TextTemplatesForIntraoral => Texts();
        }
    }
}
