/*
 * Fulfils the same forwarding contract with empty methods, so forwarding calls are accepted but
 * neither event is raised and nothing is logged.
 */
using System;
using VelnoLin.Services.NotificationService.Contracts;

namespace VelnoLin.Services.NotificationService.Standalone
{
    public class StandaloneNotificationForwarder : INotificationForwarder
    {
        public event Action<string> LegacyNotificationReceived;

        public event Action<string> S4NotificationReceived;

        public void ForwardLegacyToS4Notifications(string notification) { }

        public void ForwardS4NotificationToLegacy(string notification) { }
    }
}
