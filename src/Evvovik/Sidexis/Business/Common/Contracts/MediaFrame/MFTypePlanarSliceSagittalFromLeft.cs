namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A sagittal slice seen from the left. Derives from MFTypePlanarSliceSagittal, so a request for MFTypePlanarSliceSagittal also matches it.
    /// </summary>
    public class MFTypePlanarSliceSagittalFromLeft : MFTypePlanarSliceSagittal
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceSagittalFromLeft()
        { }
    }
}
