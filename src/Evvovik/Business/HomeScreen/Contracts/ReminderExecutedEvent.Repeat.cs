namespace Evvovik.Business.HomeScreen.Contracts
{
    /// <summary>
    ///     Sent when the exec button in a <see cref="Contracts.IReminder"/> is pressed.
    /// </summary>
    public class ReminderExecutedEvent : VelnoLin.Tools.Extensions.Events.FenterixEvent<Contracts.IReminderModel>
    {
    }
}
