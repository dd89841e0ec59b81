namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A two-dimensional raster image frame. Derives from MFType, so a request for MFType also matches it.
    /// </summary>
    public class MFTypeRasterImage : MFType
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypeRasterImage()
        { }
    }
}
