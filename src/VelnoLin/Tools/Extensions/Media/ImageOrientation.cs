namespace VelnoLin.Tools.Extensions.Media
{
    using Newtonsoft.Json;

    /// <summary>
    /// Defines the ImageOrientation.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ImageOrientation
    {
        /// <summary>
        /// Defines the Undefined.
        /// </summary>
        Undefined,

        /// <summary>
        /// Defines the TopLeft.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Defines the TopRight.
        /// </summary>
        TopRight,

        /// <summary>
        /// Defines the BottomRight.
        /// </summary>
        BottomRight,

        /// <summary>
        /// Defines the BottomLeft.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// The orientation of internal and JPEG-compressed images of the legacy TIFF codec; not turned by the buffer
        /// tools.
        /// </summary>
        CustomAxisOrientation1
    }
}
