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
        AutoAccept,

        /// <summary>
        /// Executed at once, as the order of a viewset's view box that its images fill.
        /// </summary>
        [EnumMember]
        Immediate,

        /// <summary>
        /// Executed to take the final snapshot of a viewset that is removed.
        /// </summary>
        [EnumMember]
        EndSnapshot
    }
}
