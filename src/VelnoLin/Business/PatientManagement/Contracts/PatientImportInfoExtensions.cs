using System.Linq;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public static class PatientImportInfoExtensions
    {
        /// <summary>
        /// An imported patient can be found or created only with first name, last name and birth date.
        /// </summary>
        public static bool IsValidForImport(this PatientImportInfo patientInfo)
        {
            return !string.IsNullOrEmpty(patientInfo.FirstName)
                   && !string.IsNullOrEmpty(patientInfo.LastName)
                   && patientInfo.BirthDate.HasValue;
        }

        /// <summary>
        /// True when the imported patient data hold a name or a birth date at all.
        /// </summary>
        public static bool IsNotEmpty(this PatientImportInfo patientInfo)
        {
            return !string.IsNullOrEmpty(patientInfo.FirstName)
                   || !string.IsNullOrEmpty(patientInfo.LastName)
                   || patientInfo.BirthDate.HasValue;
        }

        /// <summary>
        /// The patient's data in the form that imported media carry.
        /// </summary>
        public static PatientImportInfo GetPatientImportInfo(this IPatientModel patient)
        {
            return new PatientImportInfo(patient.FirstName, patient.LastName, patient.BirthDate, patient.Sex);
        }

        /// <summary>
        /// The stored patient with the imported patient's data; null when none or several match (then
        /// <paramref name="isAmbiguous"/> is set).
        /// </summary>
        public static IPatientModel TryFindPatientForImport(this IPatientManager patientManager, PatientImportInfo patientInfo, out bool isAmbiguous)
        {
            var patients = patientManager.GetPatients(patientInfo).ToList();
            isAmbiguous = patients.Count > 1;
            return patients.Count == 1 ? patients[0] : null;
        }
    }
}
