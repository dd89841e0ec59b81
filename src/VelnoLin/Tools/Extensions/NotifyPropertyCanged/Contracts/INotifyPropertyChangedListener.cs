using System.ComponentModel;

namespace VelnoLin.Tools.Extensions.NotifyPropertyCanged.Contracts
{
  /// <summary>
  /// Listener that detaches <see cref="INotifyPropertyChanged"/> by reference to make memory leaks more unlikely.
  /// </summary>
  public interface INotifyPropertyChangedListener : INotifyPropertyChangedListenerAttachOnly
  {
    /// <summary>
    /// Stops listening for changes of the provided <see cref="INotifyPropertyChanged"/> element.
    /// </summary>
    /// <param name="element">The element to stop listening for changes.</param>
    void Detach(INotifyPropertyChanged element);

    /// <summary>
    /// Detaches all <see cref="INotifyPropertyChanged"/> elements.
    /// </summary>
    void DetachAll();
  }
}
