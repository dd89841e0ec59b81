using System;
using System.Collections.Concurrent;
using System.Linq;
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
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var receiver = new StandaloneNotificationReceiver();
            var sendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
            var receivingManager = new NotificationReceivingManager(receiver);
            var created = new BlockingCollection<string>();
            receivingManager.SubscribeAsync(new CrudNotificationSubscriptionRequest<PatientNotification>(
                (sender, args) => created.Add(args.NotificationDto.NewPatient.LastName), new[] { CrudCategory.Create })).Wait();
            IPatientDataService service = new LegacyPatientDataService(new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance()),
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
        /// A batch that changes more than five stored patients is saved whole: each of them is found by its guid.
        /// </summary>
        [Fact]
        public void ABatchChangingSixStoredPatientsIsSavedWhole()
        {
            var (repository, service) = PatientDataService();
            var patients = Enumerable.Range(0, 6).Select(_ => NewPatient("Batch")).ToArray();
            repository.SaveAll(patients);
            foreach (var patient in patients)
            {
                patient.FirstName = "Bea";
            }

            var results = service.SaveAll(patients);

            Assert.Empty(results.UnsavedPatients);
            Assert.Equal(6, results.SavedPatients.Count());
        }

        /// <summary>
        /// The program's event aggregator is process-wide: subscribed, a patient data service would go on saving the last
        /// media dates of the other tests' patients.
        /// </summary>
        internal static void StopSavingLastMediaDates(LegacyPatientDataService service) =>
            new FenterixEventAggregator().GetEvent<UpdateLastMediaEvent>().Unsubscribe((IFenterixSubscriptionToken)typeof(LegacyPatientDataService)
                .GetField("_eventSubscriptionToken", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service));

        /// <summary>
        /// The patient list's index, as its slider asks the patient data service for it: the patients counted by the first
        /// letter of their last name (deleted ones only when asked for) and by their year of birth, in the order asked for.
        /// </summary>
        [Fact]
        public void ThePatientListsIndexCountsThePatientsByInitialAndYearOfBirth()
        {
            var (repository, service) = PatientDataService();
            int Count(System.Collections.Generic.Dictionary<string, int> counts, string key) => counts.TryGetValue(key, out var count) ? count : 0;
            var (shown, all) = (Count(service.GetInitialLetterCount(false), "Q"), Count(service.GetInitialLetterCount(false, true), "Q"));

            var deleted = NewPatient("Qwirl");
            deleted.IsDeleted = true;
            repository.SaveAll(new[] { NewPatient("Quist"), deleted });

            Assert.Equal((shown + 1, all + 2), (service.GetInitialLetterCount(false)["Q"], service.GetInitialLetterCount(true, true)["Q"]));
            var years = service.GetYearOfBirthCount(true).Keys.ToList();
            Assert.Contains("1980", years);
            Assert.Equal(years.OrderByDescending(year => year), years);
        }

        /// <summary>
        /// Patients got by their keys, as the patient API asks for them: a deleted one only when deleted ones are asked for.
        /// </summary>
        [Fact]
        public void PatientsGotByTheirKeysLeaveOutTheDeletedOnesUnlessAskedFor()
        {
            var (repository, service) = PatientDataService();
            var deleted = NewPatient("Keyed");
            deleted.IsDeleted = true;
            var patients = new[] { NewPatient("Keyed"), deleted };
            repository.SaveAll(patients);
            var keys = patients.Select(patient => patient.Key).ToList();

            Assert.Equal(new[] { patients[0].Guid }, service.GetAllByKey(keys).Select(patient => patient.Guid));
            Assert.Equal(2, service.GetAllByKey(keys, true).Count);
        }

        /// <summary>
        /// The row of a patient in the patient list, as its provider asks the patient data service for it to scroll to a
        /// patient outside the loaded pages: counted in the list that the search text gives, in the order sorted by.
        /// </summary>
        [Fact]
        public void ThePatientListsRowOfAPatientFollowsTheSortAndTheSearchText()
        {
            var (repository, service) = PatientDataService();
            var search = "Rowid" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var patients = new[] { ("A", "Cleo"), ("B", "Abel"), ("C", "Bert") }.Select(name => new PatientDto
            {
                Guid = Guid.NewGuid(), FirstName = name.Item2, LastName = search + name.Item1, BirthDate = new DateTime(1980, 5, 17), EntryDate = DateTime.Now
            }).ToArray();
            repository.SaveAll(patients);
            var patient = patients[1].Guid;

            // The parameters that PatientListDataProvider.GetIndexOfPatientWithPaging gives for a search text.
            string RowOf(string orderColumn, bool descending) => service.GetPatientRowId(descending, new System.Collections.Generic.Dictionary<string, object>
            {
                { "PatientGuid", patient }, { "OrderColumn", orderColumn }, { "SortDirection", descending ? "DESC" : "ASC" },
                { "TextSearch", search + "%" }, { "DateSearchStart", new DateTime(1753, 1, 1) }, { "DateSearchEnd", DateTime.MaxValue }, { "DoctorId", 0 }
            }, false)[patient.ToString()];

            Assert.Equal(("1", "2"), (RowOf("LastName", false), RowOf("FirstName", true)));
        }

        /// <summary>
        /// The patient data service over the test run's SQLite database, with its notifications in-process, as the list's
        /// index and row queries reach it.
        /// </summary>
        private static (NHibernateDataRepository, LegacyPatientDataService) PatientDataService()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var repository = new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance());
            var receiver = new StandaloneNotificationReceiver();
            var service = new LegacyPatientDataService(repository, new NotificationManager(new NotificationRegistry(), receiver),
                new NotificationSendingManager(new StandaloneNotificationSender(receiver)), LoggerService.GetInstance(), new FenterixEventAggregator());
            StopSavingLastMediaDates(service);
            return (repository, service);
        }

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
