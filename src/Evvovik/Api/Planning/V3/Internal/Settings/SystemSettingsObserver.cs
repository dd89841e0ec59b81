/*
 * Subscribes to configuration-changed notifications as soon as it is constructed. Only for the
 * site configuration and HIPAA configuration types does it build fresh settings from the factory
 * and pass them to the callback. Disposing it ends the subscription and then reports itself to its
 * owner.
 */
using System;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Data.Notifications.Dto.V1.Configuration;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Internal.Settings
{
    internal class SystemSettingsObserver : IDisposable
    {
        private readonly Action<ISystemSettings> _callback;
        private readonly Func<ISystemSettings> _systemSettingsFactory;
        private readonly Action<SystemSettingsObserver> _onDisposed;
        private readonly IDisposable _notificationRegistration;
        private bool _isDisposed;

        public SystemSettingsObserver(Action<ISystemSettings> callback, Func<ISystemSettings> systemSettingsFactory, INotificationClient notificationClient, Action<SystemSettingsObserver> onDisposed)
        {
            _callback = callback;
            _systemSettingsFactory = systemSettingsFactory;
            _onDisposed = onDisposed;

            // The registration token is kept so that Dispose can end the subscription.
            _notificationRegistration = notificationClient.RegisterFor<ConfigurationChangedNotification>(OnConfigurationChanged);
        }

        private void OnConfigurationChanged(ConfigurationChangedNotification payload)
        {
            // Notifications for any other type identifier are ignored, so the callback does not
            // run for them.
            if (payload.TypeIdentifier != "SiteConfigurationModel" && payload.TypeIdentifier != "HipaaConfiguration")
            {
                return;
            }

            _callback(_systemSettingsFactory());
        }

        public void Dispose()
        {
            // The flag turns repeated Dispose calls into no-ops, so unregistering and the owner
            // callback run at most once when calls come in sequence.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            _notificationRegistration.Dispose();

            // The owner is told only after unregistering, so the owner drops an observer that no
            // longer receives notifications.
            _onDisposed(this);
        }
    }
}
