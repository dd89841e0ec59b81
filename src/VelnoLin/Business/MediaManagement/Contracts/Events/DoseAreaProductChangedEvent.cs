using VelnoLin.Business.MediaManagement.Contracts.Events.DoseAreaProductEvents;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    /// <summary>
    /// Occurs when [dose area product changed].
    /// </summary>
    public class DoseAreaProductChangedEvent : FenterixEvent<DoseAreaProductChangedEventArgs>
    {
    }
}
