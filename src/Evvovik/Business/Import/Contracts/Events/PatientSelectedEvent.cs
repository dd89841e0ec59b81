using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published with the patient chosen on the patient selection of an import.
    /// </summary>
    public class PatientSelectedEvent : FenterixEvent<IPatientModel>
    {
    }
}
