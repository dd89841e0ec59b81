/*
 * Two-state switch, with Off stored as 0 and On as 1.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    public enum AecEnum
    {
        Off = 0,
        On = 1,
    }
}
