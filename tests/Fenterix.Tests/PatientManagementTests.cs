using System;
using System.Linq;
using Evvovik.Business.PatientManagement.Contracts;
using VelnoLin;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// Closing a patient while work protects it, and the patient list's data service over the NHibernate query provider on the SQLite database of
    /// <see cref="DataLayerSqliteTests"/>: patients stored in the Patient table, read back as PatientCompactDto.
    /// </summary>
    [Collection("SQLite data layer")]
    public class PatientManagementTests
    {
        [Fact]
        public async System.Threading.Tasks.Task ThePatientListPagesCountsAndFindsTheIndexOfPatientsOfAQueryInItsOrder()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var lastName = "Lorenz-" + Guid.NewGuid().ToString("N");
            var patients = new[] { "Clara", "Anna", "Bert" }.Select(firstName => new PatientDto
            {
                Guid = Guid.NewGuid(), FirstName = firstName, LastName = lastName, Sex = Sex.Female,
                BirthDate = new DateTime(1975, 3, 4), EntryDate = new DateTime(2024, 1, 2), CardId = "K-" + firstName
            }).ToList();
            using (var session = sessionFactory.GetNewSession())
            {
                patients.ForEach(p => session.Save(p));
                session.Flush();
            }
            var service = new PatientCompactDataService(new NHibernateDbQueryProvider(sessionFactory));
            var query = new QueryList();
            query.AddQueryEntry(nameof(PatientCompactDto.LastName), lastName, QueryOperator.Eq);
            query.AddOrderByEntry(nameof(PatientCompactDto.FirstName), QueryOrderType.Ascending);

            var page = (await service.GetPatientsAsync(1, 2, query)).ToList();

            Assert.Equal(new[] { "Bert", "Clara" }, page.Select(p => p.FirstName));
            Assert.Equal(("K-Bert", Sex.Female), (page[0].CardId, page[0].Gender));
            Assert.Equal(3, await service.GetPatientCountAsync(query));
            Assert.Equal(0, await service.GetIndexOfPatientAsync(patients[1].Guid, query));
            Assert.Equal(-1, await service.GetIndexOfPatientAsync(Guid.NewGuid(), query));
        }

        [Fact]
        public void APatientCloseProtectionVetoesClosingThePatientUntilItIsDisposed()
        {
            var patientClosable = new StandardPatientClosable();

            var protection = patientClosable.EnterPatientCloseProtection("Export running");

            Assert.False(patientClosable.IsPatientClosable());
            protection.Dispose();
            Assert.True(patientClosable.IsPatientClosable());
        }

        [Fact]
        public void TheDefaultLastMediaThresholdsCoverAHalfYearOldRecordingOnlyByTheYearLongPeriod()
        {
            var now = new DateTime(2024, 6, 15);
            var thresholds = new LastMediaConfiguration().ThresholdList;

            Assert.Equal(new[] { false, false, true }, thresholds.Select(t => t.TimePeriod.IsBetween(now.AddMonths(-6), now)));
            Assert.Equal(new[] { false, true, true }, thresholds.Select(t => t.TimePeriod.IsBetween(now.AddMonths(-3), now)));
            Assert.Equal(new[] { false, false, false }, thresholds.Select(t => t.TimePeriod.IsBetween(now.AddYears(-2), now)));
        }
    }
}
