namespace Evvovik.Acquisition.Common.Defines.Media
{
    /// <summary>
    /// Four orientations valued 0 to 3; Axial is the default.
    /// </summary>
    public enum VolumeSliceOrientation
    {
        Axial,
        Coronal,
        Sagittal,
        Custom
    }
}
