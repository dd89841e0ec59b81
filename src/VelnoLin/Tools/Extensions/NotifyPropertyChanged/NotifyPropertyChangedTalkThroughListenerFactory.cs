/*
 * Hands out a new talk-through listener on every Create call, so callers never share an instance.
 */
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
    public class NotifyPropertyChangedTalkThroughListenerFactory : INotifyPropertyChangedTalkThroughListenerFactory
    {
        public INotifyPropertyChangedTalkThroughListener Create()
        {
            return new NotifyPropertyChangedTalkThroughListener();
        }
    }
}
