namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// An axial slice. Derives from MFTypePlanarSlice, so a request for MFTypePlanarSlice also matches it.
    /// </summary>
    public class MFTypePlanarSliceAxial : MFTypePlanarSlice
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceAxial()
        { }
    }
}
