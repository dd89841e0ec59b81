namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A coronal slice seen from the back. Derives from MFTypePlanarSliceCoronal, so a request for MFTypePlanarSliceCoronal also matches it.
    /// </summary>
    public class MFTypePlanarSliceCoronalFromBack : MFTypePlanarSliceCoronal
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceCoronalFromBack()
        { }
    }
}
