extern alias aspnetcore;
using System.Net;
using System.Net.Http;

/// <summary>
/// Error answers of the REST controllers, of Web API 2 and of the ASP.NET Core Web API compatibility shim.
/// </summary>
public static class ApiControllerExtensions
{
    /// <summary>
    /// The exception that, thrown from an action, answers the request with the <paramref name="statusCode"/>
    /// and the <paramref name="message"/> as its text.
    /// </summary>
    public static System.Web.Http.HttpResponseException HttpException(this System.Web.Http.ApiController controller, HttpStatusCode statusCode, string message)
    {
        return new System.Web.Http.HttpResponseException(CreateResponse(statusCode, message));
    }

    /// <summary>
    /// The exception that, thrown from an action, answers the request with the <paramref name="statusCode"/>
    /// and the <paramref name="message"/> as its text.
    /// </summary>
    public static aspnetcore::System.Web.Http.HttpResponseException HttpException(this aspnetcore::System.Web.Http.ApiController controller, HttpStatusCode statusCode, string message)
    {
        return new aspnetcore::System.Web.Http.HttpResponseException(CreateResponse(statusCode, message));
    }

    private static HttpResponseMessage CreateResponse(HttpStatusCode statusCode, string message)
    {
        return new HttpResponseMessage(statusCode) { Content = new StringContent(message ?? string.Empty) };
    }
}
