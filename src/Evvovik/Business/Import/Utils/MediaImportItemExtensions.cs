using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.Business.Import.Utils
{
    public static class MediaImportItemExtensions
    {
        /// <summary>
        /// The patient the item will be imported to: the assigned patient, else the patient of its media info (null
        /// when it has none).
        /// </summary>
        public static PatientImportInfo? GetEffectivePatient(this IMediaImportItem item)
        {
            var patient = item.AssignedPatient;
            if (patient != null)
            {
                return patient.GetPatientImportInfo();
            }

            return item.MediaInfo.PatientInfo;
        }

        public static void AssignPatient(this IEnumerable<IMediaImportItem> items, IPatientModel patient)
        {
            foreach (var item in items)
            {
                item.AssignedPatient = patient;
            }
        }
    }
}
