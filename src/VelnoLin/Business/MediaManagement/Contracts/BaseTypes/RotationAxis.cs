namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// Represents the three freedoms of a two-dimensional surface.
    /// </summary>
    /// <remarks>
    /// U,V parallel to base plane. N, normal to base plane
    /// </remarks>
    public enum RotationAxis
    {
        /// <summary>
        /// U and V lie in the base plane; N is the normal.
        /// </summary>
        UAxis,
        VAxis,
        NAxis
    }
}
