namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A lateral cephalometric projection. Derives from MFTypePlanarCeph, so a request for MFTypePlanarCeph also matches it.
    /// </summary>
    public class MFTypePlanarCephLateral : MFTypePlanarCeph
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarCephLateral()
        { }
    }
}
