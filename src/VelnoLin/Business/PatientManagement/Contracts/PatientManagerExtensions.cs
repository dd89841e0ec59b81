using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public static class PatientManagerExtensions
    {
        /// <summary>
        /// All patients stored in the database, active and deleted. Deferred: the patient query runs
        /// each time the result is enumerated.
        /// </summary>
        public static IEnumerable<IPatientModel> GetAllPersistentPatientModels(this IPatientManager patientManager)
        {
            foreach (var patient in patientManager.GetAllPatients(null))
                yield return patient;
        }

        /// <summary>
        /// One page of the stored patients: page is the zero-based page index and pageSize the
        /// number of patients a page holds; a page past the end is empty.
        /// </summary>
        public static IEnumerable<IPatientModel> GetAllPersistentPatientModels(this IPatientManager patientManager, int page, int pageSize)
        {
            return patientManager.GetAllPatients(null).Skip(page * pageSize).Take(pageSize).ToList();
        }
    }
}
