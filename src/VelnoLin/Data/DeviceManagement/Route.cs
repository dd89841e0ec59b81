/*
 * Defines five internal route values; Entry, listed first, is the default zero.
 */
namespace VelnoLin.Data.DeviceManagement
{
    internal enum Route
    {
        Entry,
        Device,
        HwSet,
        HwComp,
        QualityInfo
    }
}
