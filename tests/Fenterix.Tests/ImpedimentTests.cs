using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class ImpedimentTests
    {
        [Fact]
        public void AnEmptyPatientIsRefusedWithEveryReasonAtOnce()
        {
            var impediments = new ImpedimentSet(PatientCompactValidator.Validate(new PatientCompactDto()));

            Assert.Equal(new[]
            {
                BasicPatientManagementImpediments.FirstNameMissing,
                BasicPatientManagementImpediments.LastNameMissing,
                BasicPatientManagementImpediments.CardIdOrBirthDateRequired,
                BasicPatientManagementImpediments.InvalidEntryDate
            }, impediments);

            var exception = new ImpedimentException("Cannot save patient.", impediments);
            Assert.Same(impediments, exception.Impediments);
            Assert.Contains("BasicPatientManagementImpediments.LastNameMissing", exception.Message);
        }

        [Fact]
        public void TheKeysThatStorageReportsComeBackAsTheSameImpediments()
        {
            var refused = new[] { BasicPatientManagementImpediments.PatientIsLocked, BasicPatientManagementImpediments.NoPatient };
            var result = new PatientCompactOperationResultDto(null, refused.Select(impediment => impediment.Identifier).ToArray());

            // As the patient manager turns a storage result into the set it throws.
            var impediments = new ImpedimentSet(result.Impediments.Select(i => (Impediment)i).ToArray());

            Assert.Equal(refused, impediments);
        }

        [Fact]
        public void ASetHoldsEachReasonOnceAndIsEmptyWithoutOne()
        {
            var impediments = new ImpedimentSet();
            Assert.True(impediments.IsEmpty());

            impediments.Add(BasicPatientManagementImpediments.PatientIsDeleted);
            impediments.Add(new Impediment("BasicPatientManagementImpediments.PatientIsDeleted"));
            impediments.Add(null);

            Assert.False(impediments.IsEmpty());
            Assert.Single(impediments);
        }
    }
}
