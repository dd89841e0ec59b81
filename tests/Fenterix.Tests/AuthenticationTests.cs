using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using VelnoLin.Fundamentals.Authentication;
using Xunit;

namespace Fenterix.Tests
{
    public class AuthenticationTests
    {
        private static HttpActionContext ContextFor(string uri) =>
            new HttpActionContext { ControllerContext = new HttpControllerContext { Request = new HttpRequestMessage(HttpMethod.Get, uri) } };

        [Fact]
        public void APlainHttpRequestIsForbiddenAndAnHttpsOnePasses()
        {
            var requireHttps = new RequireHttpsAttribute();

            var plain = ContextFor("http://localhost:8080/AppServices/V5/patient");
            requireHttps.OnAuthorization(plain);
            Assert.Equal(HttpStatusCode.Forbidden, plain.Response.StatusCode);

            var secured = ContextFor("https://localhost:8443/AppServices/V5/patient");
            requireHttps.OnAuthorization(secured);
            Assert.Null(secured.Response);
        }
    }
}
