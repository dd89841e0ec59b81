namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A curved slice along the transversal section axis. Derives from MFTypePlanarSlice, so a request for MFTypePlanarSlice also matches it.
    /// </summary>
    public class MFTypePlanarSliceTsa : MFTypePlanarSlice
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceTsa()
        { }
    }
}
