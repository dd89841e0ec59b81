/*
 * Two scan modes; Standard is 0, so an unset value reads as Standard.
 */
namespace Evvovik.Api.AppServices.V5.Types.Device
{
    public enum ScanMode
    {
        Standard,
        Oem
    }
}
