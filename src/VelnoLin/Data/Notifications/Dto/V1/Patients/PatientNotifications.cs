using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Notifications.Dto.V1.Patients
{
    /// <summary>
    /// A patient before (OldPatient, null when created) and after (NewPatient) a change.
    /// </summary>
    public class PatientNotification
    {
        public PatientNotification(PatientCompactDto oldPatient, PatientCompactDto newPatient)
        {
            OldPatient = oldPatient;
            NewPatient = newPatient;
        }

        public PatientCompactDto OldPatient { get; }

        public PatientCompactDto NewPatient { get; }
    }

    public class PatientBulkChangeNotification
    {
        public PatientBulkChangeNotification(IEnumerable<PatientNotification> patientChanges)
        {
            PatientChanges = patientChanges.ToList();
        }

        public IList<PatientNotification> PatientChanges { get; }
    }
}
