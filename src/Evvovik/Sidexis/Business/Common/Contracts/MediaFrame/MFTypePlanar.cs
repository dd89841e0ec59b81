namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A planar view of a volume: a slice or a cephalometric projection. Derives from MFType, so a request for MFType also matches it.
    /// </summary>
    public class MFTypePlanar : MFType
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanar()
        { }
    }
}
