/*
 * Mutable pair of a device model name and a classic take type.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.LatestDevices
{
    public class XRayDeviceItem
    {
        public string DeviceModelName { get; set; }
        public string ClassicTakeType { get; set; }
    }
}
