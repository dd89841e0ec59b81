/*
 * Accepts notifications POSTed to hub/notification/workflowchanged, logs them at debug level and
 * republishes them as a CadCamNotificationEvent through the event aggregator. Any exception from
 * logging or publishing is logged as an error and swallowed, so the caller gets no error response.
 */
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Web.Http;

namespace Evvovik.DSHub.Notifications
{
    /// <summary>
    /// A WebApi controller to handle Notification Messages.
    /// </summary>
    [RoutePrefix("hub/notification")]
    public class NotificationController : ApiController
    {
        // Fields
        private IFenterixEventAggregator _eventAggregator;
        private ILogger _logger;

        // Constructors
        public NotificationController(IFenterixEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _eventAggregator = eventAggregator;
            // The logger is named after the runtime type, so a subclass logs under its own name.
            _logger = loggerService.GetLogger(GetType());
        }

        // Methods
        [HttpPost, Route("workflowchanged")]
        public void WorkflowChanged(CadCamNotification notification)
        {
            try
            {
                // If notification is null, reading its properties throws, and the catch below logs
                // the exception.
                _logger.Debug($"Workflow changed: {notification.PatientId}, {notification.WorkflowId}, {notification.CaseId}, {notification.Event}");
                _eventAggregator.GetEvent<CadCamNotificationEvent>().Publish(notification);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
        }
    }
}
