/*
 * Service command codes run from 0 to 4; CommandNone is zero and so is the default.
 */
namespace Evvovik.Acquisition.Common.Defines
{
    public enum SERVICE_COMMAND
    {
        CommandNone = 0,
        GetEODeviceDescription = 1,
        GetInfo = 2,
        GetFacilityInfoDX83 = 3,
        GetExtInfoDX11 = 4,
    }
}
