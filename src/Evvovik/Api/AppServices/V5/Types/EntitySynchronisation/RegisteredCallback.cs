/*
 * Stores one registered callback with its settings and sync bookkeeping. The full constructor
 * normalises the requested numbers and stamps the registration time. The parameterless one leaves
 * the property defaults for the setters to fill.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.EntitySynchronisation
{
    public class RegisteredCallback
    {
        public RegisteredCallback()   // Needed fpr serialization
        {
        }

        public RegisteredCallback(Guid guid, string callbackUrl, string[] registeredTypes, bool sendEmptyNotificationAsHeartbeat, int? retentionTimeInMinutes, int? notificationIntervalInMsec, int? maxQueueLength, CallbackAuthenticationMethod authenticationMethod = CallbackAuthenticationMethod.None, string securedAuthenticationCredentials = null)
        {
            Guid = guid;
            RegisteredTypes = registeredTypes;
            CallbackUrl = callbackUrl;
            SendEmptyNotificationAsHeartbeat = sendEmptyNotificationAsHeartbeat;
            // Null becomes 60 and anything below 1 is raised to 1; for example, 0 gives 1 and 30
            // stays 30.
            RetentionTimeInMinutes = Math.Max(1, retentionTimeInMinutes ?? 60);
            // Null becomes 3000 and anything under 100 becomes 100; for example, 20 gives 100 and
            // 500 stays 500.
            NotificationIntervalInMsec = Math.Max(100, notificationIntervalInMsec ?? 3000);
            // Null becomes 64 and anything above 1024 is capped; for example, 5000 gives 1024 and
            // 32 stays 32.
            BufferSize = Math.Min(1024, maxQueueLength ?? 64);
            RegistrationTimestamp = DateTime.UtcNow;
            // New registrations start with KeepAlive true, but the parameterless constructor
            // leaves it false.
            KeepAlive = true;
            AuthenticationMethod = authenticationMethod;
            SecuredAuthenticationCredentials = securedAuthenticationCredentials;
        }

        public Guid Guid { get; set; }
        public string[] RegisteredTypes { get; set; }
        public string CallbackUrl { get; set; }

        /// <summary>
        /// These initialisers matter only for the parameterless constructor, because the full one
        /// always overwrites both.
        /// </summary>
        public int RetentionTimeInMinutes { get; set; } = 60;
        public int BufferSize { get; set; } = 64;

        /// <summary>
        /// Neither constructor sets these or TimeoutPerCall, so they start as null, null and 0.
        /// </summary>
        public DateTime? LastSyncAttempt { get; set; }
        public DateTime? LastSucceededSync { get; set; }
        public int TimeoutPerCall { get; set; }
        public bool SendEmptyNotificationAsHeartbeat { get; set; }
        public DateTime RegistrationTimestamp { get; set; }
        public bool KeepAlive { get; set; }
        public CallbackAuthenticationMethod AuthenticationMethod { get; set; }
        public string SecuredAuthenticationCredentials { get; set; }
        public int NotificationIntervalInMsec { get; set; }
    }
}
