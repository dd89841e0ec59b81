/*
 * Contract for producing a fresh listener instance on each call.
 */
namespace VelnoLin.Tools.Extensions.NotifyPropertyCanged.Contracts
{
  public interface INotifyPropertyChangedListenerFactory
  {
    INotifyPropertyChangedListener Create();
  }
}
