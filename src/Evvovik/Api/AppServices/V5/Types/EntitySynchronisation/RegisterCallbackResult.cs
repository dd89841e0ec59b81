/*
 * Reports the outcome of a callback registration. It holds the id, url, registered type names,
 * interval and heartbeat flag, together with whether registration succeeded and the reason text.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.EntitySynchronisation
{
    public class RegisterCallbackResult
    {
        public RegisterCallbackResult(Guid guid, string callbackUrl, string[] registeredTypes, int notificationIntervalInMsec, bool sendEmptyNotificationAsHeartbeat, bool registrationSucceeded, string reason)
        {
            Guid = guid;
            RegisteredTypes = registeredTypes;
            CallbackUrl = callbackUrl;
            NotificationIntervalInMsec = notificationIntervalInMsec;
            SendEmptyNotificationAsHeartbeat = sendEmptyNotificationAsHeartbeat;
            RegistrationSucceeded = registrationSucceeded;
            Reason = reason;
        }

        /// <summary>
        /// Only RegistrationSucceeded and NotificationIntervalInMsec have setters, so those two can
        /// change after construction while the other five stay fixed.
        /// </summary>
        public bool RegistrationSucceeded { get; set; }
        public string Reason { get; }
        public string CallbackUrl { get; }
        public Guid Guid { get; }
        public string[] RegisteredTypes { get; }
        public bool SendEmptyNotificationAsHeartbeat { get; }
        public int NotificationIntervalInMsec { get; set; }
    }
}
