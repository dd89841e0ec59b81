using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Notifications.Dto.V1.Images;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.EventBridge;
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
    }
}
