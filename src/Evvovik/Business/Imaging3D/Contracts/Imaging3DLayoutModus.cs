namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// The layouts of the examination 3D workspace.
    /// </summary>
    public enum Imaging3DLayoutModus
    {
        /// <summary>
        /// 3D view, axial slice, coronal and sagittal slice, two by two.
        /// </summary>
        Mpr,

        /// <summary>
        /// 3D view, axial slice, panorama, TSA and LSA slices.
        /// </summary>
        Galaxis,

        /// <summary>
        /// 3D view, axial slice, frontal ceph projection and sagittal slice.
        /// </summary>
        CephApPa,

        /// <summary>
        /// 3D view, axial slice, lateral ceph projection and coronal slice.
        /// </summary>
        CephLateral
    }
}
