using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoLin.Data.MediaManagement;
using Xunit;

namespace Fenterix.Tests
{
    public partial class ApiMediaTests
    {
        /// <summary>
        /// POST v5/media/descriptor/rasterimage without an icon stores the new descriptor and answers its logical name
        /// (the icon's decoding is WPF: followed through the code).
        /// </summary>
        [Fact]
        public async Task TheV5DescriptorRegistrationStoresTheDescriptor()
        {
            var layer = new MediaLayer();
            var name = "Test.Descriptor-" + Guid.NewGuid().ToString("N");

            using (var client = new V5Server(layer).Client())
            {
                var answer = await client.PostAsync("v5/media/descriptor/rasterimage", new StringContent(
                    $"{{\"LogicalName\":\"{name}\",\"RegistrationMediaClassification\":\"IntraoralPhoto\",\"ClassicTakeType\":\"XP\"," +
                    "\"AnatomicRegions\":\"Mandible\",\"DescriptorLocalizations\":[{\"Culture\":\"en-US\",\"ShortName\":\"T\",\"VerboseName\":\"Test\"}]}",
                    Encoding.UTF8, "application/json"));

                Assert.Equal((HttpStatusCode.OK, $"{{\"LogicalName\":\"{name}\"}}"), (answer.StatusCode, await answer.Content.ReadAsStringAsync()));
                var stored = new MediaBaseDescriptorDataService(layer.Repository, layer.NotificationManager, layer.SendingManager).GetByLogicalName(name);
                Assert.Equal(("XP", "Mandible"), (stored.ClassicTakeType, stored.DefaultAnatomicRegions));
            }
        }

        /// <summary>
        /// A medium of a raster descriptor registered over V5 is listed by GET v5/patient/{id}/media with that descriptor.
        /// </summary>
        [Fact]
        public async Task AMediumOfARasterDescriptorRegisteredOverV5IsListed()
        {
            var layer = new MediaLayer();
            var name = "Test.Raster-" + Guid.NewGuid().ToString("N");
            var patient = layer.Patient();

            using (var client = new V5Server(layer).Client())
            {
                var registered = await client.PostAsync("v5/media/descriptor/rasterimage", new StringContent(
                    $"{{\"LogicalName\":\"{name}\",\"RegistrationMediaClassification\":\"IntraoralPhoto\",\"ClassicTakeType\":\"XP\"," +
                    "\"AnatomicRegions\":\"Mandible\",\"DescriptorLocalizations\":[{\"Culture\":\"en-US\",\"ShortName\":\"R\",\"VerboseName\":\"Raster\"}]}",
                    Encoding.UTF8, "application/json"));
                Assert.Equal(HttpStatusCode.OK, registered.StatusCode);
                layer.Image(patient, new MediaBaseDescriptorDataService(layer.Repository, layer.NotificationManager, layer.SendingManager).GetByLogicalName(name));

                var answer = await client.GetAsync($"v5/patient/{patient.Guid:D}/media");
                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                Assert.Equal(name, JsonConvert.DeserializeObject<Evvovik.Api.AppServices.V5.Types.Media.MediaInfo[]>(await answer.Content.ReadAsStringAsync()).Single().Descriptor.LogicalName);
            }
        }
    }
}
