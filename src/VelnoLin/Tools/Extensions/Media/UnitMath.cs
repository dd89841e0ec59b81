namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Conversions between the resolution units of images: millimetres per pixel, dots per inch
    /// and pixels per metre (an inch is 25.4 mm).
    /// </summary>
    public static class UnitMath
    {
        private const double MillimetresPerInch = 25.4;

        /// <summary>
        /// E.g. 0.1 mm per pixel gives 254 dpi.
        /// </summary>
        public static double ConvertMmPerPixelToDpi(double mmPerPixel) => MillimetresPerInch / mmPerPixel;

        /// <summary>
        /// E.g. 254 dpi gives 10000 pixels per metre.
        /// </summary>
        public static double ConvertDpiToPelsPerMeter(double dpi) => dpi * 1000 / MillimetresPerInch;
    }
}
