using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Diagnosis.Contracts
{
    /// <summary>
    /// Contract of the view DiagnosisView, as the modules and views use it.
    /// </summary>
    public interface IDiagnosisView : IView<IDiagnosisViewModel>
    {
    }
}
