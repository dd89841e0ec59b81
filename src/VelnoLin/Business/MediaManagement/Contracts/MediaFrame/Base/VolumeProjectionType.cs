namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Types of projection into 3D volume data.
    /// </summary>
    public enum VolumeProjectionType
    {
        /// <summary>
        /// Single slice.
        /// </summary>
        Slice,

        /// <summary>
        /// AvgLP/MinIP/MaxIP different from single slice by slice thickness.
        /// </summary>
        ThickSlice,

        /// <summary>
        /// AvgLP/MinIP/MaxIP different from thick slice that slice area is restore.
        /// </summary>
        SliceCurved,

        /// <summary>
        /// Panorama.
        /// </summary>
        Panorama,

        /// <summary>
        /// Perspective 3D.
        /// </summary>
        Perspective3D
    }
}
