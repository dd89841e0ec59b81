/*
 * Request payload carrying a hardware component's new name and serial number.
 */
namespace VelnoLin.Api.DeviceService.V2.Types;

public class UpdateHardwareComponentInfo
{
    public string Name { get; set; }

    public string SerialNumber { get; set; }
}
