namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A slice through a volume. Derives from MFTypePlanar, so a request for MFTypePlanar also matches it.
    /// </summary>
    public class MFTypePlanarSlice : MFTypePlanar
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarSlice()
        { }
    }
}
