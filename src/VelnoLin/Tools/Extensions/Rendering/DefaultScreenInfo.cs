namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// 96 dpi is the WPF unit base, so the scale factor is DpiX divided by this value. For example,
    /// 144 dpi gives 1.5.
    /// </summary>
    public static class DefaultScreenInfo
    {
        /// <summary>
        /// The screen resolution in DPI (96 dpi is WPF default).
        /// </summary>
        public const double SCREEN_RESOLUTION_IN_DPI = 96;
    }
}
