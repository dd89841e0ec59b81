using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Is sent when a confirm message should be displayed.
    /// </summary>
    public class ConfirmMessageEvent : FenterixEvent<ConfirmMessage>
    {
    }
}
