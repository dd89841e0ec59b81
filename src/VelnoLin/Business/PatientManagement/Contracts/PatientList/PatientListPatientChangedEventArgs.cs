/*
 * Reports one patient in the list together with whether it was modified, added, removed or changed
 * for no stated reason.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public class PatientListPatientChangedEventArgs : EventArgs
    {
        public IPatientModel Patient { get; }

        public PatientListPatientChangedReason Reason { get; }

        public PatientListPatientChangedEventArgs(IPatientModel patient, PatientListPatientChangedReason reason)
        {
            Patient = patient;
            Reason = reason;
        }
    }
}
