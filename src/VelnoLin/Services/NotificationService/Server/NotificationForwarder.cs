/*
 * Passes notification strings to subscribers of two events, one for each direction, and does
 * nothing while NotificationConfig.IsEnabled is false. Only the S4-to-legacy direction writes a
 * debug line, built from NotificationLoggerHelper's summary. The string reaches handlers
 * unchanged, and nothing is raised when no handler has subscribed.
 */
using System;
using System.ServiceModel;
using Newtonsoft.Json;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.NotificationService.Common;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Types;

namespace VelnoLin.Services.NotificationService.Server
{
    public class NotificationForwarder : INotificationForwarder
    {
        private readonly JsonSerializerSettings _jsonSettings;
        private readonly ILogger _logger;

        public NotificationForwarder(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            // These settings write full type names when serializing and resolve incoming type
            // names through JsonBinder when deserializing.
            _jsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                Binder = new JsonBinder()
            };
        }

        public event Action<string> LegacyNotificationReceived;

        public event Action<string> S4NotificationReceived;

        public void ForwardLegacyToS4Notifications(string notification)
        {
            if (!NotificationConfig.IsEnabled)
            {
                return;
            }
            // The null-conditional call skips raising when no handler is attached.
            LegacyNotificationReceived?.Invoke(notification);
        }

        public void ForwardS4NotificationToLegacy(string notification)
        {
            if (!NotificationConfig.IsEnabled)
            {
                return;
            }
            // The summary is logged before handlers run, so the log line appears even if a handler
            // throws.
            _logger.Debug("ForwardS4NotificationToLegacy: " + NotificationLoggerHelper.GetNotificationInfoForLog(notification) + ".");
            S4NotificationReceived?.Invoke(notification);
        }
    }
}
