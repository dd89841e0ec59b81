namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Defines the TextureOrientation.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TextureOrientation
    {
        /// <summary>
        /// Defines the Undefined.
        /// </summary>
        Undefined,

        /// <summary>
        /// Defines the AscUAscV.
        /// </summary>
        AscUAscV,

        /// <summary>
        /// Defines the DescUAscV.
        /// </summary>
        DescUAscV, 

        /// <summary>
        /// Defines the AscUDescV.
        /// </summary>
        AscUDescV,

        /// <summary>
        /// Defines the DescUDescV.
        /// </summary>
        DescUDescV
    }
}
