/*
 * Translates two kinds of incoming notifications, media base descriptor changes and configuration
 * changes, into events published on the in-process event aggregator. The constructor registers
 * both notification types with the notification manager. StartAsync then asks the base class to
 * mediate each set of event, args, notification and string types, passing a factory that builds a
 * Global-context category subscription bound to the matching handler. Each handler copies fields
 * from the received DTO into an args object and publishes it. StopAsync ends the same two
 * mediations in the same order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Data.Notifications.Dto.V1.Configuration;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using ConfigurationStorageLocation = VelnoLin.Business.Model.Contracts.Events.ConfigurationStorageLocation;
using ConfigurationChangedEvent = VelnoLin.Business.Model.Contracts.Events.ConfigurationChangedEvent;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.EventBridge;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.Model.EventBridge
{
    public class BusinessEventBridge : EventBridgeBase, IBusinessEventBridge
    {
        /// <summary>
        /// Receives the args built by both notification handlers; assigned once in the constructor
        /// and never replaced.
        /// </summary>
        private readonly IFenterixEventAggregator _eventAggregator;

        public BusinessEventBridge(INotificationManager notificationManager, INotificationReceivingManager receivingManager,
            IFenterixEventAggregator eventAggregator)
            : base(receivingManager)
        {
            // Registration happens in the constructor, so both types are known to the notification
            // manager before StartAsync subscribes to them.
            notificationManager.RegisterNotificationType(typeof(MediaBaseDescriptorChangedNotification));
            notificationManager.RegisterNotificationType(typeof(ConfigurationChangedNotification));

            _eventAggregator = eventAggregator;
        }
        
        #region Overrides of EventBridgeBase

        /// <inheritdoc />
        public override async Task StartAsync(CancellationToken cancellationToken = default)
        {
            // Media descriptor mediation is awaited to completion before configuration mediation
            // begins, so if this call throws, the configuration subscription is never started.
            await StartMediationAsync<MediaBaseDescriptorChangedEvent, MediaBaseDescriptorChangedArgs,
                MediaBaseDescriptorChangedNotification, string>(
                CreateMediaBaseDescriptorChangedSubscriptionRequest,
                cancellationToken).ConfigureAwait(false);

            // The string type argument matches the second type argument of the subscription
            // requests built by the factory methods below.
            await StartMediationAsync<ConfigurationChangedEvent, ConfigurationChangedArgs,
                ConfigurationChangedNotification, string>(
                CreateConfigurationChangedSubscriptionRequest,
                cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public override async Task StopAsync(CancellationToken cancellationToken = default)
        {
            // Stopping follows the start order; an exception here leaves the configuration
            // mediation running, because the second await is never reached.
            await StopMediationAsync<MediaBaseDescriptorChangedEvent, MediaBaseDescriptorChangedArgs,
                MediaBaseDescriptorChangedNotification, string>(
                cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<ConfigurationChangedEvent, ConfigurationChangedArgs,
                ConfigurationChangedNotification, string>(
                cancellationToken).ConfigureAwait(false);
        }

        #endregion

        private void OnMediaBaseDescriptorChangedNotificationReceived(object sender,
            NotificationEventArgs<Data.Notifications.Dto.V1.Media.MediaBaseDescriptorChangedNotification, string>
                notificationArgs)
        {
            // Only the descriptor DTO and the tracking id are carried into the args; the sender is
            // not used.
            var args = new MediaBaseDescriptorChangedArgs(notificationArgs.NotificationDto.MediaBaseDescriptorDto,
                notificationArgs.TrackingId);

            // The event is looked up by type on every notification rather than held in a field.
            _eventAggregator.GetEvent<MediaBaseDescriptorChangedEvent>().Publish(args);
        }

        private void OnConfigurationChangedNotificationReceived(object sender, NotificationEventArgs<ConfigurationChangedNotification, string> notification)
        {
            // The storage type is converted before Publish runs, so an unmapped value throws here
            // and no event is published for that notification.
            var args = new ConfigurationChangedArgs(notification.NotificationDto.TypeIdentifier, ConvertStorageType(notification.NotificationDto.ConfigurationStorageType), notification.NotificationDto.SendingClientName);
            _eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(args);
        }

        /// <summary>
        /// Maps the notification enum to the contract enum member by member, by name. Neither enum
        /// has to share numeric values with the other.
        /// </summary>
        private ConfigurationStorageLocation ConvertStorageType(VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType type)
        {
            switch (type)
            {
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.Global:
                    return ConfigurationStorageLocation.Global;
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.Station:
                    return ConfigurationStorageLocation.Station;
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.User:
                    return ConfigurationStorageLocation.User;
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.Other:
                    return ConfigurationStorageLocation.Other;
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.Device:
                    return ConfigurationStorageLocation.Device;
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.UserProfile:
                    return ConfigurationStorageLocation.UserProfile;
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.WoundCall:
                    return ConfigurationStorageLocation.WoundCall;
                case VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType.Site:
                    return ConfigurationStorageLocation.Site;
                default:
                    // Any value outside the eight listed members, such as an integer cast to the
                    // enum, ends up here.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Factory handed to StartMediationAsync. It passes the patient selection guid through
        /// unchanged, including null, and always uses the Global context.
        /// </summary>
        private NotificationSubscriptionRequest<MediaBaseDescriptorChangedNotification, string> CreateMediaBaseDescriptorChangedSubscriptionRequest(Guid? patientSelectionGuid)
        {
            return new CategoryNotificationSubscriptionRequest<MediaBaseDescriptorChangedNotification>(
                NotificationContext.Global, OnMediaBaseDescriptorChangedNotificationReceived, patientSelectionGuid);
        }
        
        /// <summary>
        /// Same shape as the media factory, but it binds the configuration handler.
        /// </summary>
        private NotificationSubscriptionRequest<ConfigurationChangedNotification, string> CreateConfigurationChangedSubscriptionRequest(Guid? patientSelectionGuid)
        {
            return new CategoryNotificationSubscriptionRequest<ConfigurationChangedNotification>(
                NotificationContext.Global, OnConfigurationChangedNotificationReceived, patientSelectionGuid);
        }
    }
}
