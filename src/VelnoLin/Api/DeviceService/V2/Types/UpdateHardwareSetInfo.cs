/*
 * Request payload carrying a hardware set's new name.
 */
namespace VelnoLin.Api.DeviceService.V2.Types;
public class UpdateHardwareSetInfo
{
    public string Name { get; set; }
}
