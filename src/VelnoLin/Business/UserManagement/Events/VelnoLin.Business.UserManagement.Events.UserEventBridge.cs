/*
 * Relays user list change notifications into the in-process event aggregator. The constructor
 * registers UserListChangedNotification as a local-only type. StartAsync gives the base mediation
 * a factory for a local-only subscription whose handler publishes UserListChangedEvent. StopAsync
 * ends that mediation using the same four type arguments.
 */
using VelnoLin.Data.Notifications.Dto.V1.User;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using VelnoLin.Services.Notifications.EventBridge;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.UserManagement.Events
{
    /// <summary>
    /// The user event bridge.
    /// </summary>
    public sealed class UserEventBridge : EventBridgeBase, IUserEventBridge, IEventBridge
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IUserManager _userManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserEventBridge"/> class.
        /// </summary>
        public UserEventBridge(IFenterixEventAggregator eventAggregator, INotificationReceivingManager receivingManager, INotificationManager notificationManager, IUserManager userManager) : base(receivingManager)
        {
            _eventAggregator = eventAggregator;
            _userManager = userManager;

            // The registration runs during construction, so it always comes before any
            // subscription that StartAsync sets up.
            notificationManager.RegisterNotificationType(new CategoryTypeRegistrationRequest(NotificationContext.LocalOnly, typeof(UserListChangedNotification)));
        }

        /// <summary>
        /// Starts the event bridge, publishing a local event whenever a user list change notification is received.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public override async Task StartAsync(CancellationToken cancellationToken = default)
        {
            // The factory is passed, not called, so the base class decides when to build the
            // request and what Guid to supply.
            await base.StartMediationAsync<UserListChangedEvent, UserListChangedEventArgs, UserListChangedNotification, string>(CreatePatientVitalsChangedEventRequest, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public override async Task StopAsync(CancellationToken cancellationToken = default)
        {
            // These type arguments must match those in StartAsync for the same mediation to be
            // stopped.
            await base.StopMediationAsync<UserListChangedEvent, UserListChangedEventArgs, UserListChangedNotification, string>(cancellationToken).ConfigureAwait(false);
        }

        private void RaiseUserListChangedEvent(object sender, NotificationEventArgs<UserListChangedNotification, string> notificationPayload)
        {
            // The event args are built without any data from the notification, so subscribers
            // learn only that the list changed.
            _eventAggregator.GetEvent<UserListChangedEvent>().Publish(new UserListChangedEventArgs());
        }

        private NotificationSubscriptionRequest<UserListChangedNotification, string> CreatePatientVitalsChangedEventRequest(Guid? patientGuid)
        {
            // The optional Guid is passed through unchanged, including null.
            return new CategoryNotificationSubscriptionRequest<UserListChangedNotification>(NotificationContext.LocalOnly, RaiseUserListChangedEvent, patientGuid);
        }
    }
}
