/*
 * Returns system settings built fresh by an injected factory on each request, and lets callers
 * subscribe to changes. Each subscription is an observer kept in a list. On disposal, the observer
 * removes itself from that list through a callback handed to it. Disposing the service disposes
 * every observer still listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Internal.Settings
{
    internal class SettingsService : ISettingsService, ISettingsGateway, IDisposable
    {
        private readonly List<SystemSettingsObserver> _managedObservers = new List<SystemSettingsObserver>();
        private readonly Func<ISystemSettings> _systemSettingsFactory;
        private readonly INotificationClient _notificationClient;

        public SettingsService(Func<ISystemSettings> systemSettingsFactory, INotificationClient notificationClient)
        {
            _systemSettingsFactory = systemSettingsFactory;
            _notificationClient = notificationClient;
        }

        public ISystemSettings GetSystemSettings()
        {
            return _systemSettingsFactory();
        }

        public IDisposable RegisterForChange(Action<ISystemSettings> callback)
        {
            var observer = new SystemSettingsObserver(
                callback,
                _systemSettingsFactory,
                _notificationClient,
                (instance) => _managedObservers.Remove(instance));

            _managedObservers.Add(observer);

            // The caller ends the subscription by disposing the observer returned here.
            return observer;
        }

        public void Dispose()
        {
            // The loop iterates over a copy because each Dispose removes its observer from the
            // list, which would invalidate enumeration of the original.
            foreach (var observer in _managedObservers.ToList())
            {
                observer.Dispose();
            }
        }
    }
}
