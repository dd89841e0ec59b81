namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A coronal slice. Derives from MFTypePlanarSlice, so a request for MFTypePlanarSlice also matches it.
    /// </summary>
    public class MFTypePlanarSliceCoronal : MFTypePlanarSlice
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceCoronal()
        { }
    }
}
