using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Evvovik.Api.AppServices.V3.Metadata;
using Evvovik.Api.AppServices.V5.Device;
using Evvovik.Api.AppServices.V5.Types.Device;
using Microsoft.Practices.Unity;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Services.Host;
using VelnoLin.Tools.Extensions.Container;
using Xunit;

namespace Fenterix.Tests
{
    public class AppServicesTests
    {
        /// <summary>
        /// The V3 metadata REST job in memory: the server's Web API configuration with the attribute routes of the
        /// controller, which its container builds over an in-memory key value store (the server's store is a database).
        /// </summary>
        [Fact]
        public async Task MetadataIsStoredAndReadBackUnderItsRouteAndABadRequestNamesTheMissingPart()
        {
            var store = new MemoryKeyValueStore();
            var container = new FenterixContainer(new UnityContainer());
            container.RegisterSingletonInstance<IKeyValueStore>(store);
            var config = WebApiHost.CreateConfiguration(container, new[] { typeof(V3MetadataServiceFacade) }, "/");

            using (var client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") })
            {
                var anchor = Guid.NewGuid();
                var url = $"v3/metadata/{anchor:D}/planning/case/notes.json";

                Assert.Equal(HttpStatusCode.NoContent, (await client.GetAsync(url)).StatusCode);

                var put = await client.PutAsync(url, new ByteArrayContent(new byte[] { 1, 2, 3 }));
                Assert.Equal(HttpStatusCode.OK, put.StatusCode);
                Assert.Equal(new byte[] { 1, 2, 3 }, store.Values[$"{anchor:D}/planning/case/notes.json"]);

                var get = await client.GetAsync(url);
                Assert.Equal(HttpStatusCode.OK, get.StatusCode);
                Assert.Equal("application/octet-stream", get.Content.Headers.ContentType.MediaType);
                Assert.Equal(new byte[] { 1, 2, 3 }, await get.Content.ReadAsByteArrayAsync());
                Assert.Equal("true", await (await client.GetAsync($"v3/metadata/{anchor:D}/query/planning/case/notes.json")).Content.ReadAsStringAsync());

                var bad = await client.GetAsync($"v3/metadata/{Guid.Empty:D}/planning/case/notes.json");
                Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
                Assert.Contains("anchorGuid must not be empty.", await bad.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// The rules a V5 device registration must meet before the device registration controller
        /// stores it; a broken rule is answered 400 with the violation named.
        /// </summary>
        [Fact]
        public async Task ADeviceRegistrationIsRefusedWithItsViolationsAndAValidOnePasses()
        {
            DeviceRegistrationInfo Registration(string uid, params UserDefinedInformation[] userDefined) => new DeviceRegistrationInfo
            {
                Uid = uid,
                DisplayName = "Intraoral sensor",
                AcquisitionViewUrl = "https://device.local/acquire",
                DeviceStatusUrl = "https://device.local/status",
                UserDefinedInformation = userDefined
            };

            Registration("sensor-4711", new UserDefinedInformation { Key = "room", Value = "2" }).AssertIsValid();

            var badUid = Assert.Throws<HttpResponseException>(() => Registration("sensor 4711/a").AssertIsValid());
            Assert.Equal(HttpStatusCode.BadRequest, badUid.Response.StatusCode);
            Assert.Contains("Uid must hold only characters that may stand in a URI.", await badUid.Response.Content.ReadAsStringAsync());

            var relativeUrl = Registration("sensor-4711");
            relativeUrl.AcquisitionViewUrl = "acquire";
            relativeUrl.SettingsViewUrl = "settings";
            var message = await Assert.Throws<HttpResponseException>(() => relativeUrl.AssertIsValid()).Response.Content.ReadAsStringAsync();
            Assert.Contains("AcquisitionViewUrl must be an absolute URI.", message);
            Assert.Contains("SettingsViewUrl must be empty or an absolute URI.", message);

            var blankKey = Assert.Throws<HttpResponseException>(() => Registration("sensor-4711", new UserDefinedInformation { Key = " " }).AssertIsValid());
            Assert.Contains("Key must not be empty.", await blankKey.Response.Content.ReadAsStringAsync());
        }

        private sealed class MemoryKeyValueStore : IKeyValueStore
        {
            public readonly ConcurrentDictionary<string, byte[]> Values = new ConcurrentDictionary<string, byte[]>();

            private static string Key(Guid anchorGuid, string @namespace, string key) => $"{anchorGuid:D}/{@namespace}/{key}";

            public void Save(Guid anchorGuid, string @namespace, string key, Stream stream)
            {
                var buffer = new MemoryStream();
                stream.CopyTo(buffer);
                Values[Key(anchorGuid, @namespace, key)] = buffer.ToArray();
            }

            public Stream TryLoad(Guid anchorGuid, string @namespace, string key) =>
                Values.TryGetValue(Key(anchorGuid, @namespace, key), out var value) ? new MemoryStream(value) : null;

            public void Delete(Guid anchorGuid, string @namespace, string key) => throw new NotSupportedException();
            public Task DeleteAsync(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task SaveAsync(Guid anchorGuid, string @namespace, string key, Stream stream, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task SaveAsync<T>(Guid anchorGuid, string @namespace, string key, T value, CancellationToken cancellationToken = default) where T : class, new() => throw new NotSupportedException();
            public Task<Stream> TryLoadAsync(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<T> TryLoadAsync<T>(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken = default) where T : class, new() => throw new NotSupportedException();
            public void Save<T>(Guid anchorGuid, string @namespace, string key, T value) where T : class, new() => throw new NotSupportedException();
            public T TryLoad<T>(Guid anchorGuid, string @namespace, string key) where T : class, new() => throw new NotSupportedException();
        }
    }
}
