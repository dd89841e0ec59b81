namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Synchronization
{
    /// <summary>
    /// Default values of media frame Brightness-Contrast-Gamma filters. These can used when image frames are synchronized.
    /// </summary>
    public static class MediaFrameBCGConstants
    {
        /// <summary>
        /// Brightness 0 and contrast 0 mean no adjustment; gamma 1 leaves intensities unchanged, so
        /// all three together are the neutral setting.
        /// </summary>
        public const double BRIGHTNESS = 0;

        public const double CONTRAST = 0;

        public const double GAMMA = 1;
    }
}
