using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    /// <summary>
    /// The patient selected before and the one selected now.
    /// </summary>
    public class SelectedPatientChangedEventArgs : EventArgs
    {
        public SelectedPatientChangedEventArgs(IPatientModel previous, IPatientModel current)
        {
            Previous = previous;
            Current = current;
        }

        public IPatientModel Previous { get; }

        public IPatientModel Current { get; }
    }
}
