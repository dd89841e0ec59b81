using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published when the patient selection of an import is cancelled.
    /// </summary>
    public class CancelPatientSelectionEvent : FenterixEvent<bool>
    {
    }
}
