namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A frontal cephalometric projection seen anterior-posterior. Derives from MFTypePlanarCephFrontal, so a request for MFTypePlanarCephFrontal also matches it.
    /// </summary>
    public class MFTypePlanarCephFrontalAP : MFTypePlanarCephFrontal
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarCephFrontalAP()
        { }
    }
}
