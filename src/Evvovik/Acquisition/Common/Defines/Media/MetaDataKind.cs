/*
 * Six members valued 0 to 5; GeneralImageMetaData is the default.
 */
namespace Evvovik.Acquisition.Common.Defines.Media
{
    public enum MetaDataKind
    {
        GeneralImageMetaData,
        FFPImageMetaData,
        ScanData,
        FFPSnapshotData,
        VolumeSliceMetaData,
        VolumeScanData
    }
}
