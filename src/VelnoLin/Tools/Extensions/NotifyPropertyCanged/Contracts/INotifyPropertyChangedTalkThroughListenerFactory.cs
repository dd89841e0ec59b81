/*
 * Contract for producing talk-through listener instances, one per Create call.
 */
namespace VelnoLin.Tools.Extensions.NotifyPropertyCanged.Contracts
{
  public interface INotifyPropertyChangedTalkThroughListenerFactory
  {
    INotifyPropertyChangedTalkThroughListener Create();
  }
}
