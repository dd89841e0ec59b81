using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// View model of the registered patient: follows the display model's current patient.
    /// </summary>
    public interface IPatientDisplayViewModel : IViewModel<IPatientDisplayModel>
    {
        IPatientModel CurrentPatient { get; }
    }
}
