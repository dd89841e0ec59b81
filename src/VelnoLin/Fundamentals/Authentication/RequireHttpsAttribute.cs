namespace VelnoLin.Fundamentals.Authentication
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;

    /// <summary>
    /// Refuses every request to the controller or action that did not come over HTTPS, with 403
    /// Forbidden, before the action runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class RequireHttpsAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var requestUri = actionContext.Request.RequestUri;
            if (requestUri != null && requestUri.Scheme == Uri.UriSchemeHttps)
                return;

            actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                ReasonPhrase = "HTTPS Required",
                RequestMessage = actionContext.Request,
                Content = new StringContent("HTTPS is required.")
            };
        }
    }
}
