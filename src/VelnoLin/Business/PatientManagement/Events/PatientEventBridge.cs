/*
 * Turns incoming patient notifications into in-process events published on an event aggregator.
 * StartAsync registers five mediations with the base class. Each mediation pairs an event type
 * with a lambda that builds a subscription request, and that request's callback is one of the
 * private raiser methods. StopAsync tears the same five mediations down. When a notification
 * arrives, its raiser reads the DTO and wraps patient snapshots in Lazy models, so the model
 * factory runs only when a consumer reads Value. It then picks a trigger kind and publishes the
 * event arguments.
 */
namespace VelnoLin.Business.PatientManagement.Events;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Contracts;
using Contracts.Events;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Data.Notifications.Dto.V1.Patients;
using VelnoLin.Tools.Extensions.Events;
using PatientCreatedEvent = VelnoLin.Business.PatientManagement.Contracts.Events.PatientCreatedEvent;

public sealed partial class PatientEventBridge : EventBridgeBase, IPatientEventBridge
{
    /// <summary>
    /// Every raiser publishes through this aggregator, looking up the event by its type.
    /// </summary>
    private readonly VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator _eventAggregator;
    /// <summary>
    /// Used only inside Lazy initializers, so DTO-to-model conversion happens on first access
    /// rather than when the notification arrives.
    /// </summary>
    private readonly IPatientModelFactory _patientModelFactory;

    public PatientEventBridge(INotificationReceivingManager receivingManager, VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator eventAggregator, IPatientModelFactory patientModelFactory)
        : base(receivingManager)
    {
        _eventAggregator = eventAggregator;
        _patientModelFactory = patientModelFactory;
    }

    #region EventBridgeBase

    public override async Task StartAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        // The lambda passes the supplied patientGuid into the request, so an update subscription
        // can be scoped to one patient, and only the Update category is requested.
        await base.StartMediationAsync<PatientUpdatedEvent, PatientUpdatedEventArgs, PatientNotification, CrudCategory>(patientGuid => new CrudNotificationSubscriptionRequest<PatientNotification>(RaisePatientUpdatedEvent, new[] { CrudCategory.Update }, patientGuid), cancellationToken).ConfigureAwait(false);
        // Unlike the update and remove requests, this lambda does not pass patientGuid, so the
        // create request is built without a patient guid.
        await base.StartMediationAsync<PatientCreatedEvent, PatientCreatedEventArgs, PatientNotification, CrudCategory>(patientGuid => new CrudNotificationSubscriptionRequest<PatientNotification>(RaisePatientCreatedEvent, new[] { CrudCategory.Create }), cancellationToken).ConfigureAwait(false);
        await base.StartMediationAsync<PatientRemovedEvent, PatientRemovedEventArgs, PatientNotification, CrudCategory>(patientGuid => new CrudNotificationSubscriptionRequest<PatientNotification>(RaisePatientRemovedEvent, new[] { CrudCategory.Delete }, patientGuid), cancellationToken).ConfigureAwait(false);
        // Bulk and image notifications use category requests in the global notification context
        // with string categories, rather than CRUD categories.
        await base.StartMediationAsync<PatientBulkChangeEvent, PatientBulkChangeEventArgs, PatientBulkChangeNotification, string>(patientGuid => new CategoryNotificationSubscriptionRequest<PatientBulkChangeNotification>(NotificationContext.Global, RaisePatientBulkChangeEvent, patientGuid), cancellationToken).ConfigureAwait(false);
        await base.StartMediationAsync<PatientImageChangedEvent, PatientImageChangedEventArgs, Data.Notifications.Dto.V1.Images.PatientImageChangedNotification, string>(patientGuid => new CategoryNotificationSubscriptionRequest<Data.Notifications.Dto.V1.Images.PatientImageChangedNotification>(NotificationContext.Global, RaisePatientImageChangedEvent, patientGuid), cancellationToken).ConfigureAwait(false);
    }

    public override async Task StopAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        // Each stop call repeats the type arguments of the matching start call, in the same order
        // as StartAsync.
        await base.StopMediationAsync<PatientUpdatedEvent, PatientUpdatedEventArgs, PatientNotification, CrudCategory>(cancellationToken).ConfigureAwait(false);
        await base.StopMediationAsync<PatientCreatedEvent, PatientCreatedEventArgs, PatientNotification, CrudCategory>(cancellationToken).ConfigureAwait(false);
        await base.StopMediationAsync<PatientRemovedEvent, PatientRemovedEventArgs, PatientNotification, CrudCategory>(cancellationToken).ConfigureAwait(false);
        await base.StopMediationAsync<PatientBulkChangeEvent, PatientBulkChangeEventArgs, PatientBulkChangeNotification, string>(cancellationToken).ConfigureAwait(false);
        await base.StopMediationAsync<PatientImageChangedEvent, PatientImageChangedEventArgs, Data.Notifications.Dto.V1.Images.PatientImageChangedNotification, string>(cancellationToken).ConfigureAwait(false);
    }

#endregion

#region NotificationEventRaisers

    private void RaisePatientUpdatedEvent(object sender, NotificationEventArgs<PatientNotification, CrudCategory> notificationPayload)
    {
        // NewPatient is dereferenced eagerly here, so an update notification must carry it; only
        // OldPatient is null-checked.
        var affectedPatient = notificationPayload.NotificationDto.NewPatient.Guid;
        var newPatientModel = new Lazy<IPatientModel>(() => _patientModelFactory.GetModel(notificationPayload.NotificationDto.NewPatient));
        // When OldPatient is null, the Lazy yields null instead of calling the factory, so
        // consumers must handle a missing previous state.
        var oldPatientModel = new Lazy<IPatientModel>(() => notificationPayload.NotificationDto.OldPatient == null ? null : _patientModelFactory.GetModel(notificationPayload.NotificationDto.OldPatient));

        // A value in SubscribedPatientGuid marks a delivery through a patient-scoped subscription;
        // without one, the event is tagged as coming from the universal subscription.
        var selectiveEventTrigger = notificationPayload.SubscribedPatientGuid.HasValue 
            ? SelectiveEventTrigger.PatientRelatedNotificationSubscription 
            : SelectiveEventTrigger.UniversalNotificationSubscription;

        var patientUpdatedEventArgs = new PatientUpdatedEventArgs(affectedPatient, newPatientModel, oldPatientModel, selectiveEventTrigger);

        _eventAggregator.GetEvent<PatientUpdatedEvent>()
            .Publish(patientUpdatedEventArgs);
    }

    private void RaisePatientCreatedEvent(object sender, NotificationEventArgs<PatientNotification, CrudCategory> notificationPayload)
    {
        // A create event has no prior state, so both the guid and the model come from NewPatient.
        var affectedPatient = notificationPayload.NotificationDto.NewPatient.Guid;
        var newPatientModel = new Lazy<IPatientModel>(() => _patientModelFactory.GetModel(notificationPayload.NotificationDto.NewPatient));

        var selectiveEventTrigger = notificationPayload.SubscribedPatientGuid.HasValue
            ? SelectiveEventTrigger.PatientRelatedNotificationSubscription
            : SelectiveEventTrigger.UniversalNotificationSubscription;

        var patientCreatedEventArgs = new PatientCreatedEventArgs(affectedPatient, newPatientModel, selectiveEventTrigger);

        _eventAggregator.GetEvent<PatientCreatedEvent>()
            .Publish(patientCreatedEventArgs);
    }

    private void RaisePatientRemovedEvent(object sender, NotificationEventArgs<PatientNotification, CrudCategory> notificationPayload)
    {
        // A removal reads only OldPatient for both the guid and the model, because the deleted
        // patient's last known state is all the event conveys.
        var affectedPatient = notificationPayload.NotificationDto.OldPatient.Guid;
        var removedPatient = new Lazy<IPatientModel>(() => _patientModelFactory.GetModel(notificationPayload.NotificationDto.OldPatient));

        var selectiveEventTrigger = notificationPayload.SubscribedPatientGuid.HasValue
            ? SelectiveEventTrigger.PatientRelatedNotificationSubscription
            : SelectiveEventTrigger.UniversalNotificationSubscription;

        var patientRemovedEventArgs = new PatientRemovedEventArgs(affectedPatient, removedPatient, selectiveEventTrigger);

        _eventAggregator.GetEvent<PatientRemovedEvent>()
            .Publish(patientRemovedEventArgs);
    }

    private void RaisePatientBulkChangeEvent(object sender, NotificationEventArgs<PatientBulkChangeNotification, string> notificationPayload)
    {
        // ToArray materializes the projection once, so each entry's Lazy wrappers are created a
        // single time, not re-created on every enumeration by subscribers. No selective trigger is
        // computed for bulk changes.
        var affectedPatientModels = notificationPayload.NotificationDto.PatientChanges
            .Select(entry =>
            {
                // Prefers the new snapshot's guid and falls back to the old one; for example, a
                // deletion entry with NewPatient null yields OldPatient.Guid.
                var affectedPatient = (entry.NewPatient ?? entry.OldPatient).Guid;

                // An absent side becomes a null Lazy rather than a Lazy that returns null, so
                // consumers test the wrapper itself before reading Value.
                var newPatientModel = entry.NewPatient == null ? (Lazy<IPatientModel>)null : new Lazy<IPatientModel>(() => _patientModelFactory.GetModel(entry.NewPatient));
                var oldPatientModel = entry.OldPatient == null ? (Lazy<IPatientModel>)null : new Lazy<IPatientModel>(() => _patientModelFactory.GetModel(entry.OldPatient));

                // The tuple order is guid, old, new, which differs from the declaration order of
                // the two locals above.
                return (affectedPatient, oldPatientModel, newPatientModel);
            })
            .ToArray();
        
        var patientBulkChangeEventArgs = new PatientBulkChangeEventArgs(affectedPatientModels);

        _eventAggregator.GetEvent<PatientBulkChangeEvent>()
            .Publish(patientBulkChangeEventArgs);
    }

    private void RaisePatientImageChangedEvent(object sender, NotificationEventArgs<Data.Notifications.Dto.V1.Images.PatientImageChangedNotification, string> notificationPayload)
    {
        var selectiveEventTrigger = notificationPayload.SubscribedPatientGuid.HasValue
            ? SelectiveEventTrigger.PatientRelatedNotificationSubscription
            : SelectiveEventTrigger.UniversalNotificationSubscription;

        // Image events carry only the patient guid from the DTO and build no patient model, so no
        // factory call is involved.
        var patientImageChangedEventArgs = new PatientImageChangedEventArgs(notificationPayload.NotificationDto.PatientGuid, selectiveEventTrigger);

        _eventAggregator.GetEvent<PatientImageChangedEvent>()
            .Publish(patientImageChangedEventArgs);
    }

#endregion
}
