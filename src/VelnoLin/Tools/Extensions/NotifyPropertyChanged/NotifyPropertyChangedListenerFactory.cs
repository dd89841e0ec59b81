/*
 * Every Create call returns a new, independent NotifyPropertyChangedListener with its own empty
 * registry.
 */
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
  public class NotifyPropertyChangedListenerFactory : INotifyPropertyChangedListenerFactory
  {
    public INotifyPropertyChangedListener Create()
    {
      return new NotifyPropertyChangedListener();
    }
  }
}
