using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// Carries the patient a list row has loaded; null when the row was reset or the load failed.
    /// </summary>
    public class PatientEventArgs : EventArgs
    {
        public PatientEventArgs(IPatientModel patient)
        {
            Patient = patient;
        }

        public IPatientModel Patient { get; }
    }
}
