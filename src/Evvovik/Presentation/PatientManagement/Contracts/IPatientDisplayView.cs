using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// View of the registered patient that the patient management places in the layout.
    /// </summary>
    public interface IPatientDisplayView : IView<IPatientDisplayViewModel>
    {
    }
}
