using System;
using System.Collections.Concurrent;
using System.Reflection;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Services.Notifications.EventBridge;
using PatientNotification = VelnoLin.Data.Notifications.Dto.V1.Patients.PatientNotification;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Events;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The patient data service as the standalone server configuration registers it for IPatientDataService (the
    /// app services' patient API), on the SQLite database of <see cref="DataLayerSqliteTests"/>.
    /// </summary>
    [Collection("SQLite data layer")]
    public class PatientDataLayerTests
    {
        [Fact]
        public void SaveWithoutNotificationStoresThePatientAndTellsNoOneWhileSaveTells()
        {
            var (torreTix, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var receiver = new StandaloneNotificationReceiver();
            var sendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
            var receivingManager = new NotificationReceivingManager(receiver);
            var created = new BlockingCollection<string>();
            receivingManager.SubscribeAsync(new CrudNotificationSubscriptionRequest<PatientNotification>(
                (sender, args) => created.Add(args.NotificationDto.NewPatient.LastName), new[] { CrudCategory.Create })).Wait();
            IPatientDataService service = new LegacyPatientDataService(new NHibernateDataRepository(torreTix, LoggerService.GetInstance()),
                new NotificationManager(new NotificationRegistry(), receiver), sendingManager, LoggerService.GetInstance(), new FenterixEventAggregator());

            try
            {
                var quiet = service.SaveWithoutNotification(NewPatient("Quiet"));
                service.Save(NewPatient("Told"));

                Assert.Equal(quiet.LastName, service.GetByGuid(quiet.Guid).LastName);
                Assert.True(created.TryTake(out var first, TimeSpan.FromSeconds(60)));
                Assert.StartsWith("Told", first);
            }
            finally
            {
                StopSavingLastMediaDates((LegacyPatientDataService)service);
            }
        }

        /// <summary>
        /// The program's event aggregator is process-wide: subscribed, a patient data service would go on saving the last
        /// media dates of the other tests' patients.
        /// </summary>
        internal static void StopSavingLastMediaDates(LegacyPatientDataService service) =>
            new FenterixEventAggregator().GetEvent<UpdateLastMediaEvent>().Unsubscribe((IFenterixSubscriptionToken)typeof(LegacyPatientDataService)
                .GetField("_eventSubscriptionToken", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service));

        private static PatientDto NewPatient(string lastName) => new PatientDto
        {
            Guid = Guid.NewGuid(),
            FirstName = "Ada",
            LastName = lastName + Guid.NewGuid().ToString("N").Substring(0, 8),
            BirthDate = new DateTime(1980, 5, 17),
            EntryDate = DateTime.Now
        };
    }
}
