using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// OrderExecutionMode ...
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [DataContract]
    public enum OrderExecutionMode
    {
        /// <summary>
        /// Manual
        /// </summary>
        [EnumMember]
        Manual,

        /// <summary>
        /// AutoAccept
        /// </summary>
        [EnumMember]
        AutoAccept
    }
}
