/*
 * Two enums with explicit numeric values: export content choices and 3D file format choices.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    public enum SlidaExportOption
    {
        PartnerCanReceiveVolume = 0,
        Sidexis = 1,
        Thumbnail2D = 2
    }

    public enum Slida3DExportFileFormatOption
    {
        Dcm = 0,
        Dicomdir = 1
    }
}
