namespace VelnoLin.Tools.Extensions.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Web.Http;

    /// <summary>
    /// Interface provided for Web API controller registration.
    /// </summary>
    public interface IWebApiRegistrar
    {
        /// <summary>
        /// Gets the web API service host controllers.
        /// </summary>
        IEnumerable<ControllerInfo> WebApiServiceHostInfos { get; }

        /// <summary>
        /// Registers the Web API host.
        /// </summary>
        void RegisterWebApiHost<T>() where T : ApiController;

        /// <summary>
        /// Registers the Web API host.
        /// </summary>
        /// <param name="controllerType">Type of the controller.</param>
        void RegisterWebApiHost(Type controllerType);
    }
}
