using System;
using System.Collections.Concurrent;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Client;
using Mono.Cecil;
using System.Threading;
using Microsoft.AspNet.SignalR;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using VelnoLin.Common.Registration;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Notifications.Dto.V1.Finding;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Data.Notifications.Dto.V1.Patients;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Legacy;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    public class NotificationTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The client in the Standalone role hands its notification managers the standalone pair (the chain above), so
        /// that what its in-process server publishes reaches its own bridges: the essential layer's pair is silent.
        /// Read from the configuration's code, whose registrations begin with WPF's application.
        /// </summary>
        [Fact]
        public void TheStandaloneClientsNotificationManagersSendToAndReceiveFromEachOther()
        {
            var registered = ClientContainerTests.Calls(ModuleDefinition.ReadModule(typeof(ClientConfiguration).Assembly.Location).GetType(typeof(ClientConfiguration).FullName),
                method => method is GenericInstanceMethod).SelectMany(call => ((GenericInstanceMethod)call.Operand).GenericArguments).Select(type => type.Name).ToList();

            Assert.Contains(nameof(StandaloneNotificationSender), registered);
            Assert.Contains(nameof(StandaloneNotificationReceiver), registered);
        }

        /// <summary>
        /// A descriptor saved with its localizations (each holds its descriptor), as the descriptor data service
        /// publishes it, goes from the Standalone client's sender to its receiver (the pair its configuration registers)
        /// in place of ending the process in the data service's async void OnSaved.
        /// </summary>
        [Fact]
        public void ADescriptorWithItsLocalizationsReachesTheStandaloneClientsReceiver()
        {
            var container = new FenterixContainer(new UnityContainer());
            new ClientConfiguration(RestRole.Standalone, new string[0]).ConfigureServerConnection(container);
            var received = new BlockingCollection<MediaBaseDescriptorChangedNotification>();
            new NotificationReceivingManager(container.Resolve<INotificationReceiver>()).SubscribeAsync(new CategoryNotificationSubscriptionRequest<MediaBaseDescriptorChangedNotification>(
                NotificationContext.Global, (sender, args) => received.Add(args.NotificationDto))).Wait();
            var descriptor = new MediaBaseDescriptorDto { LogicalName = "Bitewing" };
            foreach (var culture in new[] { "en-US", "de-DE" })
                descriptor.Localizations.Add(new MediaBaseDescriptorLocalizationDto { MediaDescriptor = descriptor, CultureCode = culture });

            Publish(new NotificationSendingManager(container.Resolve<INotificationSender>()), new PublishUseCaseNotificationRequest(new MediaBaseDescriptorChangedNotification(descriptor)));

            Assert.True(received.TryTake(out var notification, Wait));
            var dto = notification.MediaBaseDescriptorDto;
            Assert.Equal(new[] { "en-US", "de-DE" }, dto.Localizations.Select(localization => localization.CultureCode));
            Assert.All(dto.Localizations, localization => Assert.Same(dto, localization.MediaDescriptor));
        }

        /// <summary>
        /// The chain that the data services start: publish through the sending manager, over the
        /// notification service's sender and receiver, to the subscription of the receiving manager.
        /// </summary>
        [Fact]
        public void PublishedNotificationReachesTheSubscriberWithCategoryPatientAndSender()
        {
            var receiver = new StandaloneNotificationReceiver();
            var sendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
            var receivingManager = new NotificationReceivingManager(receiver);
            var received = new BlockingCollection<NotificationEventArgs<PatientNotification, CrudCategory>>();
            var patientGuid = Guid.NewGuid();

            receivingManager.SubscribeAsync(new CrudNotificationSubscriptionRequest<PatientNotification>((sender, args) => received.Add(args), new[] { CrudCategory.Create })).Wait();
            var patient = new PatientCompactDto { Guid = patientGuid, LastName = "Doe" };
            sendingManager.PublishNotificationAsync(new PublishCrudNotificationRequest(new PatientNotification(null, patient), CrudCategory.Create, patientGuid)).Wait();

            Assert.True(received.TryTake(out var notification, Wait));
            Assert.Equal(patientGuid, notification.NotificationDto.NewPatient.Guid);
            Assert.Equal("Doe", notification.NotificationDto.NewPatient.LastName);
            Assert.Null(notification.NotificationDto.OldPatient);
            Assert.Equal(CrudCategory.Create, notification.Category);
            Assert.Equal(NotificationScope.GlobalInstanceGuid, notification.TrackingId);
            Assert.Null(notification.SubscribedPatientGuid);
        }

        [Fact]
        public void SubscriptionTakesOnlyItsNotificationTypeCategoriesAndPatient()
        {
            var receiver = new StandaloneNotificationReceiver();
            var sendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
            var receivingManager = new NotificationReceivingManager(receiver);
            var patientGuid = Guid.NewGuid();
            var received = new ConcurrentQueue<string>();
            var all = new ConcurrentQueue<string>();
            // The manager runs its subscriptions in order for each message: once the last one, which takes
            // everything, has seen a message, the ones before it have had it too.
            var seen = new BlockingCollection<string>();

            receivingManager.SubscribeAsync(new CrudNotificationSubscriptionRequest<FindingNotification>(
                (sender, args) => received.Enqueue(args.Category + " " + args.NotificationDto.Dto.Key), new[] { CrudCategory.Delete }, patientGuid)).Wait();
            var subscription = receivingManager.SubscribeAsync(new CategoryNotificationSubscriptionRequest<AnatomicRegionsChangedNotification>(
                NotificationContext.Media, (sender, args) => all.Enqueue(args.Category + " " + args.NotificationDto.AnatomicRegions))).Result;
            receivingManager.SubscribeAsync(new CategoryNotificationSubscriptionRequest<object>(
                NotificationContext.Global, (sender, args) => seen.Add(args.Category))).Wait();

            Publish(sendingManager, new PublishCrudNotificationRequest(new FindingNotification(new FindingDto { Key = 1 }, patientGuid), CrudCategory.Create, patientGuid));
            Publish(sendingManager, new PublishCrudNotificationRequest(new FindingNotification(new FindingDto { Key = 2 }, null), CrudCategory.Delete, Guid.NewGuid()));
            Publish(sendingManager, new PublishUseCaseNotificationRequest(new AnatomicRegionsChangedNotification(Guid.NewGuid(), "11,12"), "Hide", patientGuid));
            Publish(sendingManager, new PublishCrudNotificationRequest(new FindingNotification(new FindingDto { Key = 3 }, patientGuid), CrudCategory.Delete, patientGuid));
            WaitUntilSeen(seen, 4);

            Assert.Equal(new[] { "Hide 11,12" }, all);
            Assert.Equal(new[] { "Delete 3" }, received);

            subscription.Dispose();
            Publish(sendingManager, new PublishUseCaseNotificationRequest(new AnatomicRegionsChangedNotification(Guid.NewGuid(), "21")));
            WaitUntilSeen(seen, 1);
            Assert.Equal(new[] { "Hide 11,12" }, all);
        }

        [Fact]
        public void NotificationScopeHoldsBackWhatItDoesNotSelect()
        {
            var sender = new RecordingSender();
            var sendingManager = new NotificationSendingManager(sender);
            var finding = new FindingNotification(new FindingDto(), null);
            var regions = new AnatomicRegionsChangedNotification(Guid.NewGuid(), "11");

            using (new NotificationScope(NotificationScopeSelection.Include, typeof(AnatomicRegionsChangedNotification)))
            {
                Publish(sendingManager, new PublishUseCaseNotificationRequest(finding));
                Publish(sendingManager, new PublishUseCaseNotificationRequest(regions));
                using (new NotificationScope(NotificationScopeSelection.Suppress))
                    Publish(sendingManager, new PublishUseCaseNotificationRequest(regions));
                Publish(sendingManager, new PublishUseCaseNotificationRequest(regions));
            }
            using (new NotificationScope(NotificationScopeSelection.RootOnly, typeof(FindingNotification)))
            {
                Publish(sendingManager, new PublishUseCaseNotificationRequest(finding));
                using (new NotificationScope(NotificationScopeSelection.RootOnly, typeof(FindingNotification)))
                    Publish(sendingManager, new PublishUseCaseNotificationRequest(finding));
            }
            Publish(sendingManager, new PublishUseCaseNotificationRequest(finding));

            Assert.Equal(new object[] { regions, regions, finding, finding }, sender.Sent.ToArray());
            Assert.Null(NotificationScope.Current);
        }

        /// <summary>
        /// The notification service's binder takes the program's notifications with their arrays of Guids, but a
        /// message whose type names another type of the framework is not read.
        /// </summary>
        [Fact]
        public void StandaloneReceiverReadsNotificationsButNoOtherFrameworkType()
        {
            var receiver = new StandaloneNotificationReceiver();
            var received = new BlockingCollection<object>();
            receiver.RegisterFor<object>(received.Add);
            var sender = new StandaloneNotificationSender(receiver);
            var mediaGuid = Guid.NewGuid();

            // As the media service facade sends it: the billing-relevant Guids as an array, whose type the message names.
            sender.Inform(new AcquisitionFinishedNotification(new[] { mediaGuid }, new[] { mediaGuid }, Guid.Empty, "Station", false));
            Assert.True(received.TryTake(out var notification, Wait));
            Assert.Equal(new[] { mediaGuid }, Assert.IsType<AcquisitionFinishedNotification>(notification).BillingRelevantMediaInfos);

            Assert.Throws<JsonSerializationException>(() => sender.Inform(new System.Text.StringBuilder("11")));
        }

        /// <summary>
        /// The old polling client's binder too: what the client pushes comes back from the notification service as
        /// pushed, and of a message that names another framework type it reads nothing, only the notification after it.
        /// </summary>
        [Fact]
        public void PollingClientReadsNotificationsButNoOtherFrameworkType()
        {
            var received = new BlockingCollection<object>();
#pragma warning disable CS0618 // the old client, that the in-process API V1/V2 still offers
            var client = new VelnoLin.Api.NotificationService.V1.Client.NotificationClient(new QueueingNotificationService());
#pragma warning restore CS0618
            client.RegisterFor<object>(received.Add);
            var mediaGuid = Guid.NewGuid();

            client.Inform(new System.Text.StringBuilder("11"));
            client.Inform(new AcquisitionFinishedNotification(new[] { mediaGuid }, new[] { mediaGuid }, Guid.Empty, "Station", false));

            Assert.True(received.TryTake(out var notification, Wait));
            Assert.Equal(new[] { mediaGuid }, Assert.IsType<AcquisitionFinishedNotification>(notification).BillingRelevantMediaInfos);
        }

        /// <summary>
        /// The server's sender goes through the SignalR hub to every connected client, as JSON
        /// that names the notification's type.
        /// </summary>
        [Fact]
        public void ServerSenderReachesTheHubsClientsWithTheTypedNotification()
        {
            var clients = GlobalHost.ConnectionManager.GetHubContext<NotificationServiceHub>().Clients;
            var received = new BlockingCollection<(string Method, string Json)>();
            var connection = clients.Connect((method, args) => received.Add((method, (string)args[0])));
            try
            {
                var mediaGuid = Guid.NewGuid();
                new NotificationServiceSender(LoggerService.GetInstance()).Inform(new AnatomicRegionsChangedNotification(mediaGuid, "11"));

                Assert.True(received.TryTake(out var call, Wait));
                Assert.Equal("NotifyClient", call.Method);
                var notification = JsonConvert.DeserializeObject(call.Json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                Assert.Equal(mediaGuid, Assert.IsType<AnatomicRegionsChangedNotification>(notification).MediaGuid);
            }
            finally
            {
                clients.Disconnect(connection);
            }
        }

        [Fact]
        public void LegacyManagerKeepsNotificationsForEachPollingClientUntilCollected()
        {
            var manager = new LegacyNotificationManager(LoggerService.GetInstance(), TimeSpan.FromMinutes(1));
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();

            manager.Inform("before");
            Assert.Empty(manager.CollectNotificationsForClient(first));
            manager.Inform("one");
            Assert.Empty(manager.CollectNotificationsForClient(second));
            manager.Inform("two");

            Assert.Equal(new[] { "one", "two" }, manager.CollectNotificationsForClient(first));
            Assert.Equal(new[] { "two" }, manager.CollectNotificationsForClient(second));
            Assert.Empty(manager.CollectNotificationsForClient(first));
        }

        private static void WaitUntilSeen(BlockingCollection<string> seen, int count)
        {
            for (var i = 0; i < count; i++)
                Assert.True(seen.TryTake(out _, Wait));
        }

        private static void Publish(INotificationSendingManager sendingManager, PublishNotificationRequest request) =>
            sendingManager.PublishNotificationAsync(request).Wait();

        /// <summary>
        /// The notification service as the old client sees it: each pushed notification comes back once, as pushed.
        /// </summary>
        private sealed class QueueingNotificationService : VelnoLin.Api.NotificationService.V1.INotificationService
        {
            private readonly ConcurrentQueue<VelnoLin.Api.NotificationService.V1.NotificationInfo> _pushed = new ConcurrentQueue<VelnoLin.Api.NotificationService.V1.NotificationInfo>();

            public VelnoLin.Api.NotificationService.V1.NotificationContainer GetNotifications(Guid clientId)
            {
                var notifications = new System.Collections.Generic.List<VelnoLin.Api.NotificationService.V1.NotificationInfo>();
                while (_pushed.TryDequeue(out var notification))
                    notifications.Add(notification);
                return new VelnoLin.Api.NotificationService.V1.NotificationContainer { Notifications = notifications.ToArray() };
            }

            public void PushNotifications(VelnoLin.Api.NotificationService.V1.NotificationInfo notificationInfo) => _pushed.Enqueue(notificationInfo);
        }

        private sealed class RecordingSender : VelnoLin.Services.NotificationService.Contracts.INotificationSender
        {
            public ConcurrentQueue<object> Sent { get; } = new ConcurrentQueue<object>();

            public Guid ClientGuid { get; } = Guid.NewGuid();

            public void Inform(object notification) => Sent.Enqueue(((NotificationMessage)notification).Notification);
        }
    }
}
