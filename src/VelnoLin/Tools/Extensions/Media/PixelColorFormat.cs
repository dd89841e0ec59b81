namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Defines the PixelColorFormat.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum PixelColorFormat
    {
        /// <summary>
        /// Defines the Undefined.
        /// </summary>
        Undefined,

        /// <summary>
        /// Defines the BlackWhite.
        /// </summary>
        BlackWhite = 100,

        /// <summary>
        /// Defines the Gray2.
        /// </summary>
        Gray2 = 101,

        /// <summary>
        /// Defines the Gray4.
        /// </summary>
        Gray4 = 102,

        /// <summary>
        /// Defines the Gray8.
        /// </summary>
        Gray8 = 103,

        /// <summary>
        /// Defines the Gray16.
        /// </summary>
        Gray16 = 104,

        /// <summary>
        /// Defines the Indexed1.
        /// </summary>
        Indexed1 = 200,

        /// <summary>
        /// Defines the Indexed2.
        /// </summary>
        Indexed2 = 201,

        /// <summary>
        /// Defines the Indexed4.
        /// </summary>
        Indexed4 = 202,

        /// <summary>
        /// Defines the Indexed8.
        /// </summary>
        Indexed8 = 203,

        /// <summary>
        /// Defines the Rgb24.
        /// </summary>
        Rgb24 = 300,

        /// <summary>
        /// Defines the Bgr24.
        /// </summary>
        Bgr24 = 301,

        /// <summary>
        /// Defines the Bgr32.
        /// </summary>
        Bgr32 = 302,

        /// <summary>
        /// Defines the Bgra32.
        /// </summary>
        Bgra32 = 303,

        /// <summary>
        /// Defines the Rgb48.
        /// </summary>
        Rgb48 = 304,

        /// <summary>
        /// Defines the Rgba64.
        /// </summary>
        Rgba64 = 305,

        /// <summary>
        /// Defines the Pbgra32.
        /// </summary>
        Pbgra32 = 306
    }
}
