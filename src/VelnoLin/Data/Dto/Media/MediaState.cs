using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Data.Dto.Media
{
    /// <summary>
    ///  Returns the state of an xray image.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MediaState
    {
        /// <summary>
        /// Sent as text in JSON, so the member names form the wire format.
        /// </summary>
        Complete, Incomplete
    }
}
