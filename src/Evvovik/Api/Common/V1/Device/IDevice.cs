/*
 * Handle returned by IDeviceRegistrar, offering only an Unregister call.
 */
namespace Evvovik.Api.Common.V1.Device
{
  public interface IDevice
  {
    void Unregister();
  }
}
