namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A frontal cephalometric projection seen posterior-anterior. Derives from MFTypePlanarCephFrontal, so a request for MFTypePlanarCephFrontal also matches it.
    /// </summary>
    public class MFTypePlanarCephFrontalPA : MFTypePlanarCephFrontal
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarCephFrontalPA()
        { }
    }
}
