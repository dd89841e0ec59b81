/*
 * Three temple widths stored as 0 to 2, read as the nullable IGeneralAcquisitionInfo.TempleWidth.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    public enum TempleWidthEnum
    {
        Small = 0,
        Medium = 1,
        Large = 2,
    }
}
