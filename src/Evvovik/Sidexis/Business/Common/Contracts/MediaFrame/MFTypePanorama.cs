namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// A panoramic projection of a volume. Derives from MFType, so a request for MFType also matches it.
    /// </summary>
    public class MFTypePanorama : MFType
    {
        /// <summary>
        /// Not public, so outside code uses the shared instance in MFTypes.
        /// </summary>
        protected internal MFTypePanorama()
        { }
    }
}
