/*
 * Compares two PatientInfo values by identity fields instead of by reference.
 */
using VelnoLin.Tools.Extensions.Patient;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class PatientInfoExtensions
    {
        public static bool IdentityEquals(this PatientInfo patientInfo, PatientInfo otherPatientInfo)
        {
            // Names match ignoring case under the invariant culture. Birth dates go through
            // object.Equals, so two nulls count as equal. Both card ids must match exactly and
            // case-sensitively.
            return string.Equals(patientInfo.FirstName, otherPatientInfo.FirstName, System.StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(patientInfo.LastName, otherPatientInfo.LastName, System.StringComparison.InvariantCultureIgnoreCase) &&
                   object.Equals(patientInfo.BirthDate, otherPatientInfo.BirthDate) &&
                   string.Equals(patientInfo.ExternalCardId, otherPatientInfo.ExternalCardId) &&
                   string.Equals(patientInfo.InternalCardId, otherPatientInfo.InternalCardId);
        }
    }
}
