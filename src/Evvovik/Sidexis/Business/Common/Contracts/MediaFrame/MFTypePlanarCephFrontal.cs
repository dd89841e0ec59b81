namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A frontal cephalometric projection. Derives from MFTypePlanarCeph, so a request for MFTypePlanarCeph also matches it.
    /// </summary>
    public class MFTypePlanarCephFrontal : MFTypePlanarCeph
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarCephFrontal()
        { }
    }
}
