using System.Net;
using System.Web.Http;
using VelnoLin.Data.Services.Contracts.Base;

namespace Evvovik.Api.AppServicesTools.Framework
{
    public static partial class HttpExtensions
    {
        /// <summary>
        /// A save that the data services refused: 400 with the violations as the message.
        /// </summary>
        public static HttpResponseException CreateResponseException(this ApiController controller, ValidationResult validationResult)
        {
            return controller.HttpException(HttpStatusCode.BadRequest, "Violations: " + string.Join(", ", validationResult.Violations));
        }
    }
}
