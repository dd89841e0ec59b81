namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// IDs of scaling modes
    /// </summary>
    public enum ScalingMode
    {
        /// <summary>
        /// Makes the image fit to the page in the best possible way
        /// </summary>
        BestFit,

        /// <summary>
        /// Uses the resolution of the image in combination with a
        /// default printer resolution and the image dpi to adapt
        /// the size of the image directly to the printable 
        /// </summary>
        Physical
    }
}
