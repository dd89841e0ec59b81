/*
 * Order state, execution mode and scan mode enumerations, which Json.NET serializes as member
 * names through StringEnumConverter.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace VelnoLin.Tools.Order
{
    [JsonConverter(typeof(StringEnumConverter))]

    public enum OrderState
    {
        /// <summary>
        /// Each state has a distinct bit value (4, 8, 16, 128), but without a Flags attribute each
        /// value names a single state.
        /// </summary>
        Scheduled = 0x004,
        Accepted = 0x008,
        InProgress = 0x010,
        Completed = 0x080
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderExecutionMode
    {
        /// <summary>
        /// Manual is 0, so it is the default for an unset field.
        /// </summary>
        Manual = 0x000,
        AutoAccept = 0x001
        
    }

    /// <summary>
    /// Scanmode
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScanMode
    {
        /// <summary>
        /// Values run from 0 to 5 in order. JSON carries the lowercase member names as written, for
        /// example "dooem".
        /// </summary>
        dostandard = 0x000,
        dooem = 0x001,
        doservice = 0x002,
        doaccept = 0x003,
        doconst = 0x004,
        dotemplate = 0x005
    }
}
