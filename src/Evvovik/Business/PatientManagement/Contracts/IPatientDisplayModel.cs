/*
 * Exposes the currently displayed patient to views through INotifyPropertyChanged property-change
 * notifications.
 */
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.PatientManagement.Contracts
{
    public interface IPatientDisplayModel : INotifyPropertyChanged
    {
        IPatientModel CurrentPatient { get; }
    }
}
