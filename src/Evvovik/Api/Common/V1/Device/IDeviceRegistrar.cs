/*
 * Registers a typed device description and returns an IDevice handle for it.
 */
namespace Evvovik.Api.Common.V1.Device
{
  public interface IDeviceRegistrar
  {
    IDevice RegisterDeviceModel<TContext>(DeviceRegistration<TContext> deviceRegistration)
      where TContext : IAcquisitionContext;
  }
}
