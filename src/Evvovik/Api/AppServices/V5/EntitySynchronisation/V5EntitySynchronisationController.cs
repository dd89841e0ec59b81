using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Fundamentals.Authentication;
using Evvovik.Api.AppServices.V5.Types.EntitySynchronisation;
using Evvovik.Api.AppServicesTools;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation
{
	[RoutePrefix("v5/entitySync")]
	[SidexisLinkAuthenticator]
	[RequireHttps]
	public class V5EntitySynchronisationController : ApiController
	{
		private ILogger _logger;
		private EntitySynchronisationManager _entitySynchronisationManager;

		public V5EntitySynchronisationController(ILoggerService loggerService, EntitySynchronisationManager entitySynchronisationManager)
		{
			_logger = loggerService.GetLogger(typeof(V5EntitySynchronisationController));
			_entitySynchronisationManager = entitySynchronisationManager;
		}

		/// <summary>
		/// Returns the UTC time of the server.
		/// Used for plausibility check on client side during trace registrations. 
		/// </summary>
		[HttpGet]
		[Route("timeStamp")]
		[ActionName("GetServerTimeStamp")]
		public DateTime GetServerTimeStamp()
		{
			return DateTime.UtcNow;
		}

		/// <summary>
		/// Gets the entity types that can be monitored through this service.
		/// Required, because the client needs an instance of the respective types not available in the client libs.
		/// </summary>
		[HttpGet]
		[Route("entityTypes")]
		[ActionName("GetEntityTypes")]
		public string[] GetEntityTypes()
		{
			try
			{
				return EntitySynchronisationManager.ValidEntityTypes?.GetNames().ToArray();
			}
			catch (Exception ex)
			{
				_logger.Error("Error getting entity types", ex);
				InternalServerError();
			}

			return null;
		}
		/// <summary>
		/// Registering to get notified of data changed.
		/// </summary>
		/// <param name="registerCallbackRequest">The request containing the callback url as well as the optional filter.</param>
		/// <returns>The result containing the session id for the callback as well as the optional filter.</returns>
		[HttpPost]
		[Route("register")]
		[ActionName("RegisterCallback")]
		public async Task<RegisterCallbackResult> RegisterCallback(RegisterCallbackRequest registerCallbackRequest)
		{
			try
			{
				_logger.Debug($"RegisterCallback: {registerCallbackRequest.CallbackUrl}");
				return await _entitySynchronisationManager.TryRegisterCallback(registerCallbackRequest);
			}
			catch (Exception ex)
			{
				_logger.Error("Error registering callback", ex);
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid Parameters"));
			}
		}

		/// <summary>
		/// Removes the callback for data changes from the internal list.
		/// </summary>
		/// <param name="sessionId">The session id that identifies the callback.</param>
		[HttpGet]
		[Route("unregister/{sessionId}")]
		[ActionName("UnregisterCallback")]
		public void UnregisterCallback(Guid sessionId)
		{
			try
			{
				_logger.Debug($"UnregisterCallback: {sessionId}");
				_entitySynchronisationManager.TryUnregisterCallback(sessionId);
			}
			catch (Exception ex)
			{
				_logger.Error("Error unregistering callback", ex);
				InternalServerError();
			}
		}

		/// <summary>
		/// Indicates whether the callback is still registered.
		/// A callback can be unregistered a) by a user who explicitely stops observation, or b) by an internal failure
		/// on the server, e.g. when the remote host is not reachable anymore.
		/// </summary>
		/// <param name="sessionId">The session id that identifies the callback.</param>
		/// <returns>Returns true if the callback is still valid. False otherwise.</returns>
		[HttpGet]
		[Route("isvalid/{sessionId}")]
		[ActionName("IsCallbackValid")]
		public bool IsCallbackValid(Guid sessionId)
		{
			try
			{
				var valid = _entitySynchronisationManager.IsCallbackValid(sessionId);
				_logger.Debug($"IsCallbackValid: {sessionId}, {valid}");
				return valid;
			}
			catch (Exception ex)
			{
				_logger.Error("Error IsCallbackValid", ex);
				throw new HttpResponseException(HttpStatusCode.InternalServerError);
			}
		}
	}
}
