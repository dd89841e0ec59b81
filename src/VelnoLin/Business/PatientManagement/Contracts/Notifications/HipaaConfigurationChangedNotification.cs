/*
 * Notification carrying a client name, marked Obsolete so every reference to it is flagged at
 * build time.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.Notifications
{
    [Obsolete("This is the legacy notification - for backward compatibility use only.")]
    public class HipaaConfigurationChangedNotification
    {
        public HipaaConfigurationChangedNotification(string clientName)
        {
            ClientName = clientName;
        }

        public string ClientName { get; }
    } // eof class HipaaConfigurationChangedNotification
} // eof namespace
