using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Notifications.Dto.V1.Images;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.EventBridge;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using PatientRegistrationChangedEvent = VelnoLin.Business.PatientManagement.Contracts.Events.PatientRegistrationChangedEvent;
using VelnoLin.Data.Notifications.Dto.V1.Import;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    public class MediaEventTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The media event bridge turns the hide notification of another station into the media
        /// manager's hide event for the subscribers of that patient (through the subscription for the
        /// patient that the running bridge takes when they subscribe); its own notification is marked
        /// as not sent from another client, so the media manager skips it.
        /// </summary>
        [Fact]
        public void HideNotificationOfAnotherStationReachesThePatientSubscriberAsForeign()
        {
            var receiver = new StandaloneNotificationReceiver();
            var sender = new StandaloneNotificationSender(receiver);
            var notificationManager = new NotificationManager(new NotificationRegistry(), receiver);
            var aggregator = new FenterixEventAggregator();
            var bridge = new MediaEventBridge(notificationManager, new NotificationReceivingManager(receiver),
                LoggerService.GetInstance(), aggregator, null);
            var patientGuid = Guid.NewGuid();
            var mediumGuid = Guid.NewGuid();
            var received = new BlockingCollection<MediaHideEventArgument>();
            Action<MediaHideEventArgument> subscriber = received.Add;
            bridge.StartAsync().Wait();
            aggregator.GetEvent<MediaHideEvent>().Subscribe(subscriber, FenterixThreadOption.PublisherThread, true, patientGuid);

            sender.Inform(new NotificationMessage { Notification = new MediaHideNotification(new[] { mediumGuid }, patientGuid), Category = "Hide", PatientGuid = patientGuid, TrackingId = Guid.NewGuid() });
            Assert.True(received.TryTake(out var foreign, Wait));
            Assert.Equal(new[] { mediumGuid }, foreign.MediaGuids);
            Assert.Equal(patientGuid, foreign.PatientGuid);
            Assert.True(foreign.WasSentFromAnotherClient);

            sender.Inform(new NotificationMessage { Notification = new MediaHideNotification(new[] { mediumGuid }, patientGuid), Category = "Hide", PatientGuid = patientGuid, TrackingId = notificationManager.ClientGuid });
            Assert.True(received.TryTake(out var own, Wait));
            Assert.False(own.WasSentFromAnotherClient);

            bridge.StopAsync().Wait();
            GC.KeepAlive(subscriber);
        }
        /// <summary>
        /// The import event bridge tells the media imported on another station, for another
        /// station's order, to the general subscribers (the bridge's subscription names no patient),
        /// with the imported media.
        /// </summary>
        [Fact]
        public void MediaImportedOnAnotherStationReachesTheGeneralSubscriber()
        {
            var receiver = new StandaloneNotificationReceiver();
            var sender = new StandaloneNotificationSender(receiver);
            var aggregator = new FenterixEventAggregator();
            var bridge = new ImportEventBridge(new NotificationManager(new NotificationRegistry(), receiver), new NotificationReceivingManager(receiver),
                LoggerService.GetInstance(), aggregator, null);
            var patientGuid = Guid.NewGuid();
            var mediumGuid = Guid.NewGuid();
            var received = new BlockingCollection<MediaImportInfo>();
            Action<MediaImportInfo> subscriber = received.Add;
            aggregator.GetEvent<MediaImportedEvent>().Subscribe(subscriber, FenterixThreadOption.PublisherThread);
            bridge.StartAsync().Wait();

            var notification = new MediaImportedNotification { ClientGuid = Guid.NewGuid(), RequestingStation = "OtherStation", PatientGuid = patientGuid, MediaInfos = new[] { mediumGuid } };
            sender.Inform(new NotificationMessage { Notification = notification, Category = "Import", PatientGuid = patientGuid, TrackingId = Guid.NewGuid() });

            Assert.True(received.TryTake(out var import, Wait));
            Assert.Equal(new[] { mediumGuid }, import.MediaInfos);
            Assert.True(import.NotificationWasSentFromOtherStation);
            Assert.True(import.OrderWasSentFromOtherStation);
            bridge.StopAsync().Wait();
            GC.KeepAlive(subscriber);
        }
        private sealed class PreviewCache : IImageRepoCacheController
        {
            public readonly List<string> Invalidated = new List<string>();
            public void InvalidatePreviewImage(string previewPath) => Invalidated.Add(previewPath);
            public void InvalidateDescriptorIcon(IMediaBaseDescriptorModel descriptor) { }
            public void InvalidateBigDescriptorIcon(IMediaBaseDescriptorModel descriptor) { }
            public void InvalidateDescriptorIcon(string descriptorLogicalName) { }
            public void InvalidateBigDescriptorIcon(string descriptorLogicalName) { }
        }

        /// <summary>
        /// A preview created on the server drops the cached preview of that path before the change
        /// is published, so a view that reloads on the event reads the new file.
        /// </summary>
        [Fact]
        public void CreatedPreviewIsDroppedFromTheCacheAndPublished()
        {
            var receiver = new StandaloneNotificationReceiver();
            var sender = new StandaloneNotificationSender(receiver);
            var aggregator = new FenterixEventAggregator();
            var cache = new PreviewCache();
            var controller = new PreviewImageCacheController(aggregator, cache, new NotificationManager(new NotificationRegistry(), receiver),
                new NotificationReceivingManager(receiver), LoggerService.GetInstance());
            var mediumGuid = Guid.NewGuid();
            var received = new BlockingCollection<PreviewImageChangedArgs>();
            Action<PreviewImageChangedArgs> subscriber = args => { if (args.MediaGuid == mediumGuid) received.Add(args); };
            aggregator.GetEvent<PreviewImageChangedEvent>().Subscribe(subscriber, FenterixThreadOption.PublisherThread);
            controller.StartAsync().Wait();

            sender.Inform(new NotificationMessage { Notification = new PreviewImageChangedNotification(null, mediumGuid, @"previews\m.png"), Category = "Created" });

            Assert.True(received.TryTake(out var changed, Wait));
            Assert.True(changed.IsCreated);
            Assert.Equal(new[] { @"previews\m.png" }, cache.Invalidated);
            controller.StopAsync().Wait();
            GC.KeepAlive(subscriber);
        }

        /// <summary>
        /// Registering a patient subscribes the media manager's handlers for that patient: a finding made at another
        /// station asks its cache for the medium, and its hide and delete handlers count as that patient's subscribers
        /// in the events' trackers, which the media event bridge follows (the hide/delete handler's cache update names
        /// MediaBaseModel, which Mono cannot load); changing the patient drops them for the previous one, and so does
        /// closing it.
        /// </summary>
        [Fact]
        public void TheMediaManagerSubscribesForTheRegisteredPatientUntilThePatientChangesOrCloses()
        {
            var aggregator = new FenterixEventAggregator();
            var asked = new BlockingCollection<object>();
            var cache = TiltHeadTests.StandIn<IMediaManagerCachingStrategy>(call => { if (call.MethodName == "TryGetCachedModel") asked.Add(call.Args[0]); return null; });
            var manager = new MediaManager(null, null, null, cache, TiltHeadTests.StandIn<IMediaBaseDataService>(call => null), null, null, null,
                () => null, () => null, aggregator, LoggerService.GetInstance(), null, null);
            var (ola, ines, emil) = (Patient(), Patient(), Patient());
            var subscribers = new ConcurrentDictionary<string, int>();
            Track<MediaHideEventArgument>(subscribers);
            Track<MediaDeletedArgument>(subscribers);
            string HideAndDeleteSubscribers(IPatientModel patient) =>
                $"{subscribers.GetOrAdd(nameof(MediaHideEventArgument) + patient.Guid, 0)} {subscribers.GetOrAdd(nameof(MediaDeletedArgument) + patient.Guid, 0)}";
            var registration = aggregator.GetEvent<PatientRegistrationChangedEvent>();

            registration.Publish(new PatientRegistrationChangedEventArgs(ola, null));
            Assert.True(FindingHeard(aggregator, asked, ola, 11));
            Assert.Equal("1 1", HideAndDeleteSubscribers(ola));

            registration.Publish(new PatientRegistrationChangedEventArgs(ines, ola));
            Assert.True(FindingHeard(aggregator, asked, ines, 12));
            Assert.False(FindingHeard(aggregator, asked, ola, 13, TimeSpan.Zero));
            Assert.Equal("0 0", HideAndDeleteSubscribers(ola));
            Assert.Equal("1 1", HideAndDeleteSubscribers(ines));

            registration.Publish(new PatientRegistrationChangedEventArgs(null, ines));
            registration.Publish(new PatientRegistrationChangedEventArgs(emil, null));
            Assert.True(FindingHeard(aggregator, asked, emil, 14));
            Assert.False(FindingHeard(aggregator, asked, ines, 15, TimeSpan.Zero));
            Assert.Equal("0 0", HideAndDeleteSubscribers(ines));
            GC.KeepAlive(manager);
        }

        private static void Track<TPayload>(ConcurrentDictionary<string, int> subscribers) =>
            FenterixEventSubscriptionTracker<TPayload>.AddSubscriptionHandlerAsync(subscribers,
                (guid, count, token) => { subscribers[typeof(TPayload).Name + guid] = count; return Task.CompletedTask; },
                (guid, count) => subscribers[typeof(TPayload).Name + guid] = count).Wait();

        private static IPatientModel Patient()
        {
            var guid = Guid.NewGuid();
            return TiltHeadTests.StandIn<IPatientModel>(call => call.MethodName == "get_Guid" ? (object)guid : null);
        }

        /// <summary>Publishes a finding of the patient's medium, as the finding bridge does for another station's, until the media manager asks its cache for that medium.</summary>
        private static bool FindingHeard(FenterixEventAggregator aggregator, BlockingCollection<object> asked, IPatientModel patient, int mediumKey, TimeSpan? wait = null)
        {
            var until = DateTime.UtcNow + (wait ?? Wait);
            do
            {
                aggregator.GetEvent<FindingEvents.FindingCreatedEvent>().Publish(new FindingEvents.FindingCreatedEventArgument(new FindingDto { AssociatedMediaId = mediumKey },
                    patient.Guid, null, SelectiveEventTrigger.PatientRelatedNotificationSubscription));
                if (asked.TryTake(out var key))
                    return Equals(key, mediumKey);
                Thread.Sleep(50);
            } while (DateTime.UtcNow < until);
            return false;
        }
    }
}
