namespace VelnoLin.Api.DeviceService.V3.Types
{
    /// <summary>
    /// The device service of API version 3, registered beside version 2's internal service; it serves the
    /// devices, hardware sets, components and quality checks that version 2 names.
    /// </summary>
    public interface IDeviceService : global::VelnoLin.Api.DeviceService.V2.Types.IDeviceService
    {
    }
}
