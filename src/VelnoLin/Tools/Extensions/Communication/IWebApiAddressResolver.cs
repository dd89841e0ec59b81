namespace VelnoLin.Tools.Extensions.Communication
{
    using System.Net.Http;

    /// <summary>
    /// Resolves the base address of Web API controllers
    /// </summary>
    public interface IWebApiAddressResolver
    {
        /// <summary>
        /// Gets the base address.
        /// </summary>
        /// <param name="request">The request (e.g. from the controller <see cref="System.Web.Http.ApiController.Request"/>).</param>
        string GetBaseAddress(HttpRequestMessage request);

        /// <summary>
        /// Gets the address for a secured route (that requires a logged in user)
        /// </summary>
        /// <param name="request">The request (e.g. from the controller <see cref="System.Web.Http.ApiController.Request"/>).</param>
        string GetSecuredBaseAddress(HttpRequestMessage request);

        /// <summary>
        /// Gets the address for a highly secured route (that requires a user with elevated permissions)
        /// </summary>
        /// <param name="request">The request (e.g. from the controller <see cref="System.Web.Http.ApiController.Request"/>).</param>
        string GetHighlySecuredBaseAddress(HttpRequestMessage request);
    }
}
