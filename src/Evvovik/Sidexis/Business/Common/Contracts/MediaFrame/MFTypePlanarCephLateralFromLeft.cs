namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A lateral cephalometric projection seen from the left. Derives from MFTypePlanarCephLateral, so a request for MFTypePlanarCephLateral also matches it.
    /// </summary>
    public class MFTypePlanarCephLateralFromLeft : MFTypePlanarCephLateral
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePlanarCephLateralFromLeft()
        { }
    }
}
