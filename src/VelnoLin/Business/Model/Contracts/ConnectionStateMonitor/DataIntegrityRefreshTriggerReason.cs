using System;

namespace VelnoLin.Business.Model.Contracts.ConnectionStateMonitor
{
    /// <summary>
    /// Marked Flags, yet the implicit values are 0, 1 and 2. That makes Manual and
    /// NotificationsLost separate bits, but any new member would need an explicit power of two.
    /// </summary>
    [Flags]
    public enum DataIntegrityRefreshTriggerReason
    {
        /// <summary>
        /// Internal default value
        /// </summary>
        None,

        /// <summary>
        /// Manual trigger
        /// </summary>
        Manual,

        /// <summary>
        /// Notifications lost (we notify all other instances -> all other running instances will do a DataIntegrity refresh)
        /// </summary>
        NotificationsLost,

        /// <summary>
        /// The plugin messaging connection was (re)established
        /// </summary>
        PluginMessagingConnectionEstablished = 4,

        /// <summary>
        /// The connection to the server was re-established
        /// </summary>
        ServerReconnect = 8,

        /// <summary>
        /// Switched to another site, tenant or user
        /// </summary>
        Switched = 16
    }
}
