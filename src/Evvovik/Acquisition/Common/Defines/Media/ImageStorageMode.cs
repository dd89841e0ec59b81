/*
 * Four storage modes; SINGLEFRAME is zero and so is the default for an unset value.
 */
namespace Evvovik.Acquisition.Common.Defines.Media
{
    public enum ImageStorageMode
    {
        SINGLEFRAME,
        MULTIFRAME,
        PACKAGE,
        DICOMDIR
    }
}
