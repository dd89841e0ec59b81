namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A sagittal slice seen from the right. Derives from MFTypePlanarSliceSagittal, so a request for MFTypePlanarSliceSagittal also matches it.
    /// </summary>
    public class MFTypePlanarSliceSagittalFromRight : MFTypePlanarSliceSagittal
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceSagittalFromRight()
        { }
    }
}
