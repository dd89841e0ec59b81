namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Specifies the available panorama types.
    /// </summary>
    public enum PanoramaType
    {
        /// <summary>
        /// Panorama partition type 1.
        /// </summary>
        P1,
        /// <summary>
        /// Panorama partition type 2.
        /// </summary>
        P2,
        /// <summary>
        /// Panorama partition type 10.
        /// </summary>
        P10
    }
}
