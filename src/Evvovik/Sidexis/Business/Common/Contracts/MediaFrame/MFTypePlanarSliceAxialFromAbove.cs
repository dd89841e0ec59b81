namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// An axial slice seen from above. Derives from MFTypePlanarSliceAxial, so a request for MFTypePlanarSliceAxial also matches it.
    /// </summary>
    public class MFTypePlanarSliceAxialFromAbove : MFTypePlanarSliceAxial
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceAxialFromAbove()
        { }
    }
}
