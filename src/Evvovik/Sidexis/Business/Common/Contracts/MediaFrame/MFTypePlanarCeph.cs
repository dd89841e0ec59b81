namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A cephalometric thick-slice projection of a volume. Derives from MFTypePlanar, so a request for MFTypePlanar also matches it.
    /// </summary>
    public class MFTypePlanarCeph : MFTypePlanar
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarCeph()
        { }
    }
}
