/*
 * Carries a callback registration: the url, the entity type names, and optional retention,
 * interval, buffer size, heartbeat and authentication settings.
 */
using Evvovik.Api.AppServices.V5.Types.EntitySynchronisation;

namespace Evvovik.Api.AppServices.V5.Types.EntitySynchronisation
{
    public class RegisterCallbackRequest
    {
        /// <summary>
        /// The defaults are 60 retention, 3000 ms interval, 64 buffer, heartbeat on and no
        /// authentication. The int settings are nullable, so a caller may pass null explicitly.
        /// RegisteredCallback's constructor maps null to these same numbers.
        /// </summary>
        public RegisterCallbackRequest(string callbackUrl, string[] entityTypes, int? retentionTime = 60, int? notificationIntervalInMsec = 3000, int? bufferSize = 64, bool sendEmptyNotificationAsHeartbeat = true, CallbackAuthenticationMethod authenticationMethod = CallbackAuthenticationMethod.None, string authenticationCredentials = null)
        {
            CallbackUrl = callbackUrl;
            EntityTypes = entityTypes;
            RetentionTime = retentionTime;
            BufferSize = bufferSize;
            NotificationIntervalInMsec = notificationIntervalInMsec;
            SendEmptyNotificationAsHeartbeat = sendEmptyNotificationAsHeartbeat;
            AuthenticationMethod = authenticationMethod;
            AuthenticationCredentials = authenticationCredentials;
        }

        /// <summary>
        /// BufferSize and NotificationIntervalInMsec can be reassigned after construction; the rest
        /// are fixed.
        /// </summary>
        public int? BufferSize { get; set; }
        public int? NotificationIntervalInMsec { get; set; }
        public string CallbackUrl { get; }
        public CallbackAuthenticationMethod AuthenticationMethod { get; }
        public string AuthenticationCredentials { get; }
        public int? RetentionTime { get; }

        public string[] EntityTypes { get; }
        public bool SendEmptyNotificationAsHeartbeat { get; }
    }
}
