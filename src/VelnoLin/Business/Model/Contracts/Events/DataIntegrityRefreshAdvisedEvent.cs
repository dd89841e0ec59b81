using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Is fired when a refresh of the imaging-patient data integrity is advised.
    /// </summary>
    public class DataIntegrityRefreshAdvisedEvent : FenterixEvent<RefreshAdvisedEventArgs>
    {
    }
}
