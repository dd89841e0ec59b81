using System;
using System.ComponentModel;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    /// <summary>
    /// View model of the patient list view.
    /// </summary>
    public interface IPatientListViewModel : INotifyPropertyChanged, IDisposable
    {
    }
}
