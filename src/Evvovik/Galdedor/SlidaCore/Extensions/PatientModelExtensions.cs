/*
 * Maps a patient model to the PatientInfo record and to the string forms used in slida tokens.
 * Birth date, gender and card id are each delegated to their own slida converter.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Patient;
using Evvovik.Galdedor.SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class PatientModelExtensions
    {
        public static PatientInfo ToPatientInfo(this IPatientModel patientModel)
        {
            return new PatientInfo(patientModel.FirstName, patientModel.LastName, patientModel.BirthDate, patientModel.ExternalPatientId, patientModel.InternalCardId);
        }

        /// <summary>
        /// A null patient gives an empty string. The isXRayControlBook flag is passed to the
        /// converter unchanged and selects its output format.
        /// </summary>
        public static string GetSlidaCompliantBirthDate(this IPatientModel patientModel, bool isXRayControlBook = false)
        {
            if (null == patientModel)
            {
                return string.Empty;
            }

            return SlidaBirthdateConverter.ConvertToString(patientModel.BirthDate, isXRayControlBook);
        }

        /// <summary>
        /// Has no null check, unlike its siblings. Any Sex value other than Male or Female is
        /// written as Unknown.
        /// </summary>
        public static string GetSlidaCompliantGender(this IPatientModel patient)
        {
            switch (patient.Sex)
            {
                case Sex.Male:
                    return SlidaGenderConverter.ConvertToString(SlidaGender.Male);
                case Sex.Female:
                    return SlidaGenderConverter.ConvertToString(SlidaGender.Female);
                default:
                    return SlidaGenderConverter.ConvertToString(SlidaGender.Unknown);
            }
        }

        /// <summary>
        /// A null patient gives an empty string. Otherwise SlidaCard decides between the external
        /// and internal id, with the flag allowing the internal id as a fallback.
        /// </summary>
        public static string GetSlidaCompliantCardId(this IPatientModel patient, bool reportInternalIdIfExternalIsMissing)
        {
            if (null == patient)
            {
                return string.Empty;
            }

            return SlidaCard.GetSlidaCompliantCardId(patient.ExternalPatientId, patient.InternalCardId, reportInternalIdIfExternalIsMissing);
        }
    }
}
