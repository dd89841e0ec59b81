namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A sagittal slice. Derives from MFTypePlanarSlice, so a request for MFTypePlanarSlice also matches it.
    /// </summary>
    public class MFTypePlanarSliceSagittal : MFTypePlanarSlice
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceSagittal()
        { }
    }
}
