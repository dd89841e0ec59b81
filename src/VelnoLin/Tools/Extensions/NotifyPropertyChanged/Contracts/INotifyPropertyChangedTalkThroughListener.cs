namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    /// <summary>
    /// A listener that both runs actions on property changes (and detaches them again) and re-raises a
    /// property change of one element as a change on another.
    /// </summary>
    public interface INotifyPropertyChangedTalkThroughListener : INotifyPropertyChangedListener, INotifyPropertyChangedTalkThroughListenerAttachOnly
    {
    }
}
