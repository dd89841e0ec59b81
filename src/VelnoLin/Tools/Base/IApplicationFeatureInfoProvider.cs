namespace VelnoLin.Tools.Base
{
    /// <summary>
    /// Lets an application turn volume rendering off independently of capability.
    /// </summary>
    public interface IApplicationFeatureInfoProvider
    {
        /// <summary>
        /// Indicator, whether we want to support the rendering of volumes.
        /// </summary>
        bool WantsToSupportVolumeData { get; }
    }
}
