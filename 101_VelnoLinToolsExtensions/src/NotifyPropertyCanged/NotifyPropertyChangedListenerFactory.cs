using VelnoLin.Tools.Extensions.NotifyPropertyCanged.Contracts;

namespace VelnoLin.Tools.Extensions.NotifyPropertyCanged
{
  public class NotifyPropertyChangedListenerFactory : INotifyPropertyChangedListenerFactory
  {
    /// <summary>
    /// Each call returns a new, independent listener with its own subscriptions.
    /// </summary>
    public INotifyPropertyChangedListener Create()
    {
      return new NotifyPropertyChangedListener();
    }
  }
}
