/*
 * Scan speed choice, with Regular stored as 0 and FastSpeed as 1.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    public enum ScanSpeedEnum
    {
        Regular = 0,
        FastSpeed = 1,
    }
}
