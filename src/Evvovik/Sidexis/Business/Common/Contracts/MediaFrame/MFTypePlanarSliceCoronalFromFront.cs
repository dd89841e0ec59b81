namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A coronal slice seen from the front. Derives from MFTypePlanarSliceCoronal, so a request for MFTypePlanarSliceCoronal also matches it.
    /// </summary>
    public class MFTypePlanarSliceCoronalFromFront : MFTypePlanarSliceCoronal
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSliceCoronalFromFront()
        { }
    }
}
