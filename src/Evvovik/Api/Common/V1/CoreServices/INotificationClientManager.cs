/*
 * Single factory method that produces INotificationClient instances.
 */
namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface INotificationClientManager
  {
    INotificationClient CreateClient();
  }
}
