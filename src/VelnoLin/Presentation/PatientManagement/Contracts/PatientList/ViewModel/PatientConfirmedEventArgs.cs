using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    /// <summary>
    /// The patient the user confirmed in the list.
    /// </summary>
    public class PatientConfirmedEventArgs : EventArgs
    {
        public PatientConfirmedEventArgs(IPatientModel patient)
        {
            Patient = patient;
        }

        public IPatientModel Patient { get; }
    }
}
