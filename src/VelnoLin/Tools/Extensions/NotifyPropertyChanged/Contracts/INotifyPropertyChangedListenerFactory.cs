/*
 * Create returns the full listener, with Detach and DetachAll, not only the attach-only view.
 */
namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    public interface INotifyPropertyChangedListenerFactory
    {
        INotifyPropertyChangedListener Create();
    }
}
