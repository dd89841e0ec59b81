/*
 * Factory for the talk-through listener type, the counterpart of
 * INotifyPropertyChangedListenerFactory.
 */
namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    public interface INotifyPropertyChangedTalkThroughListenerFactory
    {
        INotifyPropertyChangedTalkThroughListener Create();
    }
}
