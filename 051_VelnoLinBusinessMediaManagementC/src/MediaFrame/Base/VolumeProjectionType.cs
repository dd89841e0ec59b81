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
        Perspective3D,

        // The names that other parts use for the same projections.
        SliceSimple = Slice,
        SliceThick = ThickSlice,
        CurvedSlice = SliceCurved,
        CurvedModel = SliceCurved,
        VolumePanorama = Panorama,
        PanoramaCurve = Panorama,
        Volume3DSurface = Perspective3D,
        SpatialPlanning = Perspective3D,

        /// <summary>
        /// Other names of the members that callers use.
        /// </summary>
        SAG = Slice
    }
}
