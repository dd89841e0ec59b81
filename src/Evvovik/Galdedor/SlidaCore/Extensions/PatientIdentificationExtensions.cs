/*
 * Builds a PatientInfo from a patient identification. The birth date text is parsed into a date on
 * the way.
 */
using VelnoLin.Tools.Extensions.Patient;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class PatientIdentificationExtensions
    {
        public static PatientInfo ToPatientInfo(this IPatientIdentification patientIdentification)
        {
            // The identification carries only an external card id, so the internal card id is left
            // null.
            return new PatientInfo(
                patientIdentification.FirstName,
                patientIdentification.LastName,
                BirthDateParser.Parse(patientIdentification.DateOfBirth),
                patientIdentification.ExternalCardId,
                null);
        }
    }
}
