/*
 * Adds NotFound and InternalServerError overloads that take a message to any ApiController. Each
 * returns an ActionResult bound to the controller's current Request, so a null Request makes the
 * ActionResult constructor throw.
 */
using System.Web.Http;
using System.Net;

namespace Evvovik.Api.AppServices.Common.Internal.ActionResult
{
    public static class ActionResultExtensions
    {
        public static IHttpActionResult NotFound(this ApiController controller, string message)
        {
            return new ActionResult(message, controller.Request, HttpStatusCode.NotFound);
        }

        public static IHttpActionResult InternalServerError(this ApiController controller, string message)
        {
            return new ActionResult(message, controller.Request, HttpStatusCode.InternalServerError);
        }
    }
}
